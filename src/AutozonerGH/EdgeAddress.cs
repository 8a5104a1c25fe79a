namespace AutozonerGH
{
    /// <summary>
    /// An edge of a CurvesTopology as its two vertex indices: A at the start of its curve and B at
    /// the end. A curve whose two ends are one vertex has A equal to B.
    /// </summary>
    public struct EdgeAddress
    {
        private readonly int m_a;
        private readonly int m_b;

        internal EdgeAddress(int a, int b)
        {
            m_a = a;
            m_b = b;
        }

        /// <summary>
        /// The vertex at the start of the edge's curve.
        /// </summary>
        public int A
        {
            get { return m_a; }
        }

        /// <summary>
        /// The vertex at the end of the edge's curve.
        /// </summary>
        public int B
        {
            get { return m_b; }
        }

        /// <summary>
        /// The vertex at the other end from v; throws when v is neither end of the edge.
        /// </summary>
        public int OtherVertex(int v)
        {
            if (v == m_a)
            {
                return m_b;
            }
            if (v == m_b)
            {
                return m_a;
            }
            throw new System.ArgumentException("Vertex " + v + " is not an end of this edge.", "v");
        }
    }
}
