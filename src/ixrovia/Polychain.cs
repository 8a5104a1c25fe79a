using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ixrovia
{
    /// <summary>
    /// A chain of vertices joined by segments; a closed chain also joins its last vertex to its
    /// first.
    /// </summary>
    [ComVisible(true)]
    public class Polychain
    {
        private List<Vector> vertices = new List<Vector>();
        private bool closed;

        public void addVertex(Vector v)
        {
            vertices.Add(v);
        }

        public void setClosed(bool closed)
        {
            this.closed = closed;
        }

        /// <summary>
        /// The chain's own vertex list, not a copy.
        /// </summary>
        public List<Vector> getVertices()
        {
            return vertices;
        }

        /// <summary>
        /// Number of segments, the closing one of a closed chain included.
        /// </summary>
        public uint getNoSegs()
        {
            int n = vertices.Count;
            if (n < 2)
                return 0;
            return (uint)(closed ? n : n - 1);
        }

        /// <summary>
        /// Segment j, from vertex j to the next one.
        /// </summary>
        public Segment getSegment(uint j)
        {
            return new Segment(vertices[(int)j], vertices[(int)((j + 1) % vertices.Count)]);
        }
    }

    /// <summary>
    /// A list of polychains.
    /// </summary>
    [ComVisible(true)]
    public class PolychainVector
    {
        private List<Polychain> chains = new List<Polychain>();

        public void addPolychain(Polychain p)
        {
            chains.Add(p);
        }

        public uint size()
        {
            return (uint)chains.Count;
        }

        public Polychain at(uint i)
        {
            return chains[(int)i];
        }

        /// <summary>
        /// Number of vertices of all chains.
        /// </summary>
        public uint getNoVertices()
        {
            uint n = 0;
            foreach (var c in chains)
                n += (uint)c.getVertices().Count;
            return n;
        }

        /// <summary>
        /// The box of all vertices; an inverted box when there are none.
        /// </summary>
        public Rect getBoundingBox()
        {
            var r = new Rect(double.MaxValue, -double.MaxValue, double.MaxValue, -double.MaxValue);
            foreach (var c in chains)
            {
                foreach (var v in c.getVertices())
                {
                    r.left = Math.Min(r.left, v.x);
                    r.right = Math.Max(r.right, v.x);
                    r.bottom = Math.Min(r.bottom, v.y);
                    r.top = Math.Max(r.top, v.y);
                }
            }
            return r;
        }
    }
}
