namespace AutozonerGH
{
    /// <summary>
    /// A vertex of a CurvesTopology as the run of its edges: the indices of the edges at the
    /// vertex are kept by the topology, and this holds where that run starts and how long it is.
    /// </summary>
    public struct NodeAddress
    {
        private readonly int m_offset;
        private readonly int m_count;

        internal NodeAddress(int offset, int count)
        {
            m_offset = offset;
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
            if (j < 0 || j >= m_count)
            {
                throw new System.ArgumentOutOfRangeException("j");
            }
            return top.NodeEdgeAt(m_offset + j);
        }
    }
}
