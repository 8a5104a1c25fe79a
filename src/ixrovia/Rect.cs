using System.Runtime.InteropServices;

namespace ixrovia
{
    /// <summary>
    /// An axis-parallel box. A box whose left lies right of its right is empty.
    /// </summary>
    [ComVisible(true)]
    public class Rect
    {
        public double left;
        public double right;
        public double top;
        public double bottom;

        public Rect(double left, double right, double bottom, double top)
        {
            this.left = left;
            this.right = right;
            this.bottom = bottom;
            this.top = top;
        }

        /// <summary>
        /// The box of the given half width and half height around a center.
        /// </summary>
        public Rect(Vector center, double halfWidth, double halfHeight)
            : this(center.x - halfWidth, center.x + halfWidth, center.y - halfHeight, center.y + halfHeight)
        {
        }

        /// <summary>
        /// A new box with every side moved out by d; a negative d shrinks it.
        /// </summary>
        public Rect enlarge(double d)
        {
            return new Rect(left - d, right + d, bottom - d, top + d);
        }

        /// <summary>
        /// A new box scaled by f about the same center.
        /// </summary>
        public Rect enlargeFactor(double f)
        {
            double hw = (right - left) * f / 2.0, hh = (top - bottom) * f / 2.0;
            return new Rect(new Vector((left + right) / 2.0, (bottom + top) / 2.0), hw, hh);
        }

        /// <summary>
        /// Whether the point lies in the box, its border included.
        /// </summary>
        public bool doesContain(Vector p)
        {
            return left <= p.x && p.x <= right && bottom <= p.y && p.y <= top;
        }

        public override string ToString()
        {
            return string.Format("[Rect x={0}..{1}, y={2}..{3}]", left, right, bottom, top);
        }
    }
}
