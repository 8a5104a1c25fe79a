using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ixrovia
{
    /// <summary>
    /// An event of the motorcycle graph's event queue.
    /// </summary>
    [ComVisible(true)]
    public abstract class McgraphEvent
    {
        /// <summary>
        /// The offset per priority step: crashes of an instant come before its switch events.
        /// </summary>
        protected const double PRIORITY_STEP = 1e-12;

        protected double time;

        protected McgraphEvent(double time)
        {
            this.time = time;
        }

        public double getTime()
        {
            return time;
        }

        /// <summary>
        /// The queue key: the time plus the event kind's small offset.
        /// </summary>
        public abstract double getTimePlusPriority();

        public abstract void handleEvent(Mcgraph mcg);
    }

    /// <summary>
    /// A motorcycle reaches the next stretch of the hash grid: that stretch of its trace is filed
    /// in the motorcycle hash, and the crashes with walls and traces there are queued.
    /// </summary>
    [ComVisible(true)]
    public class McgraphSwitchEvent : McgraphEvent
    {
        private uint mcidx;

        public McgraphSwitchEvent(double time, uint mcidx)
            : base(time)
        {
            this.mcidx = mcidx;
        }

        public override double getTimePlusPriority()
        {
            return time + PRIORITY_STEP;
        }

        public override void handleEvent(Mcgraph mcg)
        {
            Motorcycle mc = mcg.mcs[(int)mcidx];
            if (mc.isCrashed())
                return;
            double zero = mcg.eps.ZERO_EVENT, tol = Math.Sqrt(mcg.eps.ZERO);

            // The switch times are kept latest first; refill them while none lies ahead.
            List<double> times = mcg.switchEventTimes[(int)mcidx];
            while (true)
            {
                while (times.Count > 0 && times[times.Count - 1] <= time + zero)
                    times.RemoveAt(times.Count - 1);
                if (times.Count > 0)
                    break;
                List<double> next = mcg.getNextSwitchEvents(mcidx);
                if (next.Count == 0)
                    break;
                times.AddRange(next);
            }
            bool last = times.Count == 0;
            double until = last ? double.PositiveInfinity : times[times.Count - 1];

            Segment stretch = new Segment(mc.getPosAt(time), last ? mc.getTrace().getEnd() : mc.getPosAt(until));
            mcg.mchash.addObjectAt(mcidx, stretch, mcg.eps.ZERO);
            Vector a = stretch.getStart(), b = stretch.getEnd();
            Rect area = new Rect(Math.Min(a.x, b.x), Math.Max(a.x, b.x), Math.Min(a.y, b.y), Math.Max(a.y, b.y)).enlarge(tol);

            foreach (uint widx in mcg.whash.getObjectsAt(area))
            {
                double t = mc.getHitTime(mcg.walls[(int)widx], tol);
                if (t > mc.getStarttime() + zero && t >= time - zero)
                    queueCrash(mcg, t, mcidx, widx, true, mc.getPosAt(t));
            }

            foreach (uint other in mcg.mchash.getObjectsAt(area))
            {
                if (other == mcidx)
                    continue;
                Motorcycle omc = mcg.mcs[(int)other];
                double t = mc.getHitTime(omc.getTrace(), tol);
                if (double.IsNaN(t))
                    t = mc.getHeadOnTime(omc, tol);
                if (!(t > mc.getStarttime() + zero && t >= time - zero))
                    continue;
                Vector place = mc.getPosAt(t);
                double ot = omc.getTimeAtPos(place);
                // Whoever comes later crashes into the other's trace; both crash when they come
                // at the same instant.
                if (ot <= t + zero)
                    queueCrash(mcg, t, mcidx, other, false, place);
                if (ot >= t - zero && ot > omc.getStarttime() + zero && !omc.isCrashed())
                    queueCrash(mcg, ot, other, mcidx, false, place);
            }

            if (!last)
            {
                var e = new McgraphSwitchEvent(until, mcidx);
                mcg.events.Enqueue(e, e.getTimePlusPriority());
            }
        }

        // Queue a crash unless the same one is queued already.
        private static void queueCrash(Mcgraph mcg, double t, uint mcidx, uint target, bool intoWall, Vector place)
        {
            Dictionary<double, List<McgraphCrashEvent>> known = mcg.crashEvents[(int)mcidx];
            List<McgraphCrashEvent> atTime;
            if (!known.TryGetValue(t, out atTime))
                known[t] = atTime = new List<McgraphCrashEvent>();
            foreach (McgraphCrashEvent k in atTime)
                if (k.isSame(target, intoWall))
                    return;
            var e = new McgraphCrashEvent(t, mcidx, target, intoWall, place);
            atTime.Add(e);
            mcg.events.Enqueue(e, e.getTimePlusPriority());
        }
    }

    /// <summary>
    /// A motorcycle reaches a wall, or a point of another motorcycle's trace that the other one
    /// passed before (or passes at the same instant).
    /// </summary>
    [ComVisible(true)]
    public class McgraphCrashEvent : McgraphEvent
    {
        private uint mcidx;
        private uint targetIdx;
        private bool intoWall;
        private Vector place;

        public McgraphCrashEvent(double time, uint mcidx, uint targetIdx, bool intoWall, Vector place)
            : base(time)
        {
            this.mcidx = mcidx;
            this.targetIdx = targetIdx;
            this.intoWall = intoWall;
            this.place = place;
        }

        public override double getTimePlusPriority()
        {
            return time;
        }

        /// <summary>
        /// The crash holds only if the motorcycle still runs and, for a trace, the other trace
        /// still reaches the place; then the motorcycle's trace ends there.
        /// </summary>
        public override void handleEvent(Mcgraph mcg)
        {
            Motorcycle mc = mcg.mcs[(int)mcidx];
            if (mc.isCrashed())
                return;
            if (!intoWall && mcg.mcs[(int)targetIdx].getTrace().getDistance(place) > Math.Sqrt(mcg.eps.ZERO))
                return;
            mc.crash(time, place, intoWall, targetIdx);
            mcg.lastCrashedMcs.AddLast(new Tuple<double, uint>(time, mcidx));
        }

        internal bool isSame(uint target, bool wall)
        {
            return targetIdx == target && intoWall == wall;
        }
    }
}
