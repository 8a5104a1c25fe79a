using System;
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
        private readonly Curve[] m_curves;
        private readonly double m_tolerance;
        private readonly List<Point3d> m_vertices = new List<Point3d>();
        private readonly EdgeAddress[] m_edges;
        private readonly NodeAddress[] m_nodes;
        /// the edges at each vertex, one vertex's run after another, as NodeAddress points into it
        private readonly int[] m_nodeEdges;

        /// <summary>
        /// An end joins the nearest vertex within tolerance, and otherwise makes a new vertex at
        /// its point, so a vertex lies where the first of its ends lies.
        /// </summary>
        public CurvesTopology(IList<Curve> curves, double tolerance)
        {
            if (curves == null)
            {
                throw new ArgumentNullException("curves");
            }
            if (!(tolerance >= 0))
            {
                throw new ArgumentOutOfRangeException("tolerance", "The tolerance must be 0 or more.");
            }
            m_tolerance = tolerance;
            m_curves = new Curve[curves.Count];
            m_edges = new EdgeAddress[curves.Count];

            // Ends are looked up in a grid of cells no smaller than the tolerance, so a vertex
            // within tolerance of an end lies in the end's cell or a neighbouring one.
            double cellSize = tolerance > 0 ? tolerance : 1;
            Dictionary<(long, long, long), List<int>> cells = new Dictionary<(long, long, long), List<int>>();
            for (int i = 0; i < curves.Count; i++)
            {
                if (curves[i] == null)
                {
                    throw new ArgumentException("Curve " + i + " is null.", "curves");
                }
                m_curves[i] = curves[i];
                int a = FindOrAddVertex(curves[i].PointAtStart, cells, cellSize);
                int b = FindOrAddVertex(curves[i].PointAtEnd, cells, cellSize);
                m_edges[i] = new EdgeAddress(a, b);
            }

            // Each edge is listed at both its vertices, so twice at a vertex holding both its ends.
            int[] counts = new int[m_vertices.Count];
            foreach (EdgeAddress edge in m_edges)
            {
                counts[edge.A]++;
                counts[edge.B]++;
            }
            m_nodes = new NodeAddress[m_vertices.Count];
            int[] next = new int[m_vertices.Count];
            int offset = 0;
            for (int v = 0; v < m_vertices.Count; v++)
            {
                m_nodes[v] = new NodeAddress(offset, counts[v]);
                next[v] = offset;
                offset += counts[v];
            }
            m_nodeEdges = new int[offset];
            for (int i = 0; i < m_edges.Length; i++)
            {
                m_nodeEdges[next[m_edges[i].A]++] = i;
                m_nodeEdges[next[m_edges[i].B]++] = i;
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
            get { return m_edges.Length; }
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
            return m_nodes[i];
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

        internal int NodeEdgeAt(int index)
        {
            return m_nodeEdges[index];
        }

        private int FindOrAddVertex(Point3d point, Dictionary<(long, long, long), List<int>> cells, double cellSize)
        {
            long cx = (long)Math.Floor(point.X / cellSize);
            long cy = (long)Math.Floor(point.Y / cellSize);
            long cz = (long)Math.Floor(point.Z / cellSize);
            int nearest = -1;
            double nearestDistance = double.PositiveInfinity;
            for (long x = cx - 1; x <= cx + 1; x++)
            {
                for (long y = cy - 1; y <= cy + 1; y++)
                {
                    for (long z = cz - 1; z <= cz + 1; z++)
                    {
                        List<int> cell;
                        if (!cells.TryGetValue((x, y, z), out cell))
                        {
                            continue;
                        }
                        foreach (int v in cell)
                        {
                            double distance = point.DistanceTo(m_vertices[v]);
                            if (distance <= m_tolerance && distance < nearestDistance)
                            {
                                nearest = v;
                                nearestDistance = distance;
                            }
                        }
                    }
                }
            }
            if (nearest >= 0)
            {
                return nearest;
            }

            m_vertices.Add(point);
            List<int> own;
            if (!cells.TryGetValue((cx, cy, cz), out own))
            {
                own = new List<int>();
                cells.Add((cx, cy, cz), own);
            }
            own.Add(m_vertices.Count - 1);
            return m_vertices.Count - 1;
        }
    }
}
