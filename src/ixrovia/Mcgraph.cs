/*
 * Simulates motorcycles, which are rays launched from a point at a start time, until their traces
 * end at walls or at other traces. It runs as an event loop over a priority queue keyed by time
 * plus priority. Subclasses supply initialize and handleHigherDegreeCrash; the latter decides
 * whether a crash of two or more motorcycles at one point launches a new one. computeStep handles
 * the earliest event and, once no further event lies within ZERO_EVENT, groups recent crashes by
 * their position. Walls and traces sit in two GeomHash grids built over the same box, and
 * getNextSwitchEvents yields the times at which a motorcycle crosses grid lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ixrovia
{
    /// <summary>
    /// One index addresses a motorcycle in all four lists mcs, untilSwitchEvents, switchEventTimes
    /// and crashEvents, and launchMotorcycle grows all four together. A wall's index is its
    /// position in walls and its key in whash. The usual order is construction, initialize,
    /// compute, then doPostChecks, which throws before compute has finished, and printStatistics.
    /// </summary>
    [ComVisible(true)]
    public abstract class Mcgraph
    {
        /// <summary>
        /// The region covered by both hash grids. getNextSwitchEvents stops scanning a motorcycle
        /// once its scan point has left this box.
        /// </summary>
        private Rect hashbox;
        /// <summary>
        /// Only setFinished sets this; once it is true, computeStep returns at once.
        /// </summary>
        private bool computed;
        /// <summary>
        /// Holds the time plus priority of the most recently handled event. If a later event is
        /// earlier than this by more than ZERO_EVENT, computeStep throws.
        /// </summary>
        private double lastEventTime;
        /// <summary>
        /// Counts the handled events. A value of zero also marks the first call of computeStep,
        /// which starts the timing.
        /// </summary>
        private uint noEvents;
        /// <summary>
        /// Each entry is a pair of crash time and motorcycle index. handleSimultaneousCrash empties
        /// the list except for motorcycles that crashed alone, and puts those back at the front in
        /// their earlier order.
        /// </summary>
        internal LinkedList<Tuple<double, uint>> lastCrashedMcs; ///< save recently crashed motorcycles together with their crashing time. 
        internal List<Motorcycle> mcs;     ///< all motorcycles in mc-graph
        /// <summary>
        /// Each entry starts at the trace start. getNextSwitchEvents moves it ahead step by step,
        /// and resets it to the start if it lies behind the start.
        /// </summary>
        internal List<Vector> untilSwitchEvents; ///< Up to this positions the motorcycles are checked for switch-events.
        internal GeomHash whash;             ///< all walls stored in the mc-graph ...
        internal GeomHash mchash;            ///< all mcs stored in the mc-graph ...
        internal List<Segment> walls;            ///< all walls
        
        internal List<List<double>> switchEventTimes;            ///< times of switch-events for each mc
        /// <summary>
        /// Holds one dictionary per motorcycle index, created empty in launchMotorcycle.
        /// </summary>
        internal List<Dictionary<double, List<McgraphCrashEvent>>> crashEvents;
        /// <summary>
        /// Keyed by getTimePlusPriority, so Dequeue and First return the event with the smallest
        /// such key.
        /// </summary>
        internal Priority_Queue.SimplePriorityQueue<McgraphEvent, double> events;   ///< events for mcgraph
        /// <summary>
        /// Copied from getDefaultEpsilons in the constructor.
        /// </summary>
        internal epsilons eps;

        /// <summary>
        /// Sequential layout keeps the field order fixed for interop. ZERO is the distance
        /// tolerance, and ZERO_EVENT is the tolerance for both time and crash points.
        /// SWITCH_EVENTS_STEP is the scan step measured in hash-cell diagonals. MIN_ESCAPED_DIST is
        /// both the push-out distance past the hash box and twice the shortest trace an uncrashed
        /// motorcycle may have.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct epsilons
        {
            public double ZERO;
            public double ZERO_ANGLE;
            public double ZERO_EVENT;
            public double SWITCH_EVENTS_STEP;
            public double MIN_ESCAPED_DIST;
        }

        /// <summary>
        /// Must be called before compute so that events exist. If the queue is empty, the first
        /// computeStep just finishes.
        /// </summary>
        public abstract void initialize();

        /// Method is called upon a crash with at least 2 mcs.
        /// @param affected   motorcycles crashed at the same place.
        /// @param place      place of the crash.
        protected abstract Tuple<bool, Vector> handleHigherDegreeCrash(List<uint> affected, Vector place);

        /// <summary>
        /// Both grids take the same box and cell count, so a cell measured on mchash matches the
        /// grid lines computed on whash in getNextSwitchEvents. No motorcycles or events exist
        /// until initialize or launchMotorcycle adds them.
        /// </summary>
        public Mcgraph(Rect hashbox, int gridcells)
        {
            this.hashbox = hashbox;

            computed = false;
            lastEventTime = 0;
            noEvents = 0;
            lastCrashedMcs = new LinkedList<Tuple<double, uint>>();
            mcs = new List<Motorcycle>();
            untilSwitchEvents = new List<Vector>();
            whash = new GeomHash(hashbox, gridcells);
            mchash = new GeomHash(hashbox, gridcells);
            walls = new List<Segment>();
            switchEventTimes = new List<List<double>>();
            crashEvents = new List<Dictionary<double, List<McgraphCrashEvent>>>();
            events = new Priority_Queue.SimplePriorityQueue<McgraphEvent, double>();
            eps = getDefaultEpsilons();
        }

        /// compute everything
        public void compute()
        {
            while (!isComputed()) computeStep();
        }

        /// Processes everything up to the next motorcycles, i.e. there is no parallel computation done.
        public void computeStep()
        {
            // Do nothing if computation is finished
            if (isComputed()) return;

            // Some formalities for the first time
            if (noEvents == 0)
            {
                // Runs only on the first step, while noEvents is still zero. It starts the timing
                // of the whole computation, which setFinished stops.
                Logger.Mcg.log(Logger.Loglevel.LL_GOODNEWS, "Computing mc-graph...\n");
                Timings.timings.startTiming("mc-graph");
            }

            // Check whether done.
            if (events.Count == 0)
            {
                // If the queue is empty before any handling, for example because no motorcycle was
                // launched, the computation ends at once.
                setFinished();
            }
            else
            {
                // Below, the event with the smallest key is dequeued. Crash records older than its
                // time by more than ZERO_EVENT are dropped from the front of lastCrashedMcs, so
                // only crashes that may coincide with this event stay available for grouping.
                Logger.Mcg.log(Logger.Loglevel.LL_DEBUG, String.Format("{0}. event\n", noEvents));

                // Get first event ...
                McgraphEvent first = events.Dequeue();

                // ... and handle it!
                while (lastCrashedMcs.Count != 0 && lastCrashedMcs.First.Value.Item1 < first.getTime() - eps.ZERO_EVENT) lastCrashedMcs.RemoveFirst();
                first.handleEvent(this);
                // The order check runs after handling, so an event that arrived too early has
                // already acted when the ArithmeticException is thrown.
                if (first.getTime() < lastEventTime - eps.ZERO_EVENT)
                {
                    Logger.Mcg.log(Logger.Loglevel.LL_ERROR, String.Format("Processed event at time {0}. Event before time {1}.\n", first.getTime(), lastEventTime));
                    throw new ArithmeticException();
                }
                // Stores time plus priority rather than plain time, which matches the key the
                // grouping test below compares with.
                lastEventTime = first.getTimePlusPriority();
                if (events.Count != 0)
                {
                    Logger.Mcg.log(Logger.Loglevel.LL_DEBUG, String.Format("Next event in last+{0}\n", events.First.getTimePlusPriority() - lastEventTime));
                }

                // Crashes are grouped only after the last event of a time cluster, that is, when
                // the queue is empty or the next key exceeds lastEventTime by more than ZERO_EVENT
                // (1e-9 by default). For example, with last key 2.0, a next key of 2.0000000005
                // makes it wait, while 2.001 triggers grouping if at least two crashes are
                // recorded.
                if (events.Count == 0 || lastEventTime + eps.ZERO_EVENT < events.First.getTimePlusPriority()) if (lastCrashedMcs.Count >= 2) handleSimultaneousCrash();
                noEvents++;

                // Output statistics
                if (noEvents % 10000 == 0 || isComputed())
                {
                    // Report about remaining motorcycles
                    uint count = getNoAliveMcs();
                    // The third value is the crashed share in percent; for example, 3 alive out of
                    // 4 gives 100 - 75 = 25.
                    Logger.Mcg.log(Logger.Loglevel.LL_INFO, String.Format("Remaining no. of alive mcs: {0} of {1}  ({2} crashed)\n", count, mcs.Count, (100.0 - (100.0 * count) / mcs.Count)));
                }

                // Clean up if no events
                if (events.Count == 0) setFinished();
            }
        }

        /// <summary>
        /// Becomes true only through setFinished.
        /// </summary>
        public bool isComputed()
        {
            return computed;
        }

        public uint getNoEvents()
        {
            return noEvents;
        }

        /// <summary>
        /// Counts down from the total once per crashed motorcycle, so the unsigned result cannot go
        /// below zero.
        /// </summary>
        public uint getNoAliveMcs()
        {
            uint no = (uint)mcs.Count;
            foreach (Motorcycle mc in mcs)
            {
                if (mc.isCrashed())
                {
                    --no;
                }
            }

            return no;
        }

        /// <summary>
        /// Reports problems only through the log: a failed check neither changes state nor throws.
        /// It throws InvalidOperationException if called before compute has finished. When onlyfast
        /// is false, it adds a pairwise trace test whose cost is quadratic in the number of
        /// motorcycles.
        /// </summary>
        public void doPostChecks(bool onlyfast)
        {
            if (!isComputed()) throw new InvalidOperationException();

            Logger.Mcg.log(Logger.Loglevel.LL_GOODNEWS, "Do some a-posteriori checks.\n");
            Timings.timings.startTiming("mc-graph postcheck");

            // Check for free ends ...
            Logger.Mcg.log(Logger.Loglevel.LL_INFO, "Check whether motorcycles end is not free.\n");
            for (uint mcidx = 0; mcidx < mcs.Count; mcidx++)
            {
                Motorcycle mc = mcs[(int)mcidx];
                if (mc.isCrashed() == false)
                {
                    // An uncrashed motorcycle should have run at least half of MIN_ESCAPED_DIST,
                    // which is 5e4 with the default tolerances.
                    if (mc.getTrace().len() < eps.MIN_ESCAPED_DIST / 2)
                    {
                        Logger.Mcg.log(Logger.Loglevel.LL_ERROR, String.Format("Motorcycle mc {0} did not crashed, but trace is too short: {1}\n", mcidx, mc.getTrace().len()));
                    }
                }
                else
                {
                    Vector crashPoint = mc.getTrace().getEnd();
                    // A box of size ZERO around the end point selects candidate traces and walls
                    // from the two hashes.
                    Rect bBox = new Rect(crashPoint, eps.ZERO, eps.ZERO);

                    // Find some wall or mc which is close enough to crash point 
                    bool intersects = false;
                    foreach (uint oidx in mchash.getObjectsAt(bBox))
                    {
                        // Stops at the first match. The wall loop below starts with the same test,
                        // so it is skipped once a trace has matched.
                        if (intersects == true) break;
                        Segment s = mcs[(int)oidx].getTrace();
                        // Another motorcycle's trace counts if the end lies within sqrt(ZERO),
                        // about 3.2e-6 by default, which is looser than the ZERO bound used for
                        // walls.
                        if (mcidx != oidx && s.getDistance(crashPoint) < Math.Sqrt(eps.ZERO)) intersects = true;
                    }
                    ISet<uint> objs = whash.getObjectsAt(bBox);
                    foreach (uint widx in objs)
                    {
                        if (intersects == true) break;
                        Segment wall = walls[(int)widx];
                        if (wall.getDistance(crashPoint) < eps.ZERO)
                        {
                            intersects = true;
                        }
                    }

                    // Report and error, if none is found.
                    if (!intersects)
                    {
                        // The error text depends on whether the motorcycle is recorded as having
                        // crashed into another motorcycle.
                        if (mc.isCrashedIntoMc())
                        {
                            Logger.Mcg.log(Logger.Loglevel.LL_ERROR, String.Format("mc {0} has a free end, but crashed into mc {1}.\n", mcidx, mc.getTargetIdx()));
                        }
                        else
                        {
                            Logger.Mcg.log(Logger.Loglevel.LL_ERROR, String.Format("mc {0} has a free end, but crashed, though not in another mc.\n", mcidx));
                        }
                    }
                }
            }

            // Check whether mc-traces intersect inside 
            if (!onlyfast)
            {
                Logger.Mcg.log(Logger.Loglevel.LL_INFO, "Check whether motorcycle intersections are not in interior of both.\n");
                for (uint mc1idx = 0; mc1idx < mcs.Count; mc1idx++)
                {
                    Segment s1 = mcs[(int)mc1idx].getTrace();
                    for (uint mc2idx = mc1idx + 1; mc2idx < mcs.Count; mc2idx++)
                    {
                        Segment s2 = mcs[(int)mc2idx].getTrace();
                        // A distance of zero or less means the two traces touch.
                        if (s1.getDistance(s2) <= 0)
                        {
                            // Check if it is only traces' end points.
                            Vector s1start = s1.getStart();
                            Vector s1end = s1.getEnd();
                            Vector s2start = s2.getStart();
                            Vector s2end = s2.getEnd();

                            // Touching at the end of either trace is accepted and skipped, since a
                            // crash ends a trace on another trace.
                            if ((s1.getDistance(s2end) < Math.Sqrt(eps.ZERO)) || (s2.getDistance(s1end) < Math.Sqrt(eps.ZERO)))
                            {
                                continue;
                            }
                            else if (s1.getDistance(s2start) < Math.Sqrt(eps.ZERO))
                            {
                                // A start point lying on another trace only raises a warning;
                                // touching anywhere else is logged as an error.
                                Logger.Mcg.log(Logger.Loglevel.LL_WARNING, String.Format("Start point of mc {0} lies on trace of mc {1}.\n", mc2idx, mc1idx));
                            }
                            else if (s2.getDistance(s1start) < Math.Sqrt(eps.ZERO))
                            {
                                Logger.Mcg.log(Logger.Loglevel.LL_WARNING, String.Format("Start point of mc {0} lies on trace of mc {1}.\n", mc1idx, mc2idx));
                            }
                            else
                            {
                                Logger.Mcg.log(Logger.Loglevel.LL_ERROR, String.Format("mc {0} and mc {1} intersect in boths interior! Trace-end dist: {2} and {3}.\n", mc1idx, mc2idx, s1.getDistance(s2end), s2.getDistance(s1end)));
                            }
                        }
                    }
                }
            }

            // Done!
            Timings.timings.stopTiming("mc-graph postcheck");
            Logger.Mcg.log(Logger.Loglevel.LL_GOODNEWS, "Finished checks.\n");
        }

        public List<Motorcycle> getMotorcycles()
        {
            return mcs;
        }

        public double getLastEventTime()
        {
            return lastEventTime;
        }

        /// <summary>
        /// Logs counts of trace end points, the sample mean and variance of crashed trace lengths,
        /// and a 50-bin text histogram of all trace lengths. It calls getInputBoundingBox, so it
        /// throws when there are no motorcycles.
        /// </summary>
        public void printStatistics()
        {
            double sumSquaredErrors = 0;
            double tracelensum = 0;
            uint maxCountPerBin = 1;

            uint noCrashedMcsOutOfHash = 0;
            uint noEscaped = 0;
            uint noOutOfBBoxInBBox = 0;
            //
            // Analyze trace end points
            //
            Logger.Mcg.log(Logger.Loglevel.LL_INFO, "\nMore mcgraph statistics:\n");

            // compute half-shrink of bbox and hashbox;
            Rect small_hash = getHashBox().enlarge(-eps.ZERO);
            // The bounding box covers motorcycle starts and wall ends. Its copy shrunk by ZERO,
            // like the shrunk hash box, marks points within ZERO of a border.
            Rect bbox = getInputBoundingBox();
            Rect small_bbox = bbox.enlarge(-eps.ZERO);

            for (uint mcidx = 0; mcidx < mcs.Count; ++mcidx)
            {
                Vector crashPoint = mcs[(int)mcidx].getTrace().getEnd();
                // Counts ends that lie inside bbox but not inside its shrunk copy, meaning within
                // ZERO of the bbox border.
                if (bbox.doesContain(crashPoint) && !small_bbox.doesContain(crashPoint)) ++noOutOfBBoxInBBox;
                if (mcs[(int)mcidx].isCrashed() && !small_hash.doesContain(crashPoint)) ++noCrashedMcsOutOfHash;
                if (!mcs[(int)mcidx].isCrashed()) ++noEscaped;
            }

            {
                // Compute mean and variance, but only for non-escaped
                for (uint mcidx = 0; mcidx < mcs.Count; ++mcidx)
                {
                    // Escaped motorcycles are skipped in both passes, so the mean divides by the
                    // crashed count. If none crashed, that division is never reached.
                    if (!mcs[(int)mcidx].isCrashed()) continue;
                    Segment s = mcs[(int)mcidx].getTrace();
                    double tracelen = (s.getEnd() - s.getStart()).len();
                    tracelensum = tracelensum + tracelen;
                }
                for (uint mcidx = 0; mcidx < mcs.Count; ++mcidx)
                {
                    if (!mcs[(int)mcidx].isCrashed()) continue;
                    Segment s = mcs[(int)mcidx].getTrace();
                    double tracelen = (s.getEnd() - s.getStart()).len();
                    // For example, crashed lengths 2 and 4 give mean 3, errors -1 and 1, a sum of
                    // squares of 2, and a variance of 2/(2-1) = 2.
                    double err = tracelen - tracelensum / (mcs.Count - noEscaped);

                    sumSquaredErrors += err * err;
                }

                // Guards the unsigned subtraction below, since noEscaped counts a subset of mcs.
                if (mcs.Count < noEscaped) throw new ArithmeticException();
                uint n = (uint)mcs.Count - noEscaped;
                if (n != 0)
                {
                    Logger.Mcg.log(Logger.Loglevel.LL_INFO, String.Format("  Trace length sample mean:  {0}\n", tracelensum / n));
                }
                else
                {
                    Logger.Mcg.log(Logger.Loglevel.LL_INFO, String.Format("  Trace length sample mean:  0\n"));
                }
                if (n > 1) // ==1 would be a division by zero
                {
                    Logger.Mcg.log(Logger.Loglevel.LL_INFO, String.Format("  Trace length variance:     {0}\n", sumSquaredErrors / (n - 1)));
                }
                else
                {
                    Logger.Mcg.log(Logger.Loglevel.LL_INFO, String.Format("  Trace length variance:     0\n"));
                }
                Logger.Mcg.log(Logger.Loglevel.LL_INFO, String.Format("  No mcs escaping:                      {0}\n", noEscaped));
                Logger.Mcg.log(Logger.Loglevel.LL_INFO, String.Format("  No mcs crashing outside hash:         {0}\n", noCrashedMcsOutOfHash));
                Logger.Mcg.log(Logger.Loglevel.LL_INFO, String.Format("  No mcs crashing against bbox border:  {0}\n", noOutOfBBoxInBBox));
            }

            // Print histogram of mc-lengths
            uint histogramLength = 50;

            // Nine rows are printed, with h running from 9 down to 1; h = 0 is never drawn.
            uint maxCrashedHeight = 10;

            uint[] histogram = new uint[histogramLength];

            Logger.Mcg.log(Logger.Loglevel.LL_INFO, "  Histogram:\n");

            {
                // Determine scaling
                double maxLenPossible = (new Vector(hashbox.right, hashbox.top) - new Vector(hashbox.left, hashbox.bottom)).len() / 2.0;
                // maxLenPossible is half the diagonal of the hash box. The other bound is four
                // times the crashed-length sum divided by all motorcycles, escaped ones included.
                // Spreading 49 intervals across maxLen sets the bin width.
                double maxLen = Math.Min(maxLenPossible, 4.0 * tracelensum / (mcs.Count));
                double scale = maxLen / (histogramLength - 1);

                // Initiate histogram
                for (uint i = 0; i < histogramLength; ++i) histogram[i] = 0;

                // Compute histogram
                for (uint mcidx = 0; mcidx < mcs.Count; ++mcidx)
                {
                    Segment s = mcs[(int)mcidx].getTrace();
                    double len = (s.getEnd() - s.getStart()).len();
                    // For example, maxLen 98 gives a scale of 2. A trace of length 5 falls in bin
                    // 2, and one of length 500 is clamped into the last bin, 49.
                    uint histIndex = Math.Min(histogramLength - 1, (uint)(len / scale));
                    if (!(histIndex < histogramLength)) throw new ArithmeticException();
                    ++histogram[histIndex];
                }

                // Get maximal count
                for (uint i = 0; i < histogramLength; ++i)
                {
                    // maxCountPerBin starts at 1, so every row threshold is at least 1 and empty
                    // bins never print a mark, even when all bins are empty.
                    maxCountPerBin = Math.Max(maxCountPerBin, histogram[i]);
                }

                // Output beams of height maxCrashedHeight
                for (uint h = maxCrashedHeight - 1; h > 0; --h)
                {
                    string line = "";
                    // Row h marks bins whose count reaches ceil(h * max / 10). For example, max 20
                    // gives a threshold of 18 for the top row and 2 for the bottom row, so a bin
                    // holding 1 shows no mark.
                    uint boundary = (uint)Math.Ceiling(((double)(h * maxCountPerBin) / maxCrashedHeight));
                    for (uint i = 0; i < histogramLength; ++i)
                    {

                        if (histogram[i] >= boundary)
                            line += "O";
                        else
                            line += " ";
                    }
                    if (h == maxCrashedHeight - 1)
                    {
                        Logger.Mcg.log(Logger.Loglevel.LL_INFO,
                            String.Format("  |{0}|  {1}\n", line, maxCountPerBin));
                    }
                    else
                    {
                        Logger.Mcg.log(Logger.Loglevel.LL_INFO, String.Format("  |{0}|\n", line));
                    }
                }

                // Output beams frame on bottom
                string newLine = "";
                for (uint i = 0; i < histogramLength; ++i) newLine += "-";
                Logger.Mcg.log(Logger.Loglevel.LL_INFO, String.Format("  +{0}+\n", newLine));

                newLine = "";
                // The 41 spaces separate the left label, which is the bin width, from the right
                // label, which is the lower bound of the last bin.
                for (uint i = 0; i < histogramLength - 9; i++) newLine += " ";
                Logger.Mcg.log(Logger.Loglevel.LL_INFO, String.Format("   {0}{1}>={2}\n", scale, newLine, maxLen));
            }
        }

        /// <summary>
        /// Takes the extremes over every motorcycle's start point and both ends of every wall;
        /// trace end points are not included. The first start seeds the extremes, so it throws
        /// InvalidOperationException when no motorcycle exists.
        /// </summary>
        public Rect getInputBoundingBox()
        {
            if (mcs.Count == 0) throw new InvalidOperationException();

            // Get min/max of initial mcs
            double bbminx = mcs[0].getTrace().getStart().x;
            double bbmaxx = bbminx;
            double bbminy = mcs[0].getTrace().getStart().y;
            double bbmaxy = bbminy;

            for (uint mc = 1; mc < mcs.Count; ++mc)
            {
                Vector p = mcs[(int)mc].getTrace().getStart();

                bbminx = Math.Min(bbminx, p.x);
                bbmaxx = Math.Max(bbmaxx, p.x);
                bbminy = Math.Min(bbminy, p.y);
                bbmaxy = Math.Max(bbmaxy, p.y);
            }

            // consider walls in case they are longer ...
            foreach (Segment w in walls)
            {
                Vector startPoint = w.getStart();

                bbminx = Math.Min(bbminx, startPoint.x);
                bbmaxx = Math.Max(bbmaxx, startPoint.x);
                bbminy = Math.Min(bbminy, startPoint.y);
                bbmaxy = Math.Max(bbmaxy, startPoint.y);

                Vector endPoint = w.getEnd();

                bbminx = Math.Min(bbminx, endPoint.x);
                bbmaxx = Math.Max(bbmaxx, endPoint.x);
                bbminy = Math.Min(bbminy, endPoint.y);
                bbmaxy = Math.Max(bbmaxy, endPoint.y);
            }
            // The extremes are passed in the order min x, max x, min y, max y.
            return new Rect(bbminx, bbmaxx, bbminy, bbmaxy);
        }

        public Rect getHashBox()
        {
            return hashbox;
        }

        /// <summary>
        /// The returned index is both the wall's position in walls and its key in whash, which
        /// stores the segment with tolerance ZERO.
        /// </summary>
        public uint insertWall(Segment wall)
        {
            uint widx = (uint)walls.Count;
            walls.Add(wall);
            whash.addObjectAt(widx, wall, eps.ZERO);
            return widx;
        }

        /// <summary>
        /// A negative start time throws ArgumentOutOfRangeException. The ray is built from point
        /// and speed.
        /// </summary>
        public uint launchMotorcycle(Vector speed, Vector point, double time)
        {
            if (time < 0) throw new ArgumentOutOfRangeException();

            Ray r = new Ray(point, speed);
            return launchMotorcycle(new Motorcycle(time, r, this));
        }

        /// <summary>
        /// Appends to all four per-motorcycle lists and checks that they still have equal length,
        /// so one index keeps addressing all of them. Only the first switch event, at the start
        /// time, is queued here.
        /// </summary>
        private uint launchMotorcycle(Motorcycle mc)
        {
            uint mcidx = (uint)mcs.Count;
            mcs.Add(mc);
            // Switch-event scanning begins at the start of the trace.
            untilSwitchEvents.Add(mc.getTrace().s);
            switchEventTimes.Add(new List<double>());
            crashEvents.Add(new Dictionary<double, List<McgraphCrashEvent>>());

            int size = mcs.Count;
            if ((size != untilSwitchEvents.Count) || (size != switchEventTimes.Count) || (size != crashEvents.Count))
            {
                throw new ArithmeticException();
            }

            McgraphSwitchEvent e = new McgraphSwitchEvent(mc.getStarttime(), mcidx);
            events.Enqueue(e, e.getTimePlusPriority());

            return mcidx;
        }

        //Called when the mc at lastVertex crashes.
        private void handleSimultaneousCrash()
        {
            Logger.Mcg.log(Logger.Loglevel.LL_DEBUG, String.Format("Handle simultaneous crash-events at time {0}.\n",
                lastEventTime));
            Logger.Mcg.log(Logger.Loglevel.LL_DEBUG, String.Format("recently crashed mcs: "));
            foreach (Tuple<double, uint> t in lastCrashedMcs)
            {
                Logger.Mcg.log(Logger.Loglevel.LL_DEBUG, String.Format("{0}: {1},  ",
                    t.Item1, t.Item2));
            }
            Logger.Mcg.log(Logger.Loglevel.LL_DEBUG, String.Format("\n"));

            // Each round takes the oldest record and collects every other record whose trace ends
            // at the same point within ZERO_EVENT. It then removes them all, so each crash point
            // is handled once. Crashes found alone are kept here and restored after the loop.
            List<Tuple<double, uint>> reInsertMcs = new List<Tuple<double, uint>>();

            while (lastCrashedMcs.Count != 0)
            {
                Tuple<double, uint> t = lastCrashedMcs.First.Value;
                uint mcidx = t.Item2;

                Motorcycle mc = mcs[(int)mcidx];   // Get first motorcycle
                // Check whether it spans a loop and crashed at its end
                Vector lastVertexOfMc = mc.getTrace().getEnd();
                // Every record must belong to a crashed motorcycle; otherwise ArithmeticException
                // is thrown.
                if (!mc.isCrashed()) throw new ArithmeticException();

                Logger.Mcg.log(Logger.Loglevel.LL_DEBUG, String.Format("  search for crashes at ({0}, {1}), like mc {2}.\n",
                    lastVertexOfMc.x, lastVertexOfMc.y, mcidx));

                List<uint> atlast = new List<uint>();
                atlast.Add(mcidx);
                lastCrashedMcs.RemoveFirst();

                // Search for mcs which crashed, too.
                List<Tuple<double, uint>> removeCrashedHere = new List<Tuple<double, uint>>();
                foreach (Tuple<double, uint> t2 in lastCrashedMcs)
                {
                    uint testmcidx = t2.Item2;
                    Motorcycle testmc = mcs[(int)testmcidx];    // Get second motorcycle
                    Vector lastVertexOfTestMc = testmc.getTrace().getEnd();

                    if (!testmc.isCrashed()) throw new ArithmeticException();
                    // Comparing squared lengths avoids a square root. With ZERO_EVENT at 1e-9,
                    // ends closer than 1e-9 count as the same point.
                    if ((lastVertexOfMc - lastVertexOfTestMc).lensq() < eps.ZERO_EVENT * eps.ZERO_EVENT)
                    {
                        Logger.Mcg.log(Logger.Loglevel.LL_DEBUG, String.Format("    mc {0} crashed here, too.\n",
                            testmcidx));
                        atlast.Add(testmcidx);

                        // If the place matches but the crash times differ by more than ZERO_EVENT,
                        // this is only logged and the motorcycle stays in the group.
                        if (Math.Abs(testmc.getCrashtime() - mc.getCrashtime()) > eps.ZERO_EVENT)
                            Logger.Mcg.log(Logger.Loglevel.LL_ERROR, String.Format(
                                "Mc {0} and mc {1} did and did not crash at the same time.\n", mcidx, testmcidx));

                        // Removal waits until the scan ends, because a LinkedList cannot be
                        // changed while it is being enumerated.
                        removeCrashedHere.Add(t2);
                        continue;
                    }
                    else
                    {
                        Logger.Mcg.log(Logger.Loglevel.LL_DEBUG, String.Format("    mc {0} did not crashed here, too: {1}\n",
                            testmcidx, (lastVertexOfMc - lastVertexOfTestMc).len()));
                    }
                }

                // remove crashed motorcycles
                foreach (Tuple<double, uint> t3 in removeCrashedHere) lastCrashedMcs.Remove(t3);

                // Now we know how many mcs crashed here ... check first whether one of them crashed into a wall.
                bool oneCrashedIntoWall = false;
                foreach (uint othermcidx in atlast)
                {
                    if (mcs[(int)othermcidx].isCrashedIntoWall())
                    {
                        Logger.Mcg.log(Logger.Loglevel.LL_DEBUG, String.Format("    mc {0} crashed into a wall.\n",
                            othermcidx));
                        oneCrashedIntoWall = true;
                    }
                }
                // A group containing any wall crash is dropped. Its records are already removed
                // and none of them is put back.
                if (oneCrashedIntoWall) continue; // continue with main loop ...

                // At this point we know, that all mcs collided in a vertex.
                // First compute expected mc-ending and position, by computing mean-value
                Vector sum_pos = new Vector(0, 0);
                // The group's meeting point and time are the means of its trace ends and crash
                // times. For example, ends (0,0) and (2,0) at times 1 and 3 give the point (1,0)
                // and time 2.
                double sum_times = 0;
                foreach (uint tmcidx in atlast)
                {
                    Motorcycle othermc = mcs[(int)tmcidx];
                    sum_pos = sum_pos + othermc.getTrace().getEnd();
                    sum_times = sum_times + othermc.getCrashtime();
                }
                sum_pos = sum_pos / atlast.Count;
                sum_times = sum_times / atlast.Count;

                // Check whether crash-vertex already had been hit. And if so, do not do anything any more.
                Rect crashBox = new Rect(sum_pos, eps.ZERO, eps.ZERO);

                // At least one trace is expected near the meeting point; an empty result throws
                // ArithmeticException.
                ISet<uint> hashcells = mchash.getObjectsAt(crashBox);
                if (hashcells.Count == 0)
                {
                    throw new ArithmeticException();
                }
                bool doNothingMoreHere = false;
                foreach (uint othermcidx in hashcells)
                {
                    Motorcycle othermc = mcs[(int)othermcidx];      // for motorcycle mc
                    double crash2ndTime = othermc.getTimeAtPos(sum_pos); // get its time at ...
                    // If any trace passing within ZERO reached the point more than ZERO_EVENT
                    // before the mean time, the point was already taken, and no new motorcycle
                    // starts there.
                    if (othermc.getTrace().getDistance(sum_pos) < eps.ZERO &&
                        crash2ndTime < sum_times - eps.ZERO_EVENT)
                    {
                        Logger.Mcg.log(Logger.Loglevel.LL_DEBUG, String.Format(
                            "    mc {0} was there already. time-diff: {1}\n", othermcidx, sum_times - crash2ndTime));
                        doNothingMoreHere = true;
                    }
                }
                if (doNothingMoreHere) continue;

                // Now launch new mc ...
                if (atlast.Count >= 2)
                {
                    Logger.Mcg.log(Logger.Loglevel.LL_DEBUG, String.Format("  {0} mcs crashed at ({1}, {2}).\n",
                        atlast.Count, lastVertexOfMc.x, lastVertexOfMc.y));

                    // All traces in the group are snapped to the same end point before the
                    // subclass decides on a new motorcycle.
                    foreach (uint tmcidx in atlast)
                        mcs[(int)tmcidx].setTraceEndpoint(sum_pos);

                    // launch new mc ...
                    Tuple<bool, Vector> launch = handleHigherDegreeCrash(atlast, sum_pos);
                    Vector newSpeed = launch.Item2;
                    if (launch.Item1)
                    {
                        // The new motorcycle starts at the mean point and mean time, and its first
                        // switch event is queued at that time.
                        uint newmc = launchMotorcycle(newSpeed, sum_pos, sum_times);
                        Logger.Mcg.log(Logger.Loglevel.LL_DEBUG, String.Format("    launch mc new {0}\n", newmc));
                    }
                }
                else
                {
                    // Only a lone crash is put back; groups dropped for a wall crash or an already
                    // visited point are not.
                    reInsertMcs.Add(t);
                }
            }

            // Re-insert motorcycle crashes which block each other
            reInsertMcs.Reverse();
            foreach (Tuple<double, uint> crash in reInsertMcs)
            {
                // Reversing first and then adding each entry at the front restores the earlier
                // order: [a, b] becomes [b, a], and AddFirst b followed by AddFirst a gives [a,
                // b].
                lastCrashedMcs.AddFirst(crash);
            }
        }

        /// <summary>
        /// computeStep checks the flag first, so once this has run, later calls do nothing.
        /// </summary>
        private void setFinished()
        {
            computed = true;
            Timings.timings.stopTiming("mc-graph");
            Logger.Mcg.log(Logger.Loglevel.LL_GOODNEWS, "Finished computing mc-graph.\n");
        }

        /// this method is called for mc with idx mcidx
        /// return the list of switch events in decreasing order of occurrence
        internal List<double> getNextSwitchEvents(uint mcidx)
        {
            // Scans ahead from untilSwitchEvents in fixed steps until one step crosses at least
            // one grid line, or the scan point has left the hash box. It then returns the crossing
            // times, with the earliest time placed last.
            List<double> result = new List<double>();
            Motorcycle mc = mcs[(int)mcidx];

            List<Vector> grid_line_cuts = new List<Vector>();   // List of vectors which cut the hash grid

            // Measure a grid cell ...
            Rect oneHashCell = mchash.getCellArea(0, 0);
            // The length of a cell diagonal, measured on cell (0, 0) of mchash; whash uses the
            // same grid.
            double oneHashCellLen = (new Vector(oneHashCell.left, oneHashCell.top) -
                                     new Vector(oneHashCell.right, oneHashCell.bottom)).len();

            // For example, 1×1 cells give a diagonal of about 1.414, and the default factor 3
            // makes the step about 4.24 along the unit direction.
            Vector advance = eps.SWITCH_EVENTS_STEP * oneHashCellLen * mc.getSpeed().dir.norm();

            do
            {
                Vector untilSwitchEventsMcIdx = untilSwitchEvents[(int)mcidx];
                // A stored position that lies behind the start, at a negative time, is reset to
                // the trace start.
                if (mc.getTimeAtPos(untilSwitchEventsMcIdx) < 0)
                    untilSwitchEventsMcIdx = mc.getTrace().s;
                // Scanning stops once the scan point is outside the hash box and past the start
                // time by more than ZERO_EVENT. The time condition means a motorcycle that starts
                // outside the box is still scanned once.
                if (!(hashbox.doesContain(untilSwitchEventsMcIdx)) &&
                    (mc.getTimeAtPos(untilSwitchEventsMcIdx) > mc.getStarttime() + eps.ZERO_EVENT))
                {
                    // This motorcycle does not cut any more ...
                    Logger.Mcg.log(Logger.Loglevel.LL_DEBUG,
                        String.Format("    check for grid-intersections of mc {0}: finished.\n", mcidx));
                    return result;
                }

                // Compute next positions ...
                Vector target = untilSwitchEventsMcIdx + advance;
                // A step ending outside the box is pushed a further MIN_ESCAPED_DIST along the
                // direction, so the next round finds a point outside the box and stops.
                if (!hashbox.doesContain(target))
                {
                    Logger.Mcg.log(Logger.Loglevel.LL_DEBUG,
                        String.Format("    checking grid-intersections of mc {0} out of hashbox.\n",
                            mcidx));
                    target = target + (eps.MIN_ESCAPED_DIST * mc.getSpeed().dir.norm());
                }
                // Saved before the query, so the next call continues past this step even when it
                // found crossings.
                untilSwitchEvents[(int)mcidx] = target; // we will look further the next time
                // These are the grid-line crossings of this step's segment. An empty list repeats
                // the loop with the next step.
                grid_line_cuts = whash.getGridSegmentIntersections(new Segment(untilSwitchEventsMcIdx, target));

                Logger.Mcg.log(Logger.Loglevel.LL_DEBUG, String.Format(
                    "    check for grid-intersections of mc {0} in time-interval [{1}, {2}]: {3} results\n", mcidx,
                    mc.getTimeAtPos(untilSwitchEventsMcIdx), mc.getTimeAtPos(target), grid_line_cuts.Count));
            } while (grid_line_cuts.Count == 0);


            // store events after sorting
            foreach (Vector pos in grid_line_cuts)
            {
                double event_time = mc.getTimeAtPos(pos);
                // Positions with no numeric time are skipped, and so are times before the
                // motorcycle's start.
                if (Double.IsNaN(event_time))
                {
                    Logger.Mcg.log(Logger.Loglevel.LL_DEBUG, String.Format(
                        "mc {0} with switch-event at ({1},{2}) at nan-time.\n",
                        mcidx, pos.x, pos.y));
                    continue;
                }
                if (event_time < mc.getStarttime())
                {
                    continue;
                } // ignore events in the past
                result.Add(event_time);
            }

            result.Sort();

            result.Reverse();

            return result;
        }

        /// <summary>
        /// Allots four cells per motorcycle, with at least one: 0 motorcycles give 1, and 5 give
        /// 20.
        /// </summary>
        public static int getNumberHashCells(uint nomcs)
        {
            return Math.Max(1, (int)nomcs * 4);
        }

        /// <summary>
        /// The struct is returned by value, so changing the copy does not change this graph.
        /// </summary>
        public epsilons getEpsilons()
        {
            return eps;
        }

        /// <summary>
        /// scale multiplies each exponent. At 1.0, ZERO is 1e-11, ZERO_ANGLE is 1e-6 and ZERO_EVENT
        /// is 1e-9; the last two values are fixed.
        /// </summary>
        public static epsilons getDefaultEpsilons()
        {
            double scale = 1.0;
            epsilons result;
            result.ZERO = Math.Pow(10, -11 * scale);
            result.ZERO_ANGLE = Math.Pow(10, -6 * scale);
            result.ZERO_EVENT = Math.Pow(10, -9 * scale);
            result.SWITCH_EVENTS_STEP = 3;
            result.MIN_ESCAPED_DIST = 1e5;

            return result;
        }
    }


}
