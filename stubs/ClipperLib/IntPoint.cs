// Stand-in for Clipper 6's ClipperLib.IntPoint: a point on Clipper's integer grid.
namespace ClipperLib
{
    public struct IntPoint
    {
        public long X;
        public long Y;

        /// <summary>
        /// The coordinates are truncated toward zero.
        /// </summary>
        public IntPoint(double x, double y)
        {
            X = (long)x;
            Y = (long)y;
        }

        internal IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }
    }
}
