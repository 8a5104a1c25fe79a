using System;
using System.Runtime.InteropServices;

namespace ixrovia
{
    /// <summary>
    /// A motorcycle of a motorcycle graph: it starts at a point at its start time, drives along
    /// its speed ray and leaves a trace until it crashes into a wall or into another trace.
    /// </summary>
    [ComVisible(true)]
    public class Motorcycle
    {
        private double starttime;
        private Ray speed;
        private Mcgraph mcgraph;
        private Vector traceEnd;
        private bool crashed;
        private bool crashedIntoWall;
        private uint targetIdx;
        private double crashtime = double.PositiveInfinity;

        /// <param name="starttime">Time at which it is at speed.start.</param>
        /// <param name="speed">Start point and velocity.</param>
        /// <param name="mcgraph">The graph it drives in.</param>
        public Motorcycle(double starttime, Ray speed, Mcgraph mcgraph)
        {
            this.starttime = starttime;
            this.speed = speed;
            this.mcgraph = mcgraph;
        }

        public Ray getSpeed()
        {
            return speed;
        }

        public double getStarttime()
        {
            return starttime;
        }

        /// <summary>
        /// The trace from the start to the crash point; while not crashed, to a point so far ahead
        /// (twice the hash box's diagonal plus MIN_ESCAPED_DIST) that it counts as escaped.
        /// </summary>
        public Segment getTrace()
        {
            if (traceEnd != null)
                return new Segment(speed.start, traceEnd);
            Rect box = mcgraph.getHashBox();
            double far = 2.0 * new Vector(box.right - box.left, box.top - box.bottom).len()
                + mcgraph.getEpsilons().MIN_ESCAPED_DIST;
            return new Segment(speed.start, speed.start + far * speed.dir.norm());
        }

        /// <summary>
        /// The time at which it passes the projection of pos on its line; NaN for a motorcycle
        /// that does not move.
        /// </summary>
        public double getTimeAtPos(Vector pos)
        {
            Vector d = pos - speed.start;
            return starttime + (d.x * speed.dir.x + d.y * speed.dir.y) / speed.dir.lensq();
        }

        public bool isCrashed()
        {
            return crashed;
        }

        public bool isCrashedIntoWall()
        {
            return crashed && crashedIntoWall;
        }

        public bool isCrashedIntoMc()
        {
            return crashed && !crashedIntoWall;
        }

        /// <summary>
        /// The index of the wall or motorcycle it crashed into.
        /// </summary>
        public uint getTargetIdx()
        {
            return targetIdx;
        }

        /// <summary>
        /// The crash time; infinity while it has not crashed.
        /// </summary>
        public double getCrashtime()
        {
            return crashtime;
        }

        /// <summary>
        /// Move the end of the trace, as the snapping of a crash point does.
        /// </summary>
        public void setTraceEndpoint(Vector point)
        {
            traceEnd = point;
        }

        internal void crash(double time, Vector point, bool intoWall, uint target)
        {
            crashed = true;
            crashedIntoWall = intoWall;
            targetIdx = target;
            crashtime = time;
            traceEnd = point;
        }

        internal Vector getPosAt(double time)
        {
            return speed.start + (time - starttime) * speed.dir;
        }

        /// <summary>
        /// The time at which it meets the other motorcycle coming head-on along its line (within
        /// tol); NaN when the two do not drive toward each other on one line.
        /// </summary>
        internal double getHeadOnTime(Motorcycle other, double tol)
        {
            Vector d = speed.dir, e = other.speed.dir, w = other.speed.start - speed.start;
            if (d.x * e.x + d.y * e.y >= 0.0 || Math.Abs(d.x * w.y - d.y * w.x) > tol * d.len())
                return double.NaN;
            double along = (w.x * d.x + w.y * d.y) / d.len();
            return (along + starttime * d.len() + other.starttime * e.len()) / (d.len() + e.len());
        }

        /// <summary>
        /// The time at which its line meets the segment, within tol of the segment's ends; NaN
        /// when the two are parallel or the line passes the segment by.
        /// </summary>
        internal double getHitTime(Segment seg, double tol)
        {
            Vector d = speed.dir, e = seg.getDir(), w = seg.getStart() - speed.start;
            double den = d.x * e.y - d.y * e.x;
            double el = e.len();
            if (Math.Abs(den) <= 1e-12 * d.len() * el)
                return double.NaN;
            double v = (w.x * d.y - w.y * d.x) / den;
            if (v * el < -tol || (v - 1.0) * el > tol)
                return double.NaN;
            return starttime + (w.x * e.y - w.y * e.x) / den;
        }
    }
}
