/*
 * Offsets closed outlines with the Clipper library: points are scaled by SCALE into integer
 * coordinates, offset with square or miter joins and an arc tolerance of 0.25, then scaled back
 * into polylines.
 */
using System.Collections.Generic;
using ClipperLib;
using Rhino.Geometry;

namespace AutozonerGH
{
    class Offset
    {
        const double arcTolerance = 0.25;
        const double SCALE = 1E4;
        public static List<Polyline> PerimeterOffsetting(double miterLimit, double delta, bool jtSquare, List<Polyline> Outlines)
        {
            //Make a list of list (for clipper library)
            List<List<IntPoint>> Path_Paths = Converters.PolylineList2ClipperList(Outlines, SCALE);
            List<List<IntPoint>> Out_Path = new List<List<IntPoint>>();

            ClipperOffset co = new ClipperOffset(miterLimit, arcTolerance);
            if (jtSquare)
                co.AddPaths(Path_Paths, JoinType.jtSquare, EndType.etClosedPolygon);
            else
                co.AddPaths(Path_Paths, JoinType.jtMiter, EndType.etClosedPolygon);
            // Delta is scaled like the points, so −6 becomes −60000 units; every result takes the
            // Z of Outlines[0][0], and an empty Outlines list throws there.
            co.Execute(ref Out_Path, delta * SCALE);
            return Converters.ClipperList2PolylineList(Out_Path, SCALE, Outlines[0][0].Z);
        }
    }
}
