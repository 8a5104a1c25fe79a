// Stand-in for RhinoCommon's Rhino.Geometry.Point3d.
using System;

namespace Rhino.Geometry
{
    public struct Point3d
    {
        private double x;
        private double y;
        private double z;

        public Point3d(double x, double y, double z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public double X
        {
            get { return x; }
            set { x = value; }
        }

        public double Y
        {
            get { return y; }
            set { y = value; }
        }

        public double Z
        {
            get { return z; }
            set { z = value; }
        }

        public double DistanceTo(Point3d other)
        {
            double dx = other.x - x;
            double dy = other.y - y;
            double dz = other.z - z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        public static bool operator ==(Point3d a, Point3d b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static bool operator !=(Point3d a, Point3d b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Point3d && this == (Point3d)obj;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ (y.GetHashCode() * 397) ^ (z.GetHashCode() * 7919);
        }
    }
}
