// Stand-in for RhinoCommon's Rhino.Geometry.Curve, PolylineCurve, LineCurve and NurbsCurve, and the
// enums CurveOrientation and PointContainment. Every curve of this stand-in is a polyline: a list
// of points joined by straight segments.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
    public enum CurveOrientation
    {
        Undefined = 0,
        Clockwise = -1,
        CounterClockwise = 1
    }

    public enum PointContainment
    {
        Unset,
        Inside,
        Outside,
        Coincident
    }

    public abstract class Curve
    {
        internal readonly List<Point3d> Vertices;

        internal Curve(IEnumerable<Point3d> points)
        {
            Vertices = new List<Point3d>(points);
        }

        /// <summary>
        /// Closed when there are at least three points and the last one repeats the first.
        /// </summary>
        internal bool IsClosedLoop
        {
            get { return Vertices.Count >= 3 && Vertices[0] == Vertices[Vertices.Count - 1]; }
        }

        public Point3d PointAtStart
        {
            get { return Vertices[0]; }
        }

        public Point3d PointAtEnd
        {
            get { return Vertices[Vertices.Count - 1]; }
        }

        /// <summary>
        /// Reverses the order of the points, so that start and end swap.
        /// </summary>
        public bool Reverse()
        {
            Vertices.Reverse();
            return true;
        }

        /// <summary>
        /// Joins the curves in list order into new curves: each curve is added, reversed if need
        /// be, at the end or else the start of the curve being built when one of its ends lies
        /// within joinTolerance of that end, and otherwise starts the next curve. Curves that
        /// would meet only out of list order are not joined. The input curves are not changed.
        /// </summary>
        public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance)
        {
            List<Curve> joined = new List<Curve>();
            List<Point3d> chain = null;
            foreach (Curve curve in inputCurves)
            {
                List<Point3d> points = new List<Point3d>(curve.Vertices);
                if (chain == null)
                {
                    chain = points;
                    continue;
                }
                Point3d start = chain[0];
                Point3d end = chain[chain.Count - 1];
                bool atEnd = true;
                if (points[0].DistanceTo(end) <= joinTolerance)
                {
                    // Already runs on from the end.
                }
                else if (points[points.Count - 1].DistanceTo(end) <= joinTolerance)
                {
                    points.Reverse();
                }
                else if (points[points.Count - 1].DistanceTo(start) <= joinTolerance)
                {
                    atEnd = false;
                }
                else if (points[0].DistanceTo(start) <= joinTolerance)
                {
                    points.Reverse();
                    atEnd = false;
                }
                else
                {
                    joined.Add(new PolylineCurve(chain));
                    chain = points;
                    continue;
                }
                // The shared point is kept once, from the curve being built.
                if (atEnd)
                {
                    chain.AddRange(points.GetRange(1, points.Count - 1));
                }
                else
                {
                    chain.InsertRange(0, points.GetRange(0, points.Count - 1));
                }
            }
            if (chain != null)
            {
                joined.Add(new PolylineCurve(chain));
            }
            return joined.ToArray();
        }

        /// <summary>
        /// Gives the curve's points as a polyline; false when it has fewer than two points.
        /// </summary>
        public bool TryGetPolyline(out Polyline polyline)
        {
            polyline = new Polyline(Vertices);
            return Vertices.Count >= 2;
        }

        /// <summary>
        /// The turning sense of a closed curve as seen from the tip of up looking back at the
        /// curve; Undefined for an open curve or one that encloses no area across up.
        /// </summary>
        public CurveOrientation ClosedCurveOrientation(Vector3d up)
        {
            if (!IsClosedLoop)
            {
                return CurveOrientation.Undefined;
            }
            double sense = Vector3d.Multiply(AreaVector(), up);
            if (sense > 0)
            {
                return CurveOrientation.CounterClockwise;
            }
            if (sense < 0)
            {
                return CurveOrientation.Clockwise;
            }
            return CurveOrientation.Undefined;
        }

        /// <summary>
        /// Where the point lies relative to the closed curve, both taken in the plane's X and Y
        /// coordinates: Coincident within tolerance of the curve, otherwise Inside or Outside by
        /// the even-odd rule; Unset for an open curve.
        /// </summary>
        public PointContainment Contains(Point3d testPoint, Plane plane, double tolerance)
        {
            if (!IsClosedLoop)
            {
                return PointContainment.Unset;
            }
            double pu;
            double pv;
            plane.PlaneCoordinates(testPoint, out pu, out pv);
            bool inside = false;
            for (int i = 0; i + 1 < Vertices.Count; i++)
            {
                double au;
                double av;
                double bu;
                double bv;
                plane.PlaneCoordinates(Vertices[i], out au, out av);
                plane.PlaneCoordinates(Vertices[i + 1], out bu, out bv);
                if (DistanceToSegment(pu, pv, au, av, bu, bv) <= tolerance)
                {
                    return PointContainment.Coincident;
                }
                if ((av > pv) != (bv > pv) && pu < au + (pv - av) * (bu - au) / (bv - av))
                {
                    inside = !inside;
                }
            }
            return inside ? PointContainment.Inside : PointContainment.Outside;
        }

        /// <summary>
        /// A polyline is its own polyline approximation within any angle, chord or tolerance
        /// limit, so the result has the same points.
        /// </summary>
        public PolylineCurve ToPolyline(int mainSegmentCount, int subSegmentCount, double maxAngleRadians, double maxChordLengthRatio, double maxAspectRatio, double tolerance, double minEdgeLength, double maxEdgeLength, bool keepStartPoint)
        {
            return new PolylineCurve(Vertices);
        }

        /// <summary>
        /// Half the sum of the cross products of consecutive points: its length is the enclosed
        /// area and it points to the side from which the curve turns counterclockwise.
        /// </summary>
        internal Vector3d AreaVector()
        {
            double x = 0;
            double y = 0;
            double z = 0;
            Vector3d first = new Vector3d(Vertices[0]);
            for (int i = 1; i + 1 < Vertices.Count; i++)
            {
                Vector3d a = new Vector3d(Vertices[i]) - first;
                Vector3d b = new Vector3d(Vertices[i + 1]) - first;
                Vector3d cross = Vector3d.CrossProduct(a, b);
                x += cross.X;
                y += cross.Y;
                z += cross.Z;
            }
            return new Vector3d(x / 2, y / 2, z / 2);
        }

        private static double DistanceToSegment(double pu, double pv, double au, double av, double bu, double bv)
        {
            double du = bu - au;
            double dv = bv - av;
            double lengthSquared = du * du + dv * dv;
            double s = lengthSquared > 0 ? ((pu - au) * du + (pv - av) * dv) / lengthSquared : 0;
            s = Math.Max(0, Math.Min(1, s));
            double eu = pu - (au + s * du);
            double ev = pv - (av + s * dv);
            return Math.Sqrt(eu * eu + ev * ev);
        }
    }

    /// <summary>
    /// Stand-in for Rhino.Geometry.PolylineCurve.
    /// </summary>
    public class PolylineCurve : Curve
    {
        public PolylineCurve(IEnumerable<Point3d> points)
            : base(points)
        {
        }

        public int PointCount
        {
            get { return Vertices.Count; }
        }

        public Point3d Point(int index)
        {
            return Vertices[index];
        }
    }

    /// <summary>
    /// Stand-in for Rhino.Geometry.LineCurve: a curve of two points.
    /// </summary>
    public class LineCurve : Curve
    {
        /// <summary>
        /// Both ends at the origin.
        /// </summary>
        public LineCurve()
            : base(new Point3d[2])
        {
        }

        public LineCurve(Point3d from, Point3d to)
            : base(new[] { from, to })
        {
        }

        public bool SetStartPoint(Point3d point)
        {
            Vertices[0] = point;
            return true;
        }

        public bool SetEndPoint(Point3d point)
        {
            Vertices[1] = point;
            return true;
        }
    }

    /// <summary>
    /// Stand-in for Rhino.Geometry.NurbsCurve, only as the degree-1 curve that
    /// Polyline.ToNurbsCurve gives: its control points are the polyline's points, so it is
    /// that polyline.
    /// </summary>
    public class NurbsCurve : Curve
    {
        internal NurbsCurve(IEnumerable<Point3d> points)
            : base(points)
        {
        }
    }
}
