using System;
using System.Runtime.InteropServices;

namespace ixrovia
{
    /// <summary>
    /// A line segment from s to e.
    /// </summary>
    [ComVisible(true)]
    public class Segment
    {
        public Vector s;
        public Vector e;

        public Segment(Vector s, Vector e)
        {
            this.s = s;
            this.e = e;
        }

        public Vector getStart()
        {
            return s;
        }

        public Vector getEnd()
        {
            return e;
        }

        /// <summary>
        /// The vector from start to end.
        /// </summary>
        public Vector getDir()
        {
            return e - s;
        }

        public double len()
        {
            return getDir().len();
        }

        /// <summary>
        /// Distance from the point to the nearest point of the segment.
        /// </summary>
        public double getDistance(Vector p)
        {
            Vector d = getDir();
            double l2 = d.lensq();
            double t = l2 > 0.0 ? ((p.x - s.x) * d.x + (p.y - s.y) * d.y) / l2 : 0.0;
            t = Math.Max(0.0, Math.Min(1.0, t));
            return (p - (s + t * d)).len();
        }

        /// <summary>
        /// Distance between two segments; 0 where they touch or cross.
        /// </summary>
        public double getDistance(Segment o)
        {
            // Determinants within rounding of zero count as zero, so collinear segments are
            // measured by their ends.
            double zero = 1e-12 * len() * o.len();
            double d1 = Vector.det3(s, e, o.s), d2 = Vector.det3(s, e, o.e);
            double d3 = Vector.det3(o.s, o.e, s), d4 = Vector.det3(o.s, o.e, e);
            if (((d1 > zero && d2 < -zero) || (d1 < -zero && d2 > zero)) && ((d3 > zero && d4 < -zero) || (d3 < -zero && d4 > zero)))
                return 0.0;
            return Math.Min(Math.Min(getDistance(o.s), getDistance(o.e)),
                Math.Min(o.getDistance(s), o.getDistance(e)));
        }

        public override string ToString()
        {
            return string.Format("[Segment {0} - {1}]", s, e);
        }
    }
}
