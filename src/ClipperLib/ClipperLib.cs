/*
 * Defines a point type with double coordinates and the root node of a polygon tree. PolyTree keeps
 * a flat list of all its nodes beside the child list it inherits from PolyNode, and both Clear and
 * Total work on those two lists.
 */
using System.Collections.Generic;

namespace ClipperLib
{
    public struct DoublePoint
    {
        public double X;
        public double Y;
        public DoublePoint(double x = 0, double y = 0) { X = x; Y = y; }
        public DoublePoint(DoublePoint dp) { X = dp.X; Y = dp.Y; }
        public DoublePoint(IntPoint ip) { X = ip.X; Y = ip.Y; }
    };

    public class PolyTree : PolyNode
    {
        internal List<PolyNode> m_AllPolys = new List<PolyNode>();

        ~PolyTree() { Clear(); }

        /// <summary>
        /// Sets each entry of the flat list to null, then empties it and the inherited child list;
        /// the finalizer also calls this.
        /// </summary>
        public void Clear()
        {
            for (int i = 0; i < m_AllPolys.Count; i++)
                m_AllPolys[i] = null;
            m_AllPolys.Clear();
            m_Childs.Clear();
        }

        public PolyNode GetFirst()
        {
            if (m_Childs.Count > 0)
                return m_Childs[0];
            else
                return null;
        }

        public int Total
        {
            get
            {
                // Total starts from the size of the flat list. For example, five stored nodes
                // where the first child is not the same object as m_AllPolys[0] give Total 4.
                int result = m_AllPolys.Count;
                //with negative offsets, ignore the hidden outer polygon ...
                if (result > 0 && m_Childs[0] != m_AllPolys[0]) result--;
                return result;
            }
        }
    } //PolyTree

}
