using System;
using System.Collections.Generic;
using Rhino.Geometry;

namespace AutozonerGH
{
    /// <summary>
    /// A way of finding the cheapest walk between two vertices of a CurvesTopology, where walking
    /// along an edge costs that edge's entry in m_dist.
    /// </summary>
    public abstract class PathMethod
    {
        /// the network walked over
        protected readonly CurvesTopology m_top;
        /// the cost of each edge, by edge index
        protected readonly IList<double> m_dist;

        /// <summary>
        /// dist holds one cost per edge of top.
        /// </summary>
        protected PathMethod(CurvesTopology top, IList<double> dist)
        {
            m_top = top;
            m_dist = dist;
        }

        /// <summary>
        /// The cheapest walk from vertex from to vertex to. nodes are its vertices from start to
        /// end, edges the edges between them, eDirs for each edge whether it is walked from its
        /// vertex A to its vertex B, and totLength the summed cost. Returns the walk as one curve.
        /// </summary>
        public abstract Curve Cross(int from, int to, out int[] nodes, out int[] edges, out bool[] eDirs, out double totLength);

        /// <summary>
        /// Throws ArgumentOutOfRangeException when from or to is not a vertex of the network.
        /// </summary>
        protected void CheckArguments(int from, int to)
        {
            if (from < 0 || from >= m_top.VertexLength)
            {
                throw new ArgumentOutOfRangeException("from", from, "The network has " + m_top.VertexLength + " vertices.");
            }
            if (to < 0 || to >= m_top.VertexLength)
            {
                throw new ArgumentOutOfRangeException("to", to, "The network has " + m_top.VertexLength + " vertices.");
            }
        }

        /// <summary>
        /// The vertex of open with the least score in f, the first one met on a tie.
        /// </summary>
        protected static int FindMinimumScoreAmongOpen(IEnumerable<int> open, IList<double> f)
        {
            int best = -1;
            double bestScore = double.PositiveInfinity;
            foreach (int v in open)
            {
                if (best < 0 || f[v] < bestScore)
                {
                    best = v;
                    bestScore = f[v];
                }
            }
            return best;
        }

        /// <summary>
        /// Follows cameFrom, which holds each reached vertex's predecessor and -1 at the start,
        /// back from to, and gives the walk as Cross does. Between two vertices joined by several
        /// edges the cheapest is taken. A walk of no edges (to is the start) has no curve, so it
        /// returns null with a length of 0.
        /// </summary>
        protected Curve ReconstructPath(int[] cameFrom, int to, out int[] nodes, out int[] edges, out bool[] eDirs, out double totLength)
        {
            List<int> walk = new List<int>();
            for (int v = to; v != -1; v = cameFrom[v])
            {
                walk.Add(v);
            }
            walk.Reverse();
            nodes = walk.ToArray();
            edges = new int[nodes.Length - 1];
            eDirs = new bool[edges.Length];
            totLength = 0;

            List<Curve> curves = new List<Curve>(edges.Length);
            for (int i = 0; i < edges.Length; i++)
            {
                edges[i] = CheapestEdgeBetween(nodes[i], nodes[i + 1]);
                eDirs[i] = m_top.EdgeAt(edges[i]).A == nodes[i];
                totLength += m_dist[edges[i]];
                curves.Add(m_top.CurveAt(edges[i]));
            }
            if (curves.Count == 0)
            {
                return null;
            }

            // Two ends at one vertex each lie within tolerance of the vertex's point, so within
            // twice the tolerance of each other.
            Curve path = Curve.JoinCurves(curves, 2 * m_top.Tolerance)[0];
            Point3d start = m_top.VertexAt(nodes[0]);
            if (path.PointAtEnd.DistanceTo(start) < path.PointAtStart.DistanceTo(start))
            {
                path.Reverse();
            }
            return path;
        }

        private int CheapestEdgeBetween(int a, int b)
        {
            NodeAddress node = m_top.NodeAt(a);
            int cheapest = -1;
            for (int j = 0; j < node.EdgeCount; j++)
            {
                int edge = node.EdgeIndexAt(j, m_top);
                if (m_top.EdgeAt(edge).OtherVertex(a) == b && (cheapest < 0 || m_dist[edge] < m_dist[cheapest]))
                {
                    cheapest = edge;
                }
            }
            return cheapest;
        }
    }
}
