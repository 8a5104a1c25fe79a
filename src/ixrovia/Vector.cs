using System;
using System.Runtime.InteropServices;

namespace ixrovia
{
    /// <summary>
    /// A point or direction in the plane.
    /// </summary>
    [ComVisible(true)]
    public class Vector
    {
        public double x;
        public double y;

        public Vector(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector operator +(Vector a, Vector b)
        {
            return new Vector(a.x + b.x, a.y + b.y);
        }

        public static Vector operator -(Vector a, Vector b)
        {
            return new Vector(a.x - b.x, a.y - b.y);
        }

        public static Vector operator *(double f, Vector a)
        {
            return new Vector(f * a.x, f * a.y);
        }

        public static Vector operator /(Vector a, double f)
        {
            return new Vector(a.x / f, a.y / f);
        }

        /// <summary>
        /// Euclidean length.
        /// </summary>
        public double len()
        {
            return Math.Sqrt(lensq());
        }

        /// <summary>
        /// Squared length.
        /// </summary>
        public double lensq()
        {
            return x * x + y * y;
        }

        /// <summary>
        /// The unit vector of the same direction; the zero vector stays zero.
        /// </summary>
        public Vector norm()
        {
            double l = len();
            return l > 0.0 ? this / l : new Vector(0.0, 0.0);
        }

        /// <summary>
        /// A cheap stand-in for the angle from the +x axis: it grows monotonically with the angle
        /// and runs once around from 0 to 8, two units a quadrant: (1,0) gives 0, (0,1) 2,
        /// (-1,0) 4 and (0,-1) 6. The zero vector gives 0.
        /// </summary>
        public double pseudophi()
        {
            double l1 = Math.Abs(x) + Math.Abs(y);
            if (l1 == 0.0)
                return 0.0;
            double p = 2.0 * (1.0 - x / l1);
            return y >= 0.0 ? p : 8.0 - p;
        }

        /// <summary>
        /// Orientation determinant of three points: positive when a, b, c turn counterclockwise,
        /// negative when they turn clockwise, zero when they are collinear.
        /// </summary>
        public static double det3(Vector a, Vector b, Vector c)
        {
            return (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
        }

        /// <summary>
        /// Sine of the signed angle from a to b, positive when b lies counterclockwise of a.
        /// </summary>
        public static double sin2(Vector a, Vector b)
        {
            double l = a.len() * b.len();
            return l > 0.0 ? (a.x * b.y - a.y * b.x) / l : 0.0;
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", x, y);
        }
    }
}
