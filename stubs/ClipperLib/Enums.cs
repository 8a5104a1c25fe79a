// Stand-in for Clipper 6's enums PolyType, ClipType, PolyFillType, JoinType and EndType, with
// the members the plug-in uses, and their Clipper2 counterparts.
using System;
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

    internal static class Clipper2Enums
    {
        internal static C2.ClipType From(ClipType clipType)
        {
            switch (clipType)
            {
                case ClipType.ctDifference:
                    return C2.ClipType.Difference;
                default:
                    throw new ArgumentOutOfRangeException("clipType");
            }
        }

        internal static C2.FillRule From(PolyFillType fillType)
        {
            switch (fillType)
            {
                case PolyFillType.pftEvenOdd:
                    return C2.FillRule.EvenOdd;
                default:
                    throw new ArgumentOutOfRangeException("fillType");
            }
        }

        internal static C2.JoinType From(JoinType joinType)
        {
            switch (joinType)
            {
                case JoinType.jtSquare:
                    return C2.JoinType.Square;
                case JoinType.jtMiter:
                    return C2.JoinType.Miter;
                default:
                    throw new ArgumentOutOfRangeException("joinType");
            }
        }

        internal static C2.EndType From(EndType endType)
        {
            switch (endType)
            {
                case EndType.etClosedPolygon:
                    return C2.EndType.Polygon;
                default:
                    throw new ArgumentOutOfRangeException("endType");
            }
        }
    }
}
