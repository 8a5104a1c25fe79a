// Stand-in for RhinoCommon's Rhino.Geometry.Polyline.
using System;
using System.Collections.Generic;
using Rhino.Collections;

namespace Rhino.Geometry
{
    public class Polyline : RhinoList<Point3d>
    {
        public Polyline()
        {
        }

        public Polyline(IEnumerable<Point3d> points)
            : base(points)
        {
        }

        /// <summary>
        /// True when there are at least three points and the last one repeats the first.
        /// </summary>
        public bool IsClosed
        {
            get { return Count >= 3 && this[0] == this[Count - 1]; }
        }

        /// <summary>
        /// Parameter t runs from 0 at the first point to Count - 1 at the last, one unit per
        /// segment; values outside are clamped to the ends.
        /// </summary>
        public Point3d PointAt(double t)
        {
            if (Count == 1)
            {
                return this[0];
            }
            t = Math.Max(0, Math.Min(Count - 1, t));
            int segment = Math.Min((int)Math.Floor(t), Count - 2);
            double s = t - segment;
            Point3d a = this[segment];
            Point3d b = this[segment + 1];
            return new Point3d(a.X + s * (b.X - a.X), a.Y + s * (b.Y - a.Y), a.Z + s * (b.Z - a.Z));
        }

        public void SetAllZ(double z)
        {
            for (int i = 0; i < Count; i++)
            {
                Point3d point = this[i];
                point.Z = z;
                this[i] = point;
            }
        }

        /// <summary>
        /// The degree-1 curve through the points; null for fewer than two points.
        /// </summary>
        public NurbsCurve ToNurbsCurve()
        {
            if (Count < 2)
            {
                return null;
            }
            return new NurbsCurve(this);
        }
    }
}
