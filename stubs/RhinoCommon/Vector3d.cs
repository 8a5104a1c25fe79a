// Stand-in for RhinoCommon's Rhino.Geometry.Vector3d.
using System;

namespace Rhino.Geometry
{
    public struct Vector3d
    {
        internal readonly double X;
        internal readonly double Y;
        public readonly double Z;

        public Vector3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// The vector from the origin to the point.
        /// </summary>
        public Vector3d(Point3d point)
            : this(point.X, point.Y, point.Z)
        {
        }

        public static Vector3d ZAxis
        {
            get { return new Vector3d(0, 0, 1); }
        }

        public double Length
        {
            get { return Math.Sqrt(X * X + Y * Y + Z * Z); }
        }

        public static Vector3d operator -(Vector3d v)
        {
            return new Vector3d(-v.X, -v.Y, -v.Z);
        }

        public static Vector3d operator -(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        }

        /// <summary>
        /// The dot product.
        /// </summary>
        public static double Multiply(Vector3d a, Vector3d b)
        {
            return a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        }

        /// <summary>
        /// The angle between the vectors in radians, from 0 to π; NaN when either has no length.
        /// </summary>
        public static double VectorAngle(Vector3d a, Vector3d b)
        {
            double cosine = Multiply(a, b) / (a.Length * b.Length);
            return Math.Acos(Math.Max(-1.0, Math.Min(1.0, cosine)));
        }

        public static Vector3d CrossProduct(Vector3d a, Vector3d b)
        {
            return new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
        }

        internal Vector3d Unit()
        {
            double length = Length;
            return new Vector3d(X / length, Y / length, Z / length);
        }
    }
}
