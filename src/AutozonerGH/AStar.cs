using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace AutozonerGH
{
    /// <summary>
    /// A* search over a CurvesTopology graph. Edge costs come from m_dist, and the straight-line
    /// distance between vertices is the heuristic.
    /// </summary>
    public class AStar : PathMethod
    {
        public AStar(CurvesTopology top, System.Collections.Generic.IList<double> dist) : base(top, dist) { }


        /// <summary>
        /// If the open set empties before the goal is picked, from and to are not connected. It
        /// then returns null, null outputs and a NaN length.
        /// </summary>
        public override Curve Cross(int from, int to, out int[] nodes, out int[] edges, out bool[] eDirs, out double totLength)
        {
            CheckArguments(from, to);
            /// the closed set
            Dictionary<int, byte> closed = new Dictionary<int, byte>(m_top.EdgeLength / 4);
            /// the open set
            var open = new SortedList<int, byte>(m_top.EdgeLength / 5);
            open.Add(from, 0);

            // all sets are represented as a map from a key to a byte, but its only intent
            // is to use this structure as a set, nothing is associatd with the keys
            /// array holds the actual value of function G(x)
            /// where x is a vertex number in the graph
            double[] g = new double[m_top.VertexLength];
            /// array holds the actual value of function F(x)
            /// where x is a vertex number in the graph
            double[] f = new double[m_top.VertexLength];

            /// heuristic funtion H(y) where y is vertex number in the graph
            double[] h = new double[m_top.VertexLength];
            // -1 marks a vertex with no predecessor. The start is closed first and never gets a
            // predecessor.
            int[] cameFrom = new int[m_top.VertexLength];
            for (int i = 0; i < cameFrom.Length; i++)
                cameFrom[i] = -1;

            //distance from start to goal passing through y
            h[from] = HeuristicEstimateDistance(m_top, from, to);
            // g[from] is still the array default 0, so f at the start is the heuristic alone.
            f[from] = h[from];

            while (open.Count > 0)
            {
                // The SortedList keeps vertex indices in index order, not score order, so the
                // minimum must be looked up from f.
                int minimumScoreNode = PathMethod.FindMinimumScoreAmongOpen(open.Keys, f);

                // The goal is tested when it is picked, not when first reached, so a cheaper route
                // found later can still replace it.
                if (minimumScoreNode == to)
                    return ReconstructPath(cameFrom, to, out nodes, out edges, out eDirs, out totLength);

                open.Remove(minimumScoreNode);
                closed.Add(minimumScoreNode, 0);

                NodeAddress neighbourNode = m_top.NodeAt(minimumScoreNode);
                for (int i = 0; i < neighbourNode.EdgeCount; i++)
                {
                    int neighbourEdgeIndex = neighbourNode.EdgeIndexAt(i, m_top);
                    EdgeAddress neighbourEdge = m_top.EdgeAt(neighbourEdgeIndex);
                    int neighborNodeIndex = neighbourEdge.OtherVertex(minimumScoreNode);

                    // Closed vertices are never reopened. This gives the shortest path only if
                    // straight-line distance never exceeds an edge's cost.
                    if (closed.ContainsKey(neighborNodeIndex))
                        continue;

                    double tentativeG = g[minimumScoreNode] + m_dist[neighbourEdgeIndex];

                    bool tentativeIsBetter;
                    // A vertex seen for the first time has no real g yet (it reads 0), so its
                    // first tentative value is always taken.
                    if (!open.ContainsKey(neighborNodeIndex))
                    {
                        open.Add(neighborNodeIndex, 0);
                        tentativeIsBetter = true;
                    }
                    else if (tentativeG < g[neighborNodeIndex])
                        tentativeIsBetter = true;
                    else
                        tentativeIsBetter = false;

                    if (tentativeIsBetter)
                    {
                        cameFrom[neighborNodeIndex] = minimumScoreNode;
                        g[neighborNodeIndex] = tentativeG;
                        h[neighborNodeIndex] = HeuristicEstimateDistance(m_top, neighborNodeIndex, to);
                        f[neighborNodeIndex] = g[neighborNodeIndex] + h[neighborNodeIndex];
                    }

                }
            }
            nodes = edges = null; eDirs = null;
            totLength = double.NaN;
            return null;
        }
        /// <summary>
        /// Euclidean distance is symmetric, so the order of the two vertex arguments does not
        /// change the result.
        /// </summary>
        protected static double HeuristicEstimateDistance(CurvesTopology top, int to, int y)
        {
            /// direct line distance between to points
            return top.VertexAt(y).DistanceTo(top.VertexAt(to));
        }
    }
}
