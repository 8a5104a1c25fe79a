// Stand-in for Clipper 6's ClipperLib.PolyNode: one contour of a PolyTree and the contours
// nested directly inside it.
using System.Collections.Generic;

namespace ClipperLib
{
    public class PolyNode
    {
        internal List<IntPoint> m_Polygon = new List<IntPoint>();
        internal List<PolyNode> m_Childs = new List<PolyNode>();

        public List<IntPoint> Contour
        {
            get { return m_Polygon; }
        }

        public List<PolyNode> Childs
        {
            get { return m_Childs; }
        }
    }
}
