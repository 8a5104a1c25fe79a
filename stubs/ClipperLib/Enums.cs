// Stand-in for Clipper 6's enums PolyType, ClipType, PolyFillType, JoinType and EndType, with
// the members the plug-in uses, and their Clipper2 counterparts.
using C2 = Clipper2Lib;

namespace ClipperLib
{
    public enum PolyType
    {
        ptSubject,
        ptClip
    }

    public enum ClipType
    {
        ctDifference
    }

    public enum PolyFillType
    {
        pftEvenOdd
    }

    public enum JoinType
    {
        jtSquare,
        jtMiter
    }

    public enum EndType
    {
        etClosedPolygon
    }

    /// <summary>
    /// The Clipper2 value of each member above.
    /// </summary>
    internal static class Clipper2Enums
    {
        internal static C2.ClipType From(ClipType clipType)
        {
            return C2.ClipType.Difference;
        }

        internal static C2.FillRule From(PolyFillType fillType)
        {
            return C2.FillRule.EvenOdd;
        }

        internal static C2.JoinType From(JoinType joinType)
        {
            return joinType == JoinType.jtSquare ? C2.JoinType.Square : C2.JoinType.Miter;
        }

        internal static C2.EndType From(EndType endType)
        {
            return C2.EndType.Polygon;
        }
    }
}
