/*
 * Specializes the motorcycle graph for a straight skeleton. Its hash box is the input's bounding
 * box passed through enlargeFactor(2.0), every input edge becomes a wall, and every reflex
 * wavefront vertex launches a motorcycle at time 0 along its velocity. For each motorcycle it
 * records an ordered pair of wavefront edges, called base edges. handleHigherDegreeCrash reads
 * these pairs to choose the direction of a motorcycle launched where several motorcycles crash
 * together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ixrovia
{
    [ComVisible(true)]
    public class Skmcgraph : Mcgraph
    {
        private StraightSkeleton sk;
        /// <summary>
        /// Maps a wall index returned by insertWall to the input edge it came from.
        /// </summary>
        private Dictionary<uint, uint> wallToEdge;
        private List<uint> mcStartVertex;
        /// <summary>
        /// Indexed by motorcycle. Entries come from initialize, plus one for every true return of
        /// handleHigherDegreeCrash, which the base class follows by launching the new motorcycle;
        /// this keeps the indices aligned.
        /// </summary>
        private List<Tuple<uint, uint>> mcBaseEdges;

        public Skmcgraph(StraightSkeleton sk, int gridcells)
            : base(sk.getInput().getBoundingBox(0).enlargeFactor(2.0), gridcells)
        {
            this.sk = sk;
            wallToEdge = new Dictionary<uint, uint>();
            mcStartVertex = new List<uint>();
            mcBaseEdges = new List<Tuple<uint, uint>>();
        }

        public override void initialize()
        {
            Logger.Mcg.log(Logger.Loglevel.LL_INFO, "Inserting walls...\n");
            // Insert all edges of PSLG into hash grid.
            ISet<uint> edges = sk.getInput().getEdgeSet();
            foreach (uint eidx in edges)
            {
                // insertWall returns the next wall index, which becomes the key for the edge map.
                wallToEdge[insertWall(sk.getInput().getEdgeSegment(eidx, 0))] = eidx;
            }

            Logger.Mcg.log(Logger.Loglevel.LL_INFO, "Determine motorcycles...\n");
            // Insert motorcycle
            KineticSLGraph wf = sk.getWavefront();
            foreach (uint v in wf.getVertexSet())
            {
                if (sk.isWfVertexReflex(v))
                {
                    // A reflex wavefront vertex must have exactly two incident edges; any other
                    // degree throws.
                    if (wf.getVertexDegree(v) != 2)
                    {
                        throw new ArithmeticException();
                    }
                    Ray speed = wf.getVertex(v).vel;
                    mcStartVertex.Add(v);
                    launchMotorcycle(speed.getDir(), speed.getStart(), 0);
                    // This is to store crashed vertex, and the base edges
                    uint e1 = wf.getAnIncidentEdge(v);
                    uint e2 = wf.getCWEdge(e1, v);
                    uint v1 = wf.getOppositeVertex(e1, v);
                    uint v2 = wf.getOppositeVertex(e2, v);
                    // The orientation of v1, v, v2 decides which incident edge is stored first, so
                    // every pair has the same rotational sense no matter which edge
                    // getAnIncidentEdge returned.
                    if (Vector.det3(wf.getVertexPos(v1, sk.getEpsilons().ZERO), wf.getVertexPos(v, sk.getEpsilons().ZERO),
                        wf.getVertexPos(v2, sk.getEpsilons().ZERO)) <= 0)
                    {
                        mcBaseEdges.Add(new Tuple<uint, uint>(e1, e2));
                    }
                    else
                    {
                        mcBaseEdges.Add(new Tuple<uint, uint>(e2, e1));
                    }
                }
            }
        }

        public uint getEdgeByWall(uint widx)
        {
            return wallToEdge[widx];
        }

        /// <summary>
        /// Returns true only for indices below the number of recorded start vertices. This covers
        /// the motorcycles launched by initialize, provided none was launched earlier.
        /// </summary>
        public Boolean mcStartedAtVertex(uint mcidx)
        {
            return (mcidx < mcStartVertex.Count);
        }

        public uint getStartVertexOfMc(uint mcidx)
        {
            // A motorcycle not launched from a vertex throws ArgumentException.
            if (!mcStartedAtVertex(mcidx)) throw new ArgumentException();
            return mcStartVertex[(int)mcidx];
        }

        /// <summary>
        /// Sorts the crashed motorcycles by the pseudophi of their direction and walks consecutive
        /// pairs cyclically. The first pair whose sin2 falls below -ZERO_ANGLE decides the result
        /// and adds one mcBaseEdges entry. If no pair qualifies, it returns false with a zero
        /// vector and the caller launches nothing.
        /// </summary>
        protected override Tuple<bool, Vector> handleHigherDegreeCrash(List<uint> affected, Vector place)
        {

            Vector newSpeed = new Vector(0, 0);

            // Sort by line-angle
            List<Tuple<double, uint>> sortDir = new List<Tuple<double, uint>>();
            for (uint i = 0; i < affected.Count; i++)
            {
                uint j = affected[(int)i];
                Motorcycle mcj = getMotorcycles()[(int)j];
                sortDir.Add(new Tuple<double, uint>(mcj.getSpeed().getDir().pseudophi(), j));
            }
            sortDir.Sort();

            // Maybe we can shoot a new mc? Only if angle between two following started reflex vertices at angle smaller than 180 degree ...
            // if so => speed is sum of both vectors, and base edges are the corresponding ones ...
            for (uint jj = 0; jj < sortDir.Count; jj++)
            {
                uint j1 = sortDir[(int)jj].Item2;
                // The modulo wraps the last entry to the first: sorted [a, b, c] gives the pairs
                // (a, b), (b, c), (c, a).
                uint j2 = sortDir[(int)((jj + 1) % sortDir.Count)].Item2;

                Motorcycle mc1 = getMotorcycles()[(int)j1];
                Motorcycle mc2 = getMotorcycles()[(int)j2];

                Vector v1 = mc1.getSpeed().getDir();
                Vector v2 = mc2.getSpeed().getDir();

                if (Vector.sin2(v1, v2) < -sk.getEpsilons().ZERO_ANGLE)
                {
                    Ray oldSpeed = getMotorcycles()[(int)j1].getSpeed();
                    // The new base pair takes the first base edge of the second motorcycle and the
                    // second base edge of the first.
                    uint base1i = mcBaseEdges[(int)j2].Item1;
                    uint base2 = mcBaseEdges[(int)j1].Item2;
                    Logger.Mcg.log(Logger.Loglevel.LL_DEBUG, String.Format(
                        "Shoot new mc due to mcs {0} and {1} defined by wf-edges {2} and {3}.\n", j1, j2, base1i, base2));

                    // Number of shot mc can only be one of the size four sets,
                    // but sometimes by good luck only one mc should be left ...
                    Vector base1Bisector = sk.getWfEdgeSpeed(base1i);
                    Vector base2Bisector = sk.getWfEdgeSpeed(base2);

                    // If the two edge speeds nearly cancel, there is no usable bisector, so the
                    // new motorcycle continues in j1's direction with j1's base edges.
                    if ((base2Bisector + base1Bisector).lensq() <= sk.getEpsilons().ZERO_ANGLE)
                    {
                        Logger.Mcg.log(Logger.Loglevel.LL_DEBUG, "  parallel case.\n");
                        // Well, just continue at another spot ...
                        newSpeed = oldSpeed.getDir();
                        mcBaseEdges.Add(mcBaseEdges[(int)j1]);
                        return new Tuple<bool, Vector>(true, newSpeed);
                    }
                    else
                    {
                        // Compute bisector if edges are not parallel
                        Vector targetBisector = sk.getVertexSpeed(base1Bisector, base2Bisector);
                        // The bisector is used only if the sin2 from base1 to it and the sin2 from
                        // it to base2 sum to at most ZERO_ANGLE. Otherwise j1's direction and base
                        // edges are reused.
                        if (Vector.sin2(base1Bisector, targetBisector) + Vector.sin2(targetBisector, base2Bisector) <=
                            sk.getEpsilons().ZERO_ANGLE)
                        {
                            // Targeted speed is a half-line, so we continue
                            newSpeed = targetBisector;
                            mcBaseEdges.Add(new Tuple<uint, uint>(base1i, base2));
                            return new Tuple<bool, Vector>(true, newSpeed);
                        }
                        else
                        {
                            // Targeted speed does not induce half-line => ignore 2+ collision
                            newSpeed = oldSpeed.getDir();
                            mcBaseEdges.Add(mcBaseEdges[(int)j1]);
                            return new Tuple<bool, Vector>(true, newSpeed);
                        }
                    }
                }
            }
            return new Tuple<bool, Vector>(false, newSpeed);
        }
    }
}
