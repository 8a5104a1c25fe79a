using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ixrovia
{
    /// <summary>
    /// The straight skeleton of a planar straight-line graph, computed by propagating its
    /// wavefront. The wavefront starts on both sides of every input edge and moves at unit speed,
    /// so polygons with holes, several polygons and open chains all work.
    /// </summary>
    /// <remarks>
    /// Every wavefront edge runs from its source to its destination with the not yet swept side
    /// on its left, so every wavefront vertex has one incoming and one outgoing edge. A vertex's
    /// data holds where it was born and the unit normal of its outgoing edge; its arc of the
    /// skeleton runs from its birth point to the point where it dies in an event.
    /// </remarks>
    [ComVisible(true)]
    public class StraightSkeleton
    {
        private class WfVertex
        {
            public Vector birth;
            public Vector outSpeed;
        }

        // An edge end at an event point: the far vertex, the edge's normal, and whether the edge
        // leaves the event point.
        private class End
        {
            public uint v;
            public Vector n;
            public bool outgoing;
        }

        private KineticSLGraph input;
        private KineticSLGraph wavefront;
        private KineticSLGraph skeleton = new KineticSLGraph();
        private Mcgraph.epsilons eps = Mcgraph.getDefaultEpsilons();
        // Points closer than tol (and times closer than tol) count as one during propagation.
        private double tol;
        // The time at which the motorcycle of a reflex wavefront vertex crashed.
        private Dictionary<uint, double> reflexArcEnd = new Dictionary<uint, double>();
        private List<Segment> arcs;
        // Points resolved at doneTime; nothing more happens there at that time.
        private List<Vector> doneAt;
        private double doneTime;
        // The time of the last event.
        private double now;

        /// <summary>
        /// Keep the input and build the initial wavefront.
        /// </summary>
        /// <param name="input">The input graph of fixed vertices.</param>
        public StraightSkeleton(KineticSLGraph input)
        {
            this.input = input;
            Rect box = input.getBoundingBox(0);
            double diag = new Vector(box.right - box.left, box.top - box.bottom).len();
            tol = 1e-7 * (box.left <= box.right ? Math.Max(1.0, diag) : 1.0);
            wavefront = buildWavefront();
        }

        public KineticSLGraph getInput()
        {
            return input;
        }

        /// <summary>
        /// The initial wavefront, whose vertices move with their velocities from the input vertices.
        /// </summary>
        public KineticSLGraph getWavefront()
        {
            return wavefront;
        }

        public Mcgraph.epsilons getEpsilons()
        {
            return eps;
        }

        /// <summary>
        /// The skeleton's arcs between fixed vertices (input vertices and skeleton nodes); empty
        /// before compute(). Arcs that never end are left out.
        /// </summary>
        public KineticSLGraph getStraightSkeleton()
        {
            return skeleton;
        }

        /// <summary>
        /// Whether the not yet swept side makes an angle above 180 degrees at the wavefront vertex.
        /// </summary>
        public bool isWfVertexReflex(uint v)
        {
            return isReflex(wavefront, v);
        }

        /// <summary>
        /// The unit normal with which the wavefront edge moves.
        /// </summary>
        public Vector getWfEdgeSpeed(uint e)
        {
            return outSpeed(wavefront, wavefront.getEdge(e).s);
        }

        /// <summary>
        /// The velocity of a vertex between two edges moving with the unit normals s1 and s2: the
        /// vector w with s1 * w = s2 * w = 1. Parallel normals give their mean direction;
        /// opposite ones the zero vector.
        /// </summary>
        public Vector getVertexSpeed(Vector s1, Vector s2)
        {
            double det = s1.x * s2.y - s1.y * s2.x;
            if (Math.Abs(det) <= 1e-12)
                return s1.x * s2.x + s1.y * s2.y > 0.0 ? (s1 + s2).norm() : new Vector(0.0, 0.0);
            return new Vector((s2.y - s1.y) / det, (s1.x - s2.x) / det);
        }

        /// <summary>
        /// Compute the motorcycle graph of the wavefront and then the straight skeleton.
        /// </summary>
        /// <remarks>
        /// The reflex arc of a reflex wavefront vertex lies on its motorcycle's trace, so its split
        /// events are looked for only up to the time its motorcycle crashed.
        /// </remarks>
        public void compute()
        {
            uint noReflex = 0;
            foreach (uint v in wavefront.getVertexSet())
                if (isWfVertexReflex(v))
                    noReflex++;
            reflexArcEnd.Clear();
            if (noReflex > 0)
            {
                var mcg = new Skmcgraph(this, Mcgraph.getNumberHashCells(noReflex));
                mcg.initialize();
                mcg.compute();
                List<Motorcycle> mcs = mcg.getMotorcycles();
                for (uint i = 0; i < mcs.Count; i++)
                    if (mcg.mcStartedAtVertex(i))
                        reflexArcEnd[mcg.getStartVertexOfMc(i)] = mcs[(int)i].getCrashtime();
            }

            Logger.Mcg.log(Logger.Loglevel.LL_GOODNEWS, "Computing straight skeleton...\n");
            Timings.timings.startTiming("straight skeleton");
            propagate(double.PositiveInfinity);
            skeleton = new KineticSLGraph();
            foreach (uint v in input.getVertexSet())
                snapVertex(skeleton, input.getVertexPos(v));
            foreach (Segment arc in arcs)
                skeleton.addEdge(snapVertex(skeleton, arc.getStart()), snapVertex(skeleton, arc.getEnd()));
            Timings.timings.stopTiming("straight skeleton");
        }

        /// <summary>
        /// Clear result and write into it the wavefront at the given time, as fixed vertices and
        /// edges.
        /// </summary>
        public void computeOffsetCurve(KineticSLGraph result, double time)
        {
            KineticSLGraph wf = propagate(time);
            result.clear();
            var ids = new Dictionary<uint, uint>();
            foreach (uint v in wf.getVertexSet())
                ids[v] = snapVertex(result, wf.getVertexPos(v, time));
            foreach (uint e in wf.getEdgeSet())
                result.addEdge(ids[wf.getEdge(e).s], ids[wf.getEdge(e).d]);
        }

        #region Wavefront

        // One wavefront vertex in every angular gap between consecutive edges at an input vertex,
        // two joined by a cap edge at a terminal vertex, and one wavefront edge on each side of
        // every input edge.
        private KineticSLGraph buildWavefront()
        {
            var wf = new KineticSLGraph();
            // (input vertex, input edge) -> the gap vertex counterclockwise of the edge, whose
            // outgoing edge runs along it, and the one clockwise of it, whose incoming edge does.
            var ccwGap = new Dictionary<Tuple<uint, uint>, uint>();
            var cwGap = new Dictionary<Tuple<uint, uint>, uint>();
            foreach (uint v in input.getVertexSet())
            {
                if (input.isVertexIsolated(v))
                    continue;
                Vector p = input.getVertexPos(v);
                List<uint> inc = input.getIncidentEdges(v);
                inc.Sort((a, b) => dirFrom(v, a).pseudophi().CompareTo(dirFrom(v, b).pseudophi()));
                for (int i = 0; i < inc.Count; i++)
                {
                    Vector d1 = dirFrom(v, inc[i]), d2 = dirFrom(v, inc[(i + 1) % inc.Count]);
                    if (inc.Count == 1)
                    {
                        uint g1 = newVertex(wf, p, 0.0, new Vector(d1.y, -d1.x), -1.0 * d1);
                        uint g2 = newVertex(wf, p, 0.0, -1.0 * d1, new Vector(-d1.y, d1.x));
                        wf.addEdge(g1, g2);
                        cwGap[Tuple.Create(v, inc[i])] = g1;
                        ccwGap[Tuple.Create(v, inc[i])] = g2;
                    }
                    else
                    {
                        uint g = newVertex(wf, p, 0.0, new Vector(d2.y, -d2.x), new Vector(-d1.y, d1.x));
                        ccwGap[Tuple.Create(v, inc[i])] = g;
                        cwGap[Tuple.Create(v, inc[(i + 1) % inc.Count])] = g;
                    }
                }
            }
            foreach (uint e in input.getEdgeSet())
            {
                uint s = input.getEdge(e).s, d = input.getEdge(e).d;
                wf.addEdge(ccwGap[Tuple.Create(s, e)], cwGap[Tuple.Create(d, e)]);
                wf.addEdge(ccwGap[Tuple.Create(d, e)], cwGap[Tuple.Create(s, e)]);
            }
            return wf;
        }

        // Unit direction of the input edge e seen from its vertex v.
        private Vector dirFrom(uint v, uint e)
        {
            return (input.getVertexPos(input.getOppositeVertex(e, v)) - input.getVertexPos(v)).norm();
        }

        // A vertex born at x at time t between an incoming edge of normal nIn and an outgoing edge
        // of normal nOut. Opposite normals give the zero velocity: such a vertex is zipped up at once.
        private uint newVertex(KineticSLGraph wf, Vector x, double t, Vector nIn, Vector nOut)
        {
            Vector w = getVertexSpeed(nIn, nOut);
            var data = new WfVertex { birth = x, outSpeed = nOut };
            return wf.addVertex(new Ray(x - t * w, w), data);
        }

        private static Vector outSpeed(KineticSLGraph wf, uint v)
        {
            return ((WfVertex)wf.getVertex(v).data).outSpeed;
        }

        private static uint incidentEdge(KineticSLGraph wf, uint v, bool outgoing)
        {
            foreach (uint e in wf.getIncidentEdges(v))
                if ((outgoing ? wf.getEdge(e).s : wf.getEdge(e).d) == v)
                    return e;
            return 0;
        }

        private static Vector inSpeed(KineticSLGraph wf, uint v)
        {
            return outSpeed(wf, wf.getEdge(incidentEdge(wf, v, false)).s);
        }

        private bool isReflex(KineticSLGraph wf, uint v)
        {
            Vector a = inSpeed(wf, v), b = outSpeed(wf, v);
            return a.x * b.y - a.y * b.x < -eps.ZERO_ANGLE;
        }

        // The direction in which the edge of normal n runs: the swept side on its right.
        private static Vector along(Vector n)
        {
            return new Vector(n.y, -n.x);
        }

        private static double dot(Vector a, Vector b)
        {
            return a.x * b.x + a.y * b.y;
        }

        #endregion

        #region Propagation

        // Propagate a new wavefront through all events up to the given time, recording the arcs
        // of the vertices that die.
        private KineticSLGraph propagate(double until)
        {
            KineticSLGraph wf = buildWavefront();
            arcs = new List<Segment>();
            doneAt = new List<Vector>();
            doneTime = now = 0.0;
            // Nothing happens at the input vertices at the start.
            foreach (uint v in input.getVertexSet())
                doneAt.Add(input.getVertexPos(v));

            while (true)
            {
                double t = double.PositiveInfinity;
                Vector x = null;
                var seeds = new List<uint>();
                uint split = 0;
                findEdgeEvent(wf, ref t, ref x, seeds);
                findSplitEvent(wf, ref t, ref x, seeds, ref split);
                if (x == null || t > until)
                    return wf;
                if (t > doneTime + tol)
                {
                    doneAt.Clear();
                    doneTime = t;
                }
                now = t;
                Logger.Mcg.log(Logger.Loglevel.LL_DEBUG, string.Format("Wavefront event at {0}, time {1}.\n", x, t));
                resolve(wf, x, t, seeds, split, new List<End>());
            }
        }

        private bool isDone(Vector x, double t)
        {
            if (Math.Abs(t - doneTime) > tol)
                return false;
            foreach (Vector p in doneAt)
                if ((p - x).len() <= tol)
                    return true;
            return false;
        }

        // The earliest edge event: an edge shrinking to a point.
        private void findEdgeEvent(KineticSLGraph wf, ref double t, ref Vector x, List<uint> seeds)
        {
            foreach (uint e in wf.getEdgeSet())
            {
                KineticSLGraph.Edge ed = wf.getEdge(e);
                Ray a = wf.getVertex(ed.s).vel, b = wf.getVertex(ed.d).vel;
                Vector dir = along(outSpeed(wf, ed.s));
                double shrink = dot(b.dir - a.dir, dir);
                if (shrink >= -1e-12)
                    continue;
                double te = -dot(b.start - a.start, dir) / shrink;
                if (te < now - tol)
                    continue;
                // An event found a little in the past (by rounding) happens now.
                te = Math.Max(te, now);
                Vector xe = 0.5 * (wf.getVertexPos(ed.s, te) + wf.getVertexPos(ed.d, te));
                if (te >= t || isDone(xe, te))
                    continue;
                t = te;
                x = xe;
                seeds.Clear();
                seeds.Add(ed.s);
                seeds.Add(ed.d);
            }
        }

        // The earliest split event: a reflex vertex reaching an edge (or its end), no later than
        // the crash of the vertex's motorcycle.
        private void findSplitEvent(KineticSLGraph wf, ref double t, ref Vector x, List<uint> seeds, ref uint split)
        {
            ISet<uint> edges = wf.getEdgeSet();
            foreach (uint v in wf.getVertexSet())
            {
                if (!isReflex(wf, v))
                    continue;
                Ray vel = wf.getVertex(v).vel;
                double limit;
                limit = reflexArcEnd.TryGetValue(v, out limit) ? limit + tol : double.PositiveInfinity;
                foreach (uint e in edges)
                {
                    KineticSLGraph.Edge ed = wf.getEdge(e);
                    if (ed.s == v || ed.d == v)
                        continue;
                    Vector n = outSpeed(wf, ed.s);
                    double rate = dot(n, vel.dir) - 1.0;
                    if (rate >= -1e-12)
                        continue;
                    double ts = -(dot(n, vel.start) - dot(n, wf.getVertex(ed.s).vel.start)) / rate;
                    if (ts < now - tol || ts > limit)
                        continue;
                    ts = Math.Max(ts, now);
                    if (ts >= t)
                        continue;
                    Vector xs = wf.getVertexPos(v, ts), a = wf.getVertexPos(ed.s, ts);
                    double s = dot(xs - a, along(n));
                    if (s < -tol || s > dot(wf.getVertexPos(ed.d, ts) - a, along(n)) + tol || isDone(xs, ts))
                        continue;
                    t = ts;
                    x = xs;
                    seeds.Clear();
                    seeds.Add(v);
                    split = e;
                }
            }
        }

        // Resolve everything that meets at x at time t: the seeds and all vertices there die, the
        // edges through x are split there, and the edge ends at x are joined anew in angular order,
        // each outgoing end with the next incoming end counterclockwise.
        private void resolve(KineticSLGraph wf, Vector x, double t, List<uint> seeds, uint split, List<End> ends)
        {
            doneAt.Add(x);
            var gathered = new HashSet<uint>(seeds);
            foreach (uint v in wf.getVertexSet())
                if ((wf.getVertexPos(v, t) - x).len() <= tol)
                    gathered.Add(v);
            // An end handed in whose far vertex is here too has been swept with the rest.
            ends.RemoveAll(end => gathered.Contains(end.v));
            foreach (uint g in gathered)
            {
                foreach (uint e in wf.getIncidentEdges(g))
                {
                    uint other = wf.getOppositeVertex(e, g);
                    if (!gathered.Contains(other))
                        ends.Add(new End { v = other, n = outSpeed(wf, wf.getEdge(e).s), outgoing = wf.getEdge(e).s == g });
                }
            }
            foreach (uint e in wf.getEdgeSet())
            {
                KineticSLGraph.Edge ed = wf.getEdge(e);
                if (gathered.Contains(ed.s) || gathered.Contains(ed.d))
                    continue;
                if (e != split && wf.getEdgeSegment(e, t).getDistance(x) > tol)
                    continue;
                Vector n = outSpeed(wf, ed.s);
                ends.Add(new End { v = ed.s, n = n, outgoing = false });
                ends.Add(new End { v = ed.d, n = n, outgoing = true });
                wf.removeEdge(e);
            }
            foreach (uint g in gathered)
                kill(wf, g, x);

            var created = new List<uint>();
            var used = new HashSet<End>();
            foreach (End o in ends)
            {
                if (!o.outgoing)
                    continue;
                End best = null;
                double bestDiff = double.PositiveInfinity;
                double ao = along(o.n).pseudophi();
                foreach (End i in ends)
                {
                    if (i.outgoing || used.Contains(i))
                        continue;
                    double diff = (-1.0 * along(i.n)).pseudophi() - ao;
                    diff = diff < 0.0 ? diff + 8.0 : diff;
                    diff = diff > 8.0 - 1e-9 ? 0.0 : diff;
                    if (diff < bestDiff)
                    {
                        bestDiff = diff;
                        best = i;
                    }
                }
                if (best == null)
                    continue;
                used.Add(best);
                if (best.v == o.v)
                {
                    // The two edges close a cycle of zero width, which is swept at once.
                    Vector p = wf.getVertexPos(o.v, t);
                    addArc(x, p);
                    kill(wf, o.v, p);
                    continue;
                }
                uint y = newVertex(wf, x, t, best.n, o.n);
                wf.addEdge(best.v, y, t);
                wf.addEdge(y, o.v, t);
                created.Add(y);
            }

            foreach (uint y in created)
                if (wf.isVertex(y) && wf.getVertex(y).vel.dir.lensq() == 0.0)
                    zip(wf, y, t);
        }

        // A vertex between two edges that lie on one another: the sliver between them is swept at
        // once, up to the nearer of the two far vertices, where the longer edge goes on.
        private void zip(KineticSLGraph wf, uint y, double t)
        {
            KineticSLGraph.Edge ein = wf.getEdge(incidentEdge(wf, y, false));
            KineticSLGraph.Edge eout = wf.getEdge(incidentEdge(wf, y, true));
            uint p = ein.s, q = eout.d;
            Vector nIn = inSpeed(wf, y), nOut = outSpeed(wf, y);
            Vector x = ((WfVertex)wf.getVertex(y).data).birth;
            Vector pp = wf.getVertexPos(p, t), qp = wf.getVertexPos(q, t);
            double dp = (pp - x).len(), dq = (qp - x).len();
            if (dp <= dq)
            {
                kill(wf, y, pp);
                resolve(wf, pp, t, new List<uint> { p }, 0, new List<End> { new End { v = q, n = nOut, outgoing = true } });
            }
            else
            {
                kill(wf, y, qp);
                resolve(wf, qp, t, new List<uint> { q }, 0, new List<End> { new End { v = p, n = nIn, outgoing = false } });
            }
        }

        // The vertex dies at p: its arc runs from its birth point to p.
        private void kill(KineticSLGraph wf, uint v, Vector p)
        {
            addArc(((WfVertex)wf.getVertex(v).data).birth, p);
            wf.removeVertex(v);
        }

        private void addArc(Vector a, Vector b)
        {
            if ((a - b).len() > tol)
                arcs.Add(new Segment(a, b));
        }

        // The vertex of g at p, or a new fixed one when there is none within tol.
        private uint snapVertex(KineticSLGraph g, Vector p)
        {
            foreach (uint v in g.getVertexSet())
                if ((g.getVertexPos(v) - p).len() <= tol)
                    return v;
            return g.addVertex(p);
        }

        #endregion
    }
}
