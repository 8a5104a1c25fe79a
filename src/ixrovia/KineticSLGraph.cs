using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace ixrovia
{

[ComVisible(true)]
public class KineticSLGraph
{
    private static double HUGE_DBL = 1e+308;

    /// <summary>
    /// Vertex with kinetic properties.
    /// </summary>
    /// <remarks>
    /// Vertices are handled with their IDs, which are identifiers (location in a list) of this class.
    /// </remarks>
    public class Vertex
    {
        /// <summary>
        /// The ray expressing the instant velocity.
        /// Fixed vertex has the zero velocity.
        /// </summary>
        public Ray vel;

        /// <summary>
        /// Arbitrary data attached to the vertex.
        /// </summary>
        public object data;

        /// <summary>
        /// An identifier of an incident edge.
        /// </summary>
        public uint inEdge;

        public Vertex(Ray vel, object data = null)
        {
            this.vel = vel;
            this.data = data;
            this.inEdge = 0;
        }

        public override string ToString()
        {
            return string.Format("[Vertex vel={0}, inEdge={1}, data={2}]", vel, inEdge, data);
        }
    }

    /// <summary>
    /// Edge with IDs of adjacent edges and IDs of incident vertices.
    /// </summary>
    /// <remarks>
    /// Edges are treated with their IDs, which are identifiers (locations in a list) of this class.
    /// </remarks>
    public class Edge
    {
        /// <summary>
        /// An ID of the incident vertex at the source.
        /// </summary>
        public uint s;

        /// <summary>
        /// An ID of the incident vertex at the destination.
        /// </summary>
        public uint d;

        /// <summary>
        /// An ID of the adjacent edge at the source in CCW direction.
        /// </summary>
        public uint sCCW;

        /// <summary>
        /// An ID of the adjacent edge at the source in CW direction.
        /// </summary>
        public uint sCW;

        /// <summary>
        /// An ID of the adjacent edge at the destination in CCW direction.
        /// </summary>
        public uint dCCW;

        /// <summary>
        /// An ID of the adjacent edge at the destination in CW direction.
        /// </summary>
        public uint dCW;

        public Edge()
        {
            dCW = dCCW = sCW = sCCW = d = s = 0;
        }

        public override string ToString()
        {
            return string.Format("[Edge s={0}, d={1}]", s, d);
        }
    };

    // vertices[0] is a null object.
    private List<Vertex> vertices;

    // edges[0] is a null object.
    private List<Edge> edges;

    // Constructors

    public KineticSLGraph()
    {
        vertices = new List<Vertex>();
        edges = new List<Edge>();
        clear();
    }

    // Static methods

    /// <summary>
    /// Create a kinetic straight line graph from a polychain vector with a snap precision (for shape buckling only).
    /// </summary>
    /// <param name="pchains">
    /// Polychain vector.
    /// </param>
    /// <param name="eps">
    /// Non-negative double value as snap precision.
    /// </param>
    /// <returns>
    /// Kinetic straight line graph only with edges.
    /// </returns>
    /// <remarks>
    /// Epsilon must be a relatively small value (say, within 10 ULP of the BB of pchains)
    ///     so as not to miss some Nearby vertices in terms of Euclidean distance.
    /// In all cases, this function uses a straightforward implementation;
    ///     thus, it takes O(N log N) time roughly to construct the graph.
    /// It has to note that, with this implementation, the following useful property does not hold.
    /// * The distance among any pair of vertices is at least eps (positive), if the input is collected from the same graph.
    /// </remarks>
    public static KineticSLGraph createFromPolychains(PolychainVector pchains, double eps)
    {
        var ret = new KineticSLGraph();
        // The hash is sized from the input's bounding box and vertex count. The +1 keeps the count
        // positive for empty input.
        var hash = new GeomHash(pchains.getBoundingBox(), (int)pchains.getNoVertices() + 1);

        for (uint i = 0; i < pchains.size(); i++)
        {
            var poly = pchains.at(i);

            for (uint j = 0; j < poly.getNoSegs(); j++)
            {
                var seg = poly.getSegment(j);

                uint v1 = addVertexToKslg(ret, hash, seg.getStart(), eps);
                uint v2 = addVertexToKslg(ret, hash, seg.getEnd(), eps);

                assert(v1 != 0);
                assert(v2 != 0);

                // Repeated segments and segments whose ends snap to the same vertex are dropped,
                // because addEdge returns 0 for them.
                ret.addEdge(v1, v2);
            }
        }

        return ret;
    }

    //Static subroutines used for createFromPolychains.
    // Add a vertex to ksg and a hash if there is no nearby one,
    // or reject if there is an existing nearby one;
    // and return the (added or existing) ID.
    private static uint addVertexToKslg(KineticSLGraph kslg, GeomHash hash, Vector pos, double eps)
    {
        // Picks the closest existing vertex within eps (ties go to the later one). Otherwise, a
        // new fixed vertex is added and registered in the hash with an eps-sized rectangle.
        uint v_ret = 0;
        bool add = true;
        var pos_rect = new Rect(pos, eps, eps);
        double min_len = eps;

        // Check if there is a nearby vertex.
        foreach (uint elem in hash.getObjectsAt(pos_rect))
        {
            double elem_len = (kslg.getVertexPos(elem) - pos).len();
            if (elem_len <= min_len)
            {
                min_len = elem_len;
                v_ret = elem;
                add = false;
            }
        }

        // Add a vertex if there is no nearby vertex.
        if (add == true)
        {
            v_ret = kslg.addVertex(new Ray(pos, new Vector(0.0, 0.0)), 0);
            hash.addObjectAt(v_ret, pos_rect);
        }
        else
        {
            assert(v_ret != 0);
        }

        return v_ret;
    }

    /// <summary>
    /// Add a vertex (point) and return its unique ID.
    /// </summary>
    /// <param name="vel">Ray expressing the instant velocity of the vertex.</param>
    /// <param name="data">Data attached to the vertex.</param>
    /// <returns>
    /// Unique identifier for the added vertex.
    /// </returns>
    public uint addVertex(Ray vel, object data = null)
    {
        var v = new Vertex(vel, data);
        vertices.Add(v);
        return (uint)(vertices.Count - 1);
    }

    /// <summary>
    /// Add a vertex (point) and return its unique ID.
    /// </summary>
    /// <param name="pos">Position of the fixed vertex.</param>
    /// <param name="data">Data attached to the vertex.</param>
    /// <returns>
    /// Unique identifier for the added vertex.
    /// </returns>
    public uint addVertex(Vector pos, object data = null)
    {
        return addVertex(new Ray(pos, new Vector(0.0, 0.0)), data);
    }

    /// <summary>
    /// Add a new edge between specified vertices if any.
    /// </summary>
    /// <param name="s">Source vertex.</param>
    /// <param name="d">Destination vertex.</param>
    /// <param name="time">Time for edge position evaluation.</param>
    /// <param name="eps">Epsilon for snapping to nearby vertices.</param>
    /// <returns>Identifier of the added edge, zero if failed.</returns>
    public uint addEdge(uint s, uint d, double time = 0.0, double eps = 0.0)
    {
        assert(isVertex(s));
        assert(isVertex(d));

        // Self-loops and duplicate edges are rejected with 0, so at most one edge joins any pair
        // of vertices.
        if (s == d) return 0;

        // Check if adjacent already.
        if (isAdjacent(s, d)) return 0;

        uint ei = addEdge();
        Edge e = getEdge(ei);

        e.s = s;
        e.d = d;

        connectEdgeEnd(ei, true, time, eps);
        connectEdgeEnd(ei, false, time, eps);

        return ei;
    }

    /// <summary>
    /// Return the vertex set.
    /// </summary>
    /// <returns>
    /// Set of vertex identifiers as a hash set.
    /// </returns>
    public ISet<uint> getVertexSet()
    {
        var vids = new HashSet<uint>();
        for (uint v = 1u; v < (uint)vertices.Count; v++)
        {
            if (isVertex(v))
                vids.Add(v);
        }
        return vids;
    }

    /// <summary>
    /// Return the edge set.
    /// </summary>
    /// <returns>
    /// Set of edge identifiers as a hash set.
    /// </returns>
    public ISet<uint> getEdgeSet()
    {
        var eids = new HashSet<uint>();
        for (uint e = 1u; e < (uint)edges.Count; e++)
        {
            if (isEdge(e))
                eids.Add(e);
        }
        return eids;
    }

    /// <summary>
    /// Get the number of vertices.
    /// </summary>
    /// <returns>
    /// Number of vertices.
    /// </returns>
    public uint getNoVertices()
    {
        uint ret = 0;
        for (uint v = 1u; v < (uint)vertices.Count; v++)
        {
            if (isVertex(v))
                ret++;
        }
        return ret;
    }

    /// <summary>
    /// Get the number of edges.
    /// </summary>
    /// <returns>
    /// Number of edges.
    /// </returns>
    public uint getNoEdges()
    {
        uint ret = 0;
        for (uint e = 1; e < (uint)edges.Count; e++)
        {
            if (isEdge(e))
                ret++;
        }
        return ret;
    }

    /// <summary>
    /// Clear a graph.
    /// </summary>
    public void clear()
    {
        vertices.Clear();
        // Slot 0 is reserved as the null ID. A link or inEdge of 0 means "none", and
        // isVertex/isEdge reject 0.
        vertices.Add(null);
        edges.Clear();
        edges.Add(null);
    }

    /// <summary>
    /// Get the reference to Vertex with the specified ID.
    /// </summary>
    /// <param name="i">Vertex identifier.</param>
    /// <returns>
    /// The reference to Vertex with the identifier.
    /// </returns>
    public Vertex getVertex(uint i)
    {
        assert(isVertex(i));
        if (!isVertex(i))
            throw new ArgumentOutOfRangeException();
        return vertices[(int)i];
    }

    /// <summary>
    /// Get the reference to Edge with the specified ID.
    /// </summary>
    /// <param name="i">Edge identifier.</param>
    /// <returns>
    /// The reference to Edge with the identifier.
    /// </returns>
    public Edge getEdge(uint i)
    {
        assert(isEdge(i));
        if (!isEdge(i))
            throw new ArgumentOutOfRangeException();
        return edges[(int)i];
    }

    /// <summary>
    /// Return the position of the vertex at the specified time.
    /// </summary>
    /// <param name="i">Vertex identifier.</param>
    /// <param name="time">Time.</param>
    /// <returns>
    /// Position of the vertex.
    /// </returns>
    public Vector getVertexPos(uint i, double time = 0.0)
    {
        // Scaling the velocity ray by time and taking its end gives origin + time*direction. At
        // time 0, this is the origin.
        return (time * getVertex(i).vel).getEnd();
    }

    /// <summary>
    /// Return the segment of the edge at the specified time.
    /// </summary>
    /// <param name="e">
    ///             An identifier of an edge.
    /// </param>
    /// <param name="time">
    ///             Time.
    /// </param>
    /// <returns>
    ///             A segment at the time.
    /// </returns>
    public Segment getEdgeSegment(uint e, double time = 0.0)
    {
        assert(isEdge(e));
        Edge edge = getEdge(e);
        return getVertexSegment(edge.s, edge.d, time);
    }

    /// <summary>
    /// Return the segment between two vertices at the specified time.
    /// </summary>
    /// <param name="v1">
    /// An identifier of a vertex.
    /// </param>
    /// <param name="v2">
    /// An identifier of a vertex.
    /// </param>
    /// <param name="time">
    /// Time.
    /// </param>
    /// <returns>
    /// A segment at the time between (v1) and (v2).
    /// </returns>
    public Segment getVertexSegment(uint v1, uint v2, double time = 0.0)
    {
        assert(isVertex(v1));
        assert(isVertex(v2));
        return new Segment(getVertexPos(v1, time), getVertexPos(v2, time));
    }

    /// <summary>
    /// Return if the vertex is isolated.
    /// </summary>
    /// <param name="i">
    /// An identifier of a vertex.
    /// </param>
    /// <returns>
    /// Return true if the vertex is isolated.
    /// </returns>
    public bool isVertexIsolated(uint i)
    {
        assert(isVertex(i));
        return (getVertex(i).inEdge == 0);
    }

    /// <summary>
    /// Return if the vertex is terminal.
    /// </summary>
    /// <param name="v">
    /// An identifier of a vertex.
    /// </param>
    /// <returns>
    /// Return true if the vertex is terminal.
    /// </returns>
    /// <remarks>
    /// When the if the vertex is isolated, this function returns false.
    /// </remarks>
    public bool isVertexTerminal(uint v)
    {
        assert(isVertex(v));

        if (isVertexIsolated(v))
            return false;

        var ie = getVertex(v).inEdge;
        assert(isEdge(ie));
        // The ring links are symmetric: an edge is its own CCW neighbour exactly when it is its
        // own CW neighbour, which happens only at degree 1.
        assert((getCCWEdge(ie, v) == ie) == (getCWEdge(ie, v) == ie));
        return (getCCWEdge(ie, v) == ie);
    }

    /// <summary>
    /// Get degree of the vertex.
    /// </summary>
    /// <param name="v">
    /// An identifier of a vertex.
    /// </param>
    /// <returns>
    /// The degree of the vertex.
    /// </returns>
    public uint getVertexDegree(uint v)
    {
        uint ret = 0;
        if (isVertexIsolated(v))
            return 0;
        var ie = getVertex(v).inEdge;
        var e = ie;
        do
        {
            assert(isEdgeIncident(e, v));
            ret++;
            e = getCWEdge(e, v);
        } while (e != ie);
        return ret;
    }

    /// <summary>
    /// Get a list of the incident edges to the vertex.
    /// </summary>
    /// <param name="v">
    /// An identifier of a vertex.
    /// </param>
    /// <param name="cw">
    /// CW if cw is true, CCW otherwise.
    /// </param>
    /// <returns>
    /// A list of the adjacent edges to (v) for the vertex.
    /// </returns>
    public List<uint> getIncidentEdges(uint v, bool cw = true)
    {
        var ret = new List<uint>();

        if (isVertexIsolated(v))
            return ret;
        var ie = getVertex(v).inEdge;
        var e = ie;
        do
        {
            assert(isEdgeIncident(e, v));
            ret.Add(e);
            e = cw ? getCWEdge(e, v) : getCCWEdge(e, v);
        } while (e != ie);

        return ret;
    }

    /// <summary>
    /// Get an incident (directing CW) edge of the vertex.
    /// </summary>
    /// <param name="v">
    /// An identifier of a vertex.
    /// </param>
    /// <returns>
    /// An edge incident to the vertex.
    /// </returns>
    public uint getAnIncidentEdge(uint v)
    {
        assert(!isVertexIsolated(v));
        return getVertex(v).inEdge;
    }

    /// <summary>
    /// Get all adjacent vertices in CW order.
    /// </summary>
    /// <param name="v">
    /// An identifier of a vertex.
    /// </param>
    /// <returns>
    /// A list of adjacent vertices.
    /// </returns>
    public List<uint> getAdjacentVertices(uint v)
    {
        var ret = new List<uint>();

        if (isVertexIsolated(v))
            return ret;
        var ie = getVertex(v).inEdge;
        var ei = ie;
        do
        {
            assert(isEdgeIncident(ei, v));
            ret.Add(getOppositeVertex(ei, v));
            ei = getCWEdge(ei, v);
        } while (ei != ie);

        return ret;
    }

    /// <summary>
    /// Get the edge incident to (v) that comes first in CCW direction from the direction toward (pos).
    /// </summary>
    /// <param name="v">
    /// An identifier of a non-isolated vertex.
    /// </param>
    /// <param name="pos">
    /// Position where this vertex (v) is evaluated.
    /// </param>
    /// <param name="time">
    /// Time.
    /// </param>
    /// <param name="eps">
    /// Snapping epsilon.
    /// </param>
    /// <returns>
    /// An edge incident to (v) in the direction.
    /// </returns>
    /// <remarks>
    /// This function assumes that the vertex is neither isolated nor terminal.
    /// </remarks>
    public uint getConeCCWEdge(uint v, Vector pos, double time = 0.0,
        double eps = 0.0)
    {
        assert(isVertex(v));
        // A terminal vertex has a single edge, and the ring walk below asserts that each step
        // reaches a different edge, which fails with one edge.
        assert(!isVertexTerminal(v));

        var v_at = getVertexPos(v, time);
        double t_dir = (pos - v_at).pseudophi();

        double min_t = HUGE_DBL;
        uint ret = 0;
        var ie = getVertex(v).inEdge;
        var e = ie;
        do
        {
            var v_oppo = getVertexPos(getOppositeVertex(e, v), time);

            // Opposite vertices within eps of v give an unstable angle, so the first vertex at
            // least eps away along the CCW escape path is used for the comparison instead.
            if ((v_oppo - v_at).lensq() <= eps * eps)
            {
                //Snapping further to align the desirous prim. direction.
                var wp = getEscapePath(e, v, true, time, eps);
                var vlist = wp.Item2;
                if (wp.Item1)
                    v_oppo = getVertexPos(vlist[vlist.Count - 1], time);
            }

            double t = (v_oppo - v_at).pseudophi();
            double dif_t = t - t_dir;
            if (dif_t < 0.0)
                dif_t += 8.0;

            if (dif_t < min_t)
            {
                min_t = dif_t;
                ret = e;
            }

            uint e_prev = e;
            e = getCCWEdge(e, v);

            assert(isEdge(e));
            assert(isEdgeIncident(e, v));
            assert(e != e_prev);
        } while (e != ie);

        return ret;
    }

    /// <summary>
    /// Remove the specified edge.
    /// </summary>
    /// <param name="e">
    /// An identifier of an edge.
    /// </param>
    public void removeEdge(uint e)
    {
        assert(isEdge(e));
        var edge = getEdge(e);
        // Unlink e from the rings at both ends by joining its CCW and CW neighbours directly. At a
        // terminal end, both neighbours are e itself, so those writes only touch e.
        setCWEdge(edge.sCCW, edge.s, getCWEdge(e, edge.s));
        setCCWEdge(edge.sCW, edge.s, getCCWEdge(e, edge.s));
        setCWEdge(edge.dCCW, edge.d, getCWEdge(e, edge.d));
        setCCWEdge(edge.dCW, edge.d, getCCWEdge(e, edge.d));
        getVertex(edge.s).inEdge = getCCWEdge(e, edge.s);
        getVertex(edge.d).inEdge = getCCWEdge(e, edge.d);

        // When e was the only edge at an end, its CCW neighbour is e itself, so the vertex becomes
        // isolated.
        if (getVertex(edge.s).inEdge == e)
            getVertex(edge.s).inEdge = 0;
        if (getVertex(edge.d).inEdge == e)
            getVertex(edge.d).inEdge = 0;
        deleteEdge(e);
    }

    /// <summary>
    /// Remove the specified vertex.
    /// </summary>
    /// <param name="v">
    /// An identifier of a vertex.
    /// </param>
    public void removeVertex(uint v)
    {
        assert(isVertex(v));
        foreach (var e in getIncidentEdges(v))
        {
            removeEdge(e);
        }
        // The slot is nulled rather than removed, so IDs stay equal to list positions and other
        // IDs stay valid.
        vertices[(int)v] = null;
    }

    /// <summary>
    /// Collapse the specified edge (e) and return the unique ID for the remaining vertex.
    /// </summary>
    /// <param name="e">
    /// An identifier of an edge.
    /// </param>
    /// <param name="vel">
    /// Ray expressing the instant velocity of the vertex.
    /// </param>
    /// <param name="data">
    /// Data attached to the remaining vertex.
    /// </param>
    /// <returns>
    /// Unique identifier for the remaining vertex.
    /// </returns>
    public uint collapseEdge(uint e, Ray vel, object data = null)
    {
        var edge = getEdge(e);
        uint v1 = edge.s;
        uint v2 = edge.d;

        // Ensure that if exactly one end is terminal, it is v2, so it can simply be removed.
        if (isVertexTerminal(v1))
        {
            uint tmp = v1;
            v1 = v2;
            v2 = tmp;
        }

        getVertex(v1).vel = vel;
        getVertex(v1).data = data;

        // If v2 is terminal, removing e and then v2 is enough, and v1 keeps its existing ring.
        if (isVertexTerminal(v2))
        {
            removeEdge(e);
            removeVertex(v2);
            return v1;
        }

        assert(!isVertexTerminal(v1));
        assert(!isVertexTerminal(v2));
        assert(edge.sCCW != e);
        assert(edge.sCW != e);
        assert(edge.dCCW != e);
        assert(edge.dCW != e);

        // Retarget every other edge's endpoint from v2 to v1 before the links are rewritten,
        // because setCWEdge and setCCWEdge find the side by comparing against v1.
        foreach (var ei in getIncidentEdges(v2))
        {
            if (ei != e)
            {
                var _e = getEdge(ei);
                if (_e.s == v2)
                    _e.s = v1;
                else
                {
                    assert(_e.d == v2);
                    _e.d = v1;
                }
            }
        }
        // Splice v2's ring into v1's ring where e was. On each side, e's CCW neighbour is joined
        // to the other side's CW neighbour. This relies on e's four neighbours all differing from
        // e, which the asserts above enforce.
        setCWEdge(edge.sCCW, v1, edge.dCW);
        setCCWEdge(edge.dCW, v1, edge.sCCW);
        setCWEdge(edge.dCCW, v1, edge.sCW);
        setCCWEdge(edge.sCW, v1, edge.dCCW);

        getVertex(v1).inEdge = edge.sCCW;
        assert(getVertex(v1).inEdge != e);
        // Clearing inEdge first makes removeVertex find no incident edges, so it does not touch
        // edges that were moved to v1.
        getVertex(v2).inEdge = 0;

        deleteEdge(e);
        removeVertex(v2);
        return v1;
    }

    /// <summary>
    /// Split the specified edge (e) into two edges by the vertex (u).
    /// </summary>
    /// <param name="e">
    /// An identifier of an edge.
    /// </param>
    /// <param name="u">
    /// An identifier of a vertex.
    /// </param>
    /// <param name="time">
    /// Time.
    /// </param>
    /// <param name="eps">
    /// Epsilon for snapping. Must be non negative.
    /// </param>
    /// <returns>
    /// Pair of identifiers of two edges (e.s, u), (u, e.d).
    /// </returns>
    public Tuple<uint, uint> splitEdge(uint e, uint u,
        double time = 0.0, double eps = 0.0)
    {
        // Requires u to be a vertex other than e's endpoints and not yet adjacent to them.
        assert(isEdge(e));
        assert(isVertex(u));
        assert(!isEdgeIncident(e, u));
        uint eid1 = addEdge(), eid2 = addEdge();
        var edge = getEdge(e);
        var edge1 = getEdge(eid1);
        var edge2 = getEdge(eid2);

        // We have errors if (e.s = u) or (e.d = u).
        assert(!isAdjacent(edge.s, u));
        assert(!isAdjacent(edge.d, u));

        uint uDegree = getVertexDegree(u);
        uint sDegree = getVertexDegree(edge.s);
        uint dDegree = getVertexDegree(edge.d);

        // Join eid1 between edge.s and u and eid2 between u and edge.d.
        //  and decide neighbors of those edges.
        edge1.s = u;
        edge2.s = u;

        edge1.d = edge.s;
        edge2.d = edge.d;

        // Edge1 takes over e's position in the ring at edge.s. At a terminal end, edge1 links to
        // itself instead, since e is about to be deleted.
        if (isVertexTerminal(edge.s))
        {
            // When the destination is a terminal vertex,
            //   do not touch this edge since this edge does not have any meanings.
            edge1.dCCW = eid1;
            edge1.dCW = eid1;
        }
        else
        {
            edge1.dCCW = getCCWEdge(e, edge.s);
            edge1.dCW = getCWEdge(e, edge.s);
            setCWEdge(edge1.dCCW, edge.s, eid1);
            setCCWEdge(edge1.dCW, edge.s, eid1);
            getVertex(edge.s).inEdge = eid1;
        }

        if (isVertexTerminal(edge.d))
        {
            // When the destination is a terminal vertex,
            //   do not touch this edge since this edge does not have any meanings.
            edge2.dCCW = eid2;
            edge2.dCW = eid2;
        }
        else
        {
            edge2.dCCW = getCCWEdge(e, edge.d);
            edge2.dCW = getCWEdge(e, edge.d);
            setCWEdge(edge2.dCCW, edge.d, eid2);
            setCCWEdge(edge2.dCW, edge.d, eid2);
            getVertex(edge.d).inEdge = eid2;
        }

        // Now, all the prev and next pointers are adjusted, so...
        getVertex(edge.s).inEdge = eid1;
        getVertex(edge.d).inEdge = eid2;

        // Snap their orders.
        connectEdgeEnd(eid1, true, time, eps);
        connectEdgeEnd(eid2, true, time, eps);

        assert(uDegree + 2 == getVertexDegree(u));
        assert(sDegree == getVertexDegree(edge.s));
        assert(dDegree == getVertexDegree(edge.d));

        //Finally, eliminate the original one.
        deleteEdge(e);
        return new Tuple<uint, uint>(eid1, eid2);
    }

    /// <summary>
    /// Split the specified edge in the topologically-favored manner into k-edges by k-vertices.
    /// </summary>
    /// <param name="e">
    /// An identifier of an edge.
    /// </param>
    /// <param name="splits">
    /// Container of identifiers of k distinct vertices sorted in increasing order in terms of projected distance.
    /// </param>
    /// <param name="time">
    /// Time.
    /// </param>
    /// <param name="eps">
    /// Epsilon for snapping elements of splits.
    /// </param>
    /// <returns>
    /// Container of (k + 1) identifiers of edges from the source to destination of the specified edge.
    /// </returns>
    public List<uint> splitEdgeByVertices(uint e, List<uint> splits,
        double time = 0.0, double eps = 0.0)
    {
        assert(isEdge(e));

        // Check all the vertices are the vertices and not duplicated.
        for (int i = 0; i < splits.Count; i++)
        {
            assert(isVertex(splits[i]));
            assert(!isAdjacent(splits[i], getEdge(e).s));
            assert(!isAdjacent(splits[i], getEdge(e).d));

            for (int j = i + 1; j < splits.Count; j++)
                assert(!isAdjacent(splits[i], splits[j]));
        }

        var u2 = new HashSet<uint>();
        u2.UnionWith(splits);
        assert(u2.Count == splits.Count);

        var ret = new List<uint>(splits.Count + 1);
        // With no splits, an empty list is returned, even though e remains as the single edge.
        if (splits.Count == 0)
            return ret;

        // Sort vertices by the projected value.
        var ev = new List<Tuple<double, uint>>();
        var seg = getEdgeSegment(e, time);
        var dir = new Ray(seg.getStart(), seg.getDir());
        for (int i = 0; i < splits.Count; i++)
        {
            var u = splits[i];
            var uv = getVertexPos(u, time);

            double ut = dir.projDistance(uv);

            ev.Add(new Tuple<double, uint>(ut, u));
        }
        // The tuples sort by projected distance first, so splits run from e's source toward its
        // destination. Each split goes into the remaining tail edge (Item2).
        ev.Sort();

        uint e_ret = e;
        uint e_dest = getEdge(e).d;
        for (int i = 0; i < ev.Count; i++)
        {
            var es = splitEdge(e_ret, ev[i].Item2, time, eps);
            e_ret = es.Item2;

            ret.Add(es.Item1);

            assert(isEdge(es.Item1));
            assert(isEdge(es.Item2));
            assert(isEdgeIncident(es.Item2, e_dest));
        }
        ret.Add(e_ret);

        return ret;
    }

    /// <summary>
    /// Add new edges between an isolated vertex and the non-isolated list of vertices.
    /// </summary>
    /// <param name="v">
    /// An identifier of an isolated vertex.
    /// </param>
    /// <param name="vert">
    /// An unsorted list of identifiers of non-isolated vertices.
    /// </param>
    /// <param name="time">
    /// Time.
    /// </param>
    /// <param name="eps">
    /// Epsilon for snapping lines.
    /// </param>
    /// <returns>
    /// A list of indentifiers of edge regarding v as a source vertex in the input order.
    /// </returns>
    public List<uint> addEdgeStar(uint v, List<uint> vert, double time = 0.0,
        double eps = 0.0)
    {
        assert(isVertexIsolated(v));
        assert(vert.Count > 0);

        // Handle a special case; only a single vertex exists.
        if (vert.Count == 1)
        {
            var ret = new List<uint>();
            ret.Add(addEdge(v, vert[0], time, eps));
            return ret;
        }

        var sp = getVertexPos(v, time);
        var dest = new List<Vector>(vert.Count);

        // Get destinations to be used later.
        // This dest[i] can be deffrent since the `escape process' might change this destination.
        for (int i = vert.Count; i-- > 0;)
            dest.Add(null);
        for (int i = 0; i < vert.Count; i++)
        {
            uint v_dest = vert[i];
            assert(isVertex(v_dest));
            assert(v != v_dest);

            var pos = getVertexPos(v_dest, time);
            // Only non-isolated destinations within eps are snapped, because the escape walk needs
            // an incident edge.
            if ((!isVertexIsolated(v_dest)) && ((sp - pos).lensq() <= eps * eps))
            {
                // Snapping.
                assert(isEdge(getVertex(v_dest).inEdge));

                var esc_path = getEscapePath(getVertex(v_dest).inEdge, v_dest, true, time, eps);
                var vlist = esc_path.Item2;

                if (esc_path.Item1)
                    pos = getVertexPos(vlist[vlist.Count - 1], time);
            }

            dest[i] = pos;
        }

        // Allocate edges.
        var eis = new List<uint>(vert.Count);
        for (int i = vert.Count; i-- > 0;)
            eis.Add(0);
        for (int i = 0; i < vert.Count; i++)
        {
            uint ei = addEdge();
            var e = getEdge(ei);
            e.s = v;
            e.d = vert[i];
            eis[i] = ei;
        }

        // Join these edges in the increasing order around the vertex.
        var data = new List<Tuple<double, uint>>(vert.Count);
        for (int i = 0; i < vert.Count; i++)
        {
            var t = dest[i] - sp;
            data.Add(new Tuple<double, uint>(t.pseudophi(), (uint)i));
        }
        data.Sort();

        // Close the ring at v in sorted angle order. The modulo wraps the last entry's CCW
        // neighbour to the first entry and the first entry's CW neighbour to the last. For 3
        // edges, index 2's CCW is index 0 and index 0's CW is index 2.
        for (int i = 0; i < vert.Count; i++)
        {
            var e = eis[(int)data[i].Item2];
            var ccwe = eis[(int)data[(i + 1) % vert.Count].Item2];
            var cwe = eis[(int)data[(i + (vert.Count - 1)) % vert.Count].Item2];

            setCCWEdge(e, v, ccwe);
            setCWEdge(e, v, cwe);
        }

        // Assume eis[1] is an outgoing edge from v.
        var ei1 = eis[1];
        var e1 = getEdge(ei1);
        e1.dCW = e1.dCCW = ei1;

        // Since there are difference in time (when we pull vertices),
        //   consider a very transient case with a zero length edge.
        var dv1 = getVertex(e1.d);
        var dv1_vel = dv1.vel;
        dv1.vel = new Ray(dest[1], new Vector(0.0, 0.0));

        getVertex(v).inEdge = ei1;
        assert(isEdge(getVertex(v).inEdge));

        // Hence v0 is the initial edge and ei1 is going to be the last...
        // Let vert[0] be an outgoing edge from v.
        connectEdgeEnd(eis[0], false, time, eps);

        // Restore the real velocity and clear the temporary self-links at eis[1]'s destination,
        // before that end is linked properly in the loop below.
        dv1.vel = dv1_vel;
        e1.dCW = 0u; e1.dCCW = 0u;
        getVertex(v).inEdge = eis[0];
        assert(isEdge(getVertex(v).inEdge));

        // Connect each edge extremity properly.
        for (int i = 1; i < vert.Count; i++)
        {
            connectEdgeEnd(eis[i], false, time, eps);
        }

        return eis;
    }

    /// <summary>
    /// Shift the end of a specified edge at the vertex (v) to the specified vertex (u).
    /// </summary>
    /// <param name="e">
    /// An identifier of an edge.
    /// </param>
    /// <param name="v">
    /// An identifier of a vertex incident to the edge.
    /// </param>
    /// <param name="u">
    /// An identifier of a vertex.
    /// </param>
    /// <param name="time">
    /// Time.
    /// </param>
    /// <param name="eps">
    /// Epsilon for snapping.
    /// </param>
    /// <returns>
    /// An identifier of a new edge.
    /// </returns>
    public uint repotEdge(uint e, uint v, uint u,
        double time = 0.0, double eps = 0.0)
    {
        assert(isVertex(v));
        assert(isVertex(u));
        assert(isEdge(e));
        assert(isEdgeIncident(e, v));

        var s = getOppositeVertex(e, v);
        uint ei = addEdge();
        var ed = getEdge(e);
        var eins = getEdge(ei);
        eins.s = u;
        eins.d = s;


        //Now, all the prev and next pointers are adjusted, so...
        if (isVertexTerminal(s))
        {
            eins.dCCW = ei;
            eins.dCW = ei;
        }
        else
        {
            eins.dCCW = getCCWEdge(e, s);
            eins.dCW = getCWEdge(e, s);
            setCWEdge(eins.dCCW, s, ei);
            setCCWEdge(eins.dCW, s, ei);
        }
        getVertex(s).inEdge = ei;

        // Remove e from v's ring by joining its neighbours. If e was v's only edge, v becomes
        // isolated.
        uint eccw = ed.s == v ? ed.sCCW : ed.dCCW;
        uint ecw = ed.s == v ? ed.sCW : ed.dCW;

        setCWEdge(eccw, v, getCWEdge(e, v));
        setCCWEdge(ecw, v, getCCWEdge(e, v));
        getVertex(v).inEdge = getCCWEdge(e, v);
        if (getVertex(v).inEdge == e)
            getVertex(v).inEdge = 0;

        connectEdgeEnd(ei, true, time, eps);

        deleteEdge(e);
        return ei;
    }

    /// <summary>
    /// Renew the geometry of the edge in topological change basis.
    /// </summary>
    /// <param name="e">
    /// An identifier of an edge.
    /// </param>
    /// <returns>
    /// An identifier of a new renewed edge.
    /// </returns>
    public uint renewEdge(uint e)
    {
        assert(isEdge(e));
        uint en = addEdge();
        var ed = getEdge(e);
        var edn = getEdge(en);

        edn.s = ed.s;
        edn.d = ed.d;

        // Copies e's neighbour links at both ends into the new edge. A terminal end gets
        // self-links, because e's self-links would point at the deleted ID.
        if (isVertexTerminal(ed.s))
        {
            edn.sCCW = en;
            edn.sCW = en;
        }
        else
        {
            edn.sCCW = ed.sCCW;
            edn.sCW = ed.sCW;
            setCCWEdge(edn.sCW, edn.s, en);
            setCWEdge(edn.sCCW, edn.s, en);
        }

        if (isVertexTerminal(ed.d))
        {
            edn.dCCW = en;
            edn.dCW = en;
        }
        else
        {
            edn.dCCW = ed.dCCW;
            edn.dCW = ed.dCW;
            setCCWEdge(edn.dCW, edn.d, en);
            setCWEdge(edn.dCCW, edn.d, en);
        }
        getVertex(ed.s).inEdge = en;
        getVertex(ed.d).inEdge = en;

        deleteEdge(e);
        return en;
    }

    /// <summary>
    /// Merge the edge e1 and e2 incident to the vertex (v) and return resulting v'.
    /// </summary>
    /// <param name="v">
    /// An identifier of a vertex.
    /// </param>
    /// <param name="e1">
    /// An identifier of an edge.
    /// </param>
    /// <param name="e2">
    /// An identifier of another edge.
    /// </param>
    /// <returns>
    /// An identifier of a newly merged edge.
    /// </returns>
    public uint mergeEdges(uint v, uint e1, uint e2)
    {
        assert(isVertex(v));
        assert(isEdge(e1));
        assert(isEdge(e2));
        assert(isEdgeIncident(e1, v));
        assert(isEdgeIncident(e2, v));
        assert(e1 != e2);

        uint ein = addEdge();
        var ed = getEdge(ein);
        var ed1 = getEdge(e1);
        var ed2 = getEdge(e2);

        uint v1 = getOppositeVertex(e1, v);
        uint v2 = getOppositeVertex(e2, v);

        uint vDegree = getVertexDegree(v);
        uint v1Degree = getVertexDegree(v1);
        uint v2Degree = getVertexDegree(v2);

        ed.s = v1;
        ed.d = v2;

        // At each far end, the merged edge replaces e1 or e2 in that ring, so the degrees of v1
        // and v2 do not change.
        if (isVertexTerminal(v1))
        {
            // v1 is terminal.
            setCWEdge(ein, v1, ein);
            setCCWEdge(ein, v1, ein);
        }
        else
        {
            setCWEdge(ein, v1, getCWEdge(e1, v1));
            setCCWEdge(ein, v1, getCCWEdge(e1, v1));
            setCWEdge(getCCWEdge(ein, v1), v1, ein);
            setCCWEdge(getCWEdge(ein, v1), v1, ein);
        }

        if (isVertexTerminal(v2))
        {
            // v2 is terminal.
            setCWEdge(ein, v2, ein);
            setCCWEdge(ein, v2, ein);
        }
        else
        {
            setCWEdge(ein, v2, getCWEdge(e2, v2));
            setCCWEdge(ein, v2, getCCWEdge(e2, v2));
            setCWEdge(getCCWEdge(ein, v2), v2, ein);
            setCCWEdge(getCWEdge(ein, v2), v2, ein);
        }

        getVertex(v1).inEdge = ein;
        getVertex(v2).inEdge = ein;

        // Unlink e1 and then e2 from v's ring, which lowers v's degree by 2. inEdge is reset after
        // each step so it never names a deleted edge.
        uint eccw = ed1.s == v ? ed1.sCCW : ed1.dCCW;
        uint ecw = ed1.s == v ? ed1.sCW : ed1.dCW;

        setCWEdge(eccw, v, getCWEdge(e1, v));
        setCCWEdge(ecw, v, getCCWEdge(e1, v));
        getVertex(v).inEdge = getCCWEdge(e1, v);

        assert(getVertex(v).inEdge != e1);

        eccw = ed2.s == v ? ed2.sCCW : ed2.dCCW;
        ecw = ed2.s == v ? ed2.sCW : ed2.dCW;

        setCWEdge(eccw, v, getCWEdge(e2, v));
        setCCWEdge(ecw, v, getCCWEdge(e2, v));
        getVertex(v).inEdge = getCCWEdge(e2, v);
        if (getVertex(v).inEdge == e2)
            getVertex(v).inEdge = 0;

        //Final wash out.
        deleteEdge(e1);
        deleteEdge(e2);

        assert(vDegree == getVertexDegree(v) + 2);
        assert(v1Degree == getVertexDegree(v1));
        assert(v2Degree == getVertexDegree(v2));
        return ein;
    }

    /// <summary>
    /// Return if two vertices s and d are adjacent.
    /// </summary>
    /// <param name="s">
    /// An identifier of a vertex.
    /// </param>
    /// <param name="d">
    /// An identifier of another vertex.
    /// </param>
    /// <returns>
    /// Returns true if two vertices s and d are adjacent.
    /// </returns>
    public bool isAdjacent(uint s, uint d)
    {
        // Swap so the ring walk starts at a non-isolated vertex. If both are isolated, they are
        // not adjacent.
        if (isVertexIsolated(s))
        {
            uint tmp = s;
            s = d;
            d = tmp;
        }

        if (isVertexIsolated(s))
            return false;

        if (s == d)
            return false;

        var ei = getVertex(s).inEdge;
        var e = ei;
        do
        {
            assert(isEdgeIncident(e, s));

            if (isEdgeIncident(e, d))
                return true;

            e = getCWEdge(e, s);
        } while (e != ei);

        return false;
    }

    /// <summary>
    /// Return if the edge (e) is incident to the vertex (v).
    /// </summary>
    /// <param name="e">
    /// An identifier of an edge.
    /// </param>
    /// <param name="v">
    /// An identifier of a vertex.
    /// </param>
    /// <returns>
    /// Returns true if the edge (e) is incident to the vertex (v).
    /// </returns>
    public bool isEdgeIncident(uint e, uint v)
    {
        assert(isEdge(e));
        assert(isVertex(v));
        return getEdge(e).s == v || getEdge(e).d == v;
    }

    /// <summary>
    /// Get a CW edge of the edge incident from the vertex v.
    /// </summary>
    /// <param name="e">
    /// An identifier of an edge (e).
    /// </param>
    /// <param name="v">
    /// An identifier of a vertex (v).
    /// </param>
    /// <returns>
    /// An identifier of a CW edge of (e) from (v).
    /// </returns>
    public uint getCWEdge(uint e, uint v)
    {
        assert(isEdgeIncident(e, v));
        return getEdge(e).s == v ? getEdge(e).sCW : getEdge(e).dCW;
    }

    /// <summary>
    /// Get a CCW edge of the edge incident from the vertex v.
    /// </summary>
    /// <param name="e">
    /// An identifier of an edge (e).
    /// </param>
    /// <param name="v">
    /// An identifier of a vertex (v).
    /// </param>
    /// <returns>
    /// An identifier of a CCW edge of (e) from (v).
    /// </returns>
    public uint getCCWEdge(uint e, uint v)
    {
        assert(isEdgeIncident(e, v));
        return getEdge(e).s == v ? getEdge(e).sCCW : getEdge(e).dCCW;
    }

    /// <summary>
    /// Get the opposite vertex of the edge incident from the vertex v.
    /// </summary>
    /// <param name="e">
    /// An identifier of an edge (e).
    /// </param>
    /// <param name="v">
    /// An identifier of a vertex (v).
    /// </param>
    /// <returns>
    /// A vertex incident from the vertex (v) by the edge (e).
    /// </returns>
    public uint getOppositeVertex(uint e, uint v)
    {
        assert(isEdgeIncident(e, v));
        return v == getEdge(e).s ? getEdge(e).d : getEdge(e).s;
    }

    /// <summary>
    /// Get the common vertex of the edge e1 and e2 if they have.
    /// </summary>
    /// <param name="e1">
    /// An identifier of an edge (e1).
    /// </param>
    /// <param name="e2">
    /// An identifier of an edge (e2).
    /// </param>
    /// <returns>
    /// A vertex which is incident to the both edges.
    /// </returns>
    public uint getCommonVertex(uint e1, uint e2)
    {
        assert(isEdge(e1));
        assert(isEdge(e2));

        var ed1 = getEdge(e1);
        if (isEdgeIncident(e2, ed1.s))
            return ed1.s;
        if (isEdgeIncident(e2, ed1.d))
            return ed1.d;

        assert(false);
        return 0;
    }

    /// <summary>
    /// Get the common edge of the vertex s and the vertex d if they have.
    /// </summary>
    /// <param name="s">
    /// An identifier of a vertex.
    /// </param>
    /// <param name="d">
    /// An identifier of a vertex.
    /// </param>
    /// <returns>
    /// An edge which is incident to the both vertices.
    /// </returns>
    public uint getCommonEdge(uint s, uint d)
    {
        var el = getIncidentEdges(s);
        for (int i = 0; i < el.Count; i++)
        {
            var e = el[i];
            if (isEdgeIncident(e, d))
                return e;
        }

        assert(false);
        return 0;
    }

    /// <summary>
    /// Check a vertex identifier is valid.
    /// </summary>
    /// <param name="i">
    /// An identifier of a vertex.
    /// </param>
    /// <returns>
    /// Return if the vertex identifier is valid.
    /// </returns>
    public bool isVertex(uint i)
    {
        return 0 < i && i < (uint)vertices.Count && vertices[(int)i] != null;
    }

    /// <summary>
    /// Check a edge identifier is valid.
    /// </summary>
    /// <param name="i">
    /// An identifier of an edge.
    /// </param>
    /// <returns>
    /// Return if the edge identifier is valid.
    /// </returns>
    public bool isEdge(uint i)
    {
        return 0 < i && i < (uint)edges.Count && edges[(int)i] != null;
    }

    /// <summary>
    /// Return the bounding box at the specified time.
    /// </summary>
    /// <param name="time">
    /// Time.
    /// </param>
    /// <returns>
    /// A rectangle bounds all the existing vertices at the time.
    /// </returns>
    public Rect getBoundingBox(double time = 0.0)
    {
        uint i;
        for (i = 1u; i < (uint)vertices.Count; i++)
            if (isVertex(i))
                break;

        // With no vertices, this returns an inverted box (min HUGE, max -HUGE), so any union with
        // a real point yields that point.
        if (!(i < (uint)vertices.Count))
            return new Rect(HUGE_DBL, -HUGE_DBL, HUGE_DBL, -HUGE_DBL);

        assert(isVertex(i));
        double x_max, x_min, y_max, y_min;
        x_max = x_min = getVertexPos(i, time).x;
        y_max = y_min = getVertexPos(i, time).y;

        for (uint j = i + 1; j < (uint)vertices.Count; j++)
        {
            if (!isVertex(j))
                continue;
            var j_pos = getVertexPos(j, time);
            x_max = Math.Max(x_max, j_pos.x);
            x_min = Math.Min(x_min, j_pos.x);
            y_max = Math.Max(y_max, j_pos.y);
            y_min = Math.Min(y_min, j_pos.y);
        }

        return new Rect(x_min, x_max, y_min, y_max);
    }

    /// <summary>
    /// Check the graph is topologically wood.
    /// </summary>
    /// <returns>
    /// Return if the graph is topologically wood.
    /// </returns>
    public bool isTopologicalWood()
    {
        return getTopologicalInfo().Item1;
    }

    /// <summary>
    /// Check the graph is wood and also check the number of trees in the graph.
    /// </summary>
    /// <returns>
    /// Return a pair of the graph is wood and the number of trees in the graph.
    /// </returns>
    public Tuple<bool, uint> getTopologicalInfo()
    {
        uint noTrees = 0;
        bool isWood = true;

        // Yet not visited vertices
        var notVisByDFS = getVertexSet();

        var dfsStack = new Stack<Tuple<uint, uint>>();

        while (notVisByDFS.Count > 0 || dfsStack.Count > 0)
        {
            if (dfsStack.Count == 0)
            {
                //Totally new tree
                noTrees++;

                uint vert = 0;
                foreach (var item in notVisByDFS)
                {
                    vert = item;
                    break;
                }

                notVisByDFS.Remove(vert);

                assert(isVertex(vert));

                // An isolated vertex counts as one tree by itself.
                if (isVertexIsolated(vert))
                {
                    //Separate point a tree
                    continue;
                }

                foreach (var eid in getIncidentEdges(vert))
                {
                    var newVert = getOppositeVertex(eid, vert);
                    assert(notVisByDFS.Contains(newVert));
                    dfsStack.Push(new Tuple<uint, uint>(vert, newVert));
                }
            }
            assert(dfsStack.Count != 0);
            uint prevVert = dfsStack.Peek().Item1;

            uint curVert = dfsStack.Peek().Item2;
            dfsStack.Pop();

            // Reaching an already visited vertex through an edge other than the one we came from
            // means a cycle, so the graph is not a forest.
            if (!notVisByDFS.Contains(curVert))
            {
                // We met this vertex before, so this graph has a loop,
                //only if this vertex belongs to the current tree
                isWood = false;
            }
            else
            {
                // This is the new vertex, let us remove it from the set...
                bool erased = notVisByDFS.Remove(curVert);
                assert(erased);

                //...and push all the other vertices connected to curVert onto stack
                foreach (var eid in getIncidentEdges(curVert))
                {
                    uint newVert = getOppositeVertex(eid, curVert);
                    // Skips only the edge back to the parent. Parallel edges cannot exist, because
                    // addEdge rejects adjacent pairs.
                    if (newVert == prevVert)
                    {
                        // this is a usual loop for trees
                        continue;
                    }

                    dfsStack.Push(new Tuple<uint, uint>(curVert, newVert));
                }
            }
        }

        return new Tuple<bool, uint>(isWood, noTrees);
    }

    /// <summary>
    /// Return a succeed flag and CCW path on success.
    /// </summary>
    /// <param name="s">
    /// Start vertex.
    /// </param>
    /// <param name="e">
    /// CCW edge from s in which we start search.
    /// </param>
    /// <param name="d">
    /// Destination vertex.
    /// </param>
    /// <returns>
    /// Return a flag whether the search succeeds.
    /// The order is (s, e) #=> ... #=> (p, d), where (p, d) is the last edge.
    /// </returns>
    public Tuple<bool, List<uint>> getCCWPath(uint s, uint e, uint d)
    {
        assert(isEdgeIncident(e, s));
        var path = new List<uint>();
        var chk_list = new HashSet<uint>();

        path.Add(s);
        chk_list.Add(s);

        if (d == s)
            return new Tuple<bool, List<uint>>(true, path);

        uint v = getOppositeVertex(e, s);

        while (true)
        {
            // Stops with failure on revisiting a vertex, so the walk ends on any cycle that does
            // not reach d.
            if (chk_list.Contains(v))
                return new Tuple<bool, List<uint>>(false, path);

            path.Add(v);
            chk_list.Add(v);

            if (v == d)
                return new Tuple<bool, List<uint>>(true, path);

            // At each vertex, the walk turns to the next CCW edge from the edge it arrived on,
            // which traces a face boundary.
            uint ec = getCCWEdge(e, v);
            uint vc = getOppositeVertex(ec, v);
            e = ec;
            v = vc;
        }
    }

    /// <summary>
    /// Snapping the vertex pos to the boundary till it is far enough the original point.
    /// </summary>
    /// <param name="e">
    /// Edge incident to vertex where we start search.
    /// </param>
    /// <param name="v">
    /// A vertex which has a nearby neighbor.
    /// </param>
    /// <param name="ccw">
    /// CCW if ccw is true, CW if ccw is false.
    /// Note that this is a direction in the manner of a polychain; see Polychain API for details.
    /// </param>
    /// <param name="time">
    /// Time.
    /// </param>
    /// <param name="eps">
    /// Epsilon.
    /// </param>
    /// <returns>
    /// Return the escape path if successfully succeed finding a sufficiently far neighbor vertex.
    /// </returns>
    public Tuple<bool, List<uint>> getEscapePath(uint e, uint v, bool ccw, double time,
        double eps)
    {
        assert(eps >= 0.0);
        assert(isEdgeIncident(e, v));

        var path = new List<uint>();
        var chk_list = new HashSet<uint>();

        path.Add(v);
        chk_list.Add(v);

        var v_at = getVertexPos(v, time);
        uint v_oppo = getOppositeVertex(e, v);

        while (true)
        {
            // Failing on a repeat bounds the walk when every vertex along the face lies within eps
            // of v.
            if (chk_list.Contains(v_oppo))
                return new Tuple<bool, List<uint>>(false, path);

            path.Add(v_oppo);
            chk_list.Add(v_oppo);

            var v_out = getVertexPos(v_oppo, time);
            // Succeeds at the first vertex at least eps from v. The last path entry is that
            // vertex.
            if ((v_at - v_out).lensq() >= eps * eps)
                return new Tuple<bool, List<uint>>(true, path);

            uint e_oppo = ccw ? getCCWEdge(e, v_oppo) : getCWEdge(e, v_oppo);
            uint v_oppooppo = getOppositeVertex(e_oppo, v_oppo);
            e = e_oppo;
            v_oppo = v_oppooppo;
        }
    }
    #region Private methods

    // Routines for split, merge, and re-topologies.

    /// <summary>
    /// Make the edge consistent at the specified endpoint via shortest escaping from the associated vertex.
    /// </summary>
    /// <param name="e">
    /// An identifier of an edge.
    /// </param>
    /// <param name="atSource">
    /// If the flag is true, the source vertex is used.
    /// </param>
    /// <param name="time">
    /// Time.
    /// </param>
    /// <param name="eps">
    /// Epsilon.
    /// </param>
    /// <remarks>
    /// This function modifies a given edge and the associated neighbor edges.
    /// The destination endpoint is used if the flag is false.
    /// </remarks>
    private void connectEdgeEnd(uint e, bool atSource, double time, double eps)
    {
        var ed = getEdge(e);

        uint v = atSource ? ed.s : ed.d;
        uint u = atSource ? ed.d : ed.s;
        assert(isVertex(v));
        assert(isVertex(u));

        uint e_ins = 0u, e_outs = 0u;
        // An isolated v gets e as its only edge, so e becomes its own CW and CCW neighbour through
        // the four setters below.
        if (isVertexIsolated(v))
        {
            getVertex(v).inEdge = e;
            e_ins = e_outs = e;
        }
        else if (isVertexTerminal(v))
        {
            e_ins = getVertex(v).inEdge;
            e_outs = getVertex(v).inEdge;
        }
        else
        {
            var v_at = getVertexPos(v, time);
            var u_at = getVertexPos(u, time);

            // When u lies within eps of v, the direction v->u is numerically meaningless, so the
            // direction toward the first vertex along u's escape path at least eps away is used
            // instead; if no such vertex is found, u's own position is kept.
            if ((v_at - u_at).lensq() <= eps * eps)
            {
                // Snapping process to have sufficiently large angle later.
                if (!isVertexIsolated(u))
                {
                    var esc_path = getEscapePath(getVertex(u).inEdge, u, true, time, eps);
                    var wuv = esc_path.Item2;
                    if (esc_path.Item1)
                    {
                        u_at = getVertexPos(wuv[wuv.Count - 1], time);
                    }
                }
            }

            // Pick the first incident edge CCW from the direction toward u; the new edge is
            // inserted just before it (e_outs is its CCW neighbour) and after that edge's CW
            // neighbour (e_ins), so the cyclic order around v stays angular.
            e_outs = getConeCCWEdge(v, u_at, time, eps);
            e_ins = getCWEdge(e_outs, v);
        }

        assert(e_ins != 0 && e_outs != 0);
        // The four links must be written after e_ins and e_outs are chosen; writing them earlier
        // would let getConeCCWEdge walk a half-linked ring.
        setCWEdge(e, v, e_ins);
        setCCWEdge(e, v, e_outs);
        setCCWEdge(e_ins, v, e);
        setCWEdge(e_outs, v, e);
    }

    /// <summary>
    /// Set new edge to the CCW edge if the edge e is incident from the vertex v.
    /// </summary>
    /// <param name="e">
    /// An identifier of an edge.
    /// </param>
    /// <param name="v">
    /// An identifier of a vertex.
    /// </param>
    /// <param name="newe">
    /// An identifier of a new edge.
    /// </param>
    private void setCCWEdge(uint e, uint v, uint newe)
    {
        assert(isEdge(e));
        assert(isVertex(v));
        if (getEdge(e).s == v)
            getEdge(e).sCCW = newe;
        else if (getEdge(e).d == v)
            getEdge(e).dCCW = newe;
        else
            assert(false);
    }

    /// <summary>
    /// Set new edge to the CW edge if the edge e is incident from the vertex v.
    /// </summary>
    /// <param name="e">
    /// An identifier of an edge.
    /// </param>
    /// <param name="v">
    /// An identifier of a vertex.
    /// </param>
    /// <param name="newe">
    /// An identifier of a new edge.
    /// </param>
    private void setCWEdge(uint e, uint v, uint newe)
    {
        assert(isEdge(e));
        assert(isVertex(v));
        if (getEdge(e).s == v)
            getEdge(e).sCW = newe;
        else if (getEdge(e).d == v)
            getEdge(e).dCW = newe;
        else
            assert(false);
    }

    /// <summary>
    /// Add new edge and return the unique ID for the added edge.
    /// </summary>
    /// <returns>
    /// An identifier of a newly added edge.
    /// </returns>
    private uint addEdge()
    {
        var e = new Edge();
        uint ret = (uint)edges.Count;
        edges.Add(e);
        return ret;
    }

    /// <summary>
    /// Delete the specified edge.
    /// </summary>
    /// <param name="e">
    /// An identifier of an Edge.
    /// </param>
    private void deleteEdge(uint e)
    {
        assert(isEdge(e));
        // The slot is nulled and never reused, so edge IDs stay stable. Count-based queries skip
        // null slots.
        edges[(int)e] = null;
    }

    #endregion

    #region Miscellaneous

    public override string ToString()
    {
        return string.Format("[Vertex]");
    }

    private static void assert(bool cond)
    {
        // Let it throw an exception explicitly, so the program is able to catch that and showing the warning.
        if (!cond)
        {
            // Assertions always run, including in release builds, and throw so the caller can
            // catch them.
            throw new InvalidOperationException();
        }
    }

    #endregion
};

}
