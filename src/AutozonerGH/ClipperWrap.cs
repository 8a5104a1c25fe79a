/*
 * Wraps Clipper polygon operations for Rhino polylines. Each method scales coordinates by SCALE
 * into integer paths through Converters, runs Clipper, then scales back into closed polylines. The
 * boolean operations use even-odd filling, so an area covered twice by the inputs counts as
 * outside.
 */
using Rhino;
using Rhino.Geometry;
using System.Collections.Generic;
using Grasshopper;
using ClipperLib;
using Grasshopper.Kernel.Data;

namespace AutozonerGH
{
  public class ClipperWrap
  {

    /// <summary>
    /// Used only by round joins, which Offsetting never requests.
    /// </summary>
    const double arcTolerance = 0.25;

    /// <summary>
    /// Coordinates are multiplied by this before conversion, so 1/10000 unit is the finest step
    /// kept; for example, 1.23456 becomes 12345.
    /// </summary>
    const double SCALE = 10000;

    public static List<Polyline> Difference(List<Polyline> Subjects, List<Polyline> Clippers)
    {
      List<List<IntPoint>> subj = Converters.PolylineList2ClipperList(Subjects, SCALE);
      List<List<IntPoint>> clip = Converters.PolylineList2ClipperList(Clippers, SCALE);

      List<List<IntPoint>> solution = new List<List<IntPoint>>();
      Clipper c = new Clipper();

      c.AddPaths(subj, PolyType.ptSubject, true);
      c.AddPaths(clip, PolyType.ptClip, true);
      c.Execute(ClipType.ctDifference, solution, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

      // Results are placed at Z 0, unlike the other methods here, which use the first input's Z.
      return Converters.ClipperList2PolylineList(solution, SCALE, 0);

    }

    /// <summary>
    /// Unlike Difference, this clips subjects one at a time. Overlapping subjects therefore stay
    /// separate results instead of merging or cancelling, and SimplifyPolygons splits any
    /// self-intersecting pieces.
    /// </summary>
    public static List<Polyline> DifferenceOneByOne(List<Polyline> Subjects, List<Polyline> Clippers)
    {
      List<Polyline> returnPolyline = new List<Polyline>();
      foreach (var sub in Subjects)
      {
        List<Polyline> subTemp = new List<Polyline>();
        subTemp.Add(sub);
        List<List<IntPoint>> subj = Converters.PolylineList2ClipperList(subTemp, SCALE);
        List<List<IntPoint>> clip = Converters.PolylineList2ClipperList(Clippers, SCALE);

        List<List<IntPoint>> solution = new List<List<IntPoint>>();
        Clipper c = new Clipper();

        c.AddPaths(subj, PolyType.ptSubject, true);
        c.AddPaths(clip, PolyType.ptClip, true);
        c.Execute(ClipType.ctDifference, solution, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);

        solution = Clipper.SimplifyPolygons(solution);
        returnPolyline.AddRange(Converters.ClipperList2PolylineList(solution, SCALE, Subjects[0][0].Z));

      }

      return returnPolyline;

    }
    public static List<Polyline> Offsetting(double miterLimit, double delta, bool jtSquare, List<Polyline> Outlines)
    {
      List<List<IntPoint>> subj = Converters.PolylineList2ClipperList(Outlines, SCALE);

      List<List<IntPoint>> offsettedPoly = new List<List<IntPoint>>();

      ClipperOffset c = new ClipperOffset(miterLimit, arcTolerance);

      if (jtSquare) c.AddPaths(subj, JoinType.jtSquare, EndType.etClosedPolygon);
      else c.AddPaths(subj, JoinType.jtMiter, EndType.etClosedPolygon);
      // Delta is scaled along with the coordinates, so an offset of -6 becomes -60000 integer
      // units.
      c.Execute(ref offsettedPoly, delta * SCALE);

      return Converters.ClipperList2PolylineList(offsettedPoly, SCALE, Outlines[0][0].Z);

    }

    public static List<Polyline> InOut(List<Polyline> Outlines)
    {
      List<List<IntPoint>> subj = Converters.PolylineList2ClipperList(Outlines, SCALE);

      return Converters.ClipperList2PolylineList(subj, SCALE, Outlines[0][0].Z);

    }

  }
}
