using System.Collections.Generic;
using Rhino.Geometry;

namespace AutozonerGH
{
    /// <summary>
    /// The network of a list of curves: each curve is one edge, with its index in the list, and
    /// curve ends within tolerance of each other are one vertex. Vertices are numbered in the
    /// order their first end is met: the start, then the end, of curve 0, then of curve 1, and so on.
    /// </summary>
    public class CurvesTopology
    {
        private readonly List<Curve> m_curves;
        private readonly double m_tolerance;
        private readonly List<Point3d> m_vertices = new List<Point3d>();
        private readonly List<EdgeAddress> m_edges = new List<EdgeAddress>();
        /// the edges at each vertex
        private readonly List<List<int>> m_vertexEdges = new List<List<int>>();

        /// <summary>
        /// An end joins the nearest vertex within tolerance, and otherwise makes a new vertex at
        /// its point, so a vertex lies where the first of its ends lies.
        /// </summary>
        public CurvesTopology(IList<Curve> curves, double tolerance)
        {
            m_curves = new List<Curve>(curves);
            m_tolerance = tolerance;
            for (int i = 0; i < m_curves.Count; i++)
            {
                int a = VertexOf(m_curves[i].PointAtStart);
                int b = VertexOf(m_curves[i].PointAtEnd);
                m_edges.Add(new EdgeAddress(a, b));
                m_vertexEdges[a].Add(i);
                m_vertexEdges[b].Add(i);
            }
        }

        /// <summary>
        /// The number of vertices.
        /// </summary>
        public int VertexLength
        {
            get { return m_vertices.Count; }
        }

        /// <summary>
        /// The number of edges, which is the number of curves.
        /// </summary>
        public int EdgeLength
        {
            get { return m_edges.Count; }
        }

        /// <summary>
        /// The distance within which curve ends were taken as one vertex.
        /// </summary>
        public double Tolerance
        {
            get { return m_tolerance; }
        }

        /// <summary>
        /// The point of vertex i.
        /// </summary>
        public Point3d VertexAt(int i)
        {
            return m_vertices[i];
        }

        /// <summary>
        /// The edges at vertex i.
        /// </summary>
        public NodeAddress NodeAt(int i)
        {
            return new NodeAddress(i, m_vertexEdges[i].Count);
        }

        /// <summary>
        /// The two vertices of edge i.
        /// </summary>
        public EdgeAddress EdgeAt(int i)
        {
            return m_edges[i];
        }

        /// <summary>
        /// The curve of edge i, as given, running from vertex A to vertex B.
        /// </summary>
        public Curve CurveAt(int i)
        {
            return m_curves[i];
        }

        internal int VertexEdgeAt(int vertex, int j)
        {
            return m_vertexEdges[vertex][j];
        }

        private int VertexOf(Point3d point)
        {
            int nearest = -1;
            for (int v = 0; v < m_vertices.Count; v++)
            {
                double distance = point.DistanceTo(m_vertices[v]);
                if (distance <= m_tolerance && (nearest < 0 || distance < point.DistanceTo(m_vertices[nearest])))
                {
                    nearest = v;
                }
            }
            if (nearest >= 0)
            {
                return nearest;
            }
            m_vertices.Add(point);
            m_vertexEdges.Add(new List<int>());
            return m_vertices.Count - 1;
        }
    }

    /// <summary>
    /// A vertex of a CurvesTopology, giving the edges that meet there.
    /// </summary>
    public struct NodeAddress
    {
        private readonly int m_vertex;
        private readonly int m_count;

        internal NodeAddress(int vertex, int count)
        {
            m_vertex = vertex;
            m_count = count;
        }

        /// <summary>
        /// How many edges meet at the vertex. A curve with both ends at this vertex counts twice.
        /// </summary>
        public int EdgeCount
        {
            get { return m_count; }
        }

        /// <summary>
        /// The index of the vertex's j-th edge, from 0 to EdgeCount - 1, in the topology that
        /// gave this address.
        /// </summary>
        public int EdgeIndexAt(int j, CurvesTopology top)
        {
            return top.VertexEdgeAt(m_vertex, j);
        }
    }

    /// <summary>
    /// An edge of a CurvesTopology as its two vertex indices: A at the start of its curve and B at
    /// the end. A curve whose two ends are one vertex has A equal to B.
    /// </summary>
    public struct EdgeAddress
    {
        public readonly int A;
        public readonly int B;

        internal EdgeAddress(int a, int b)
        {
            A = a;
            B = b;
        }

        /// <summary>
        /// The vertex at the other end from v, one of the edge's two vertices.
        /// </summary>
        public int OtherVertex(int v)
        {
            return v == A ? B : A;
        }
    }
}
