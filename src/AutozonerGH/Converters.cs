/*
 * Converts between Rhino geometry and Clipper's integer paths. Going to Clipper, X and Y are
 * multiplied by a scale factor and Z is dropped. Coming back, they are multiplied by its
 * reciprocal and every point gets the single Z the caller passes, and the polyline and curve forms
 * are closed by appending their first point. It also builds planar breps from polylines and
 * flattens a Clipper PolyTree into a Grasshopper tree.
 */
using Rhino;
using Rhino.Geometry;
using System.Collections.Generic;
using Grasshopper;
using ClipperLib;
using Grasshopper.Kernel.Data;
namespace AutozonerGH
{
  public class Converters
  {
    public static List<Brep> simplePolyToPlanarBrep(List<Polyline> floors)
    {


      List<Brep> brepList = new List<Brep>();

      foreach (Polyline pl in floors)
      {
        // Each polyline becomes a NURBS curve and may yield several breps, all of which go into
        // the flat list.
        Brep[] floorBreps = Brep.CreatePlanarBreps(pl.ToNurbsCurve(), RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
        brepList.AddRange(floorBreps);
      }

      return brepList;

    }


    public static List<List<IntPoint>> CurveList2ClipperList(List<Curve> Outlines, double scale)
    {
      List<List<IntPoint>> _PolygonsList = new List<List<IntPoint>>();
      for (int i = 0; i < Outlines.Count; i++)
      {
        _PolygonsList.Add(Curve2Clipper(Outlines[i], scale));
      }
      return _PolygonsList;
    }

    public static List<Curve> ClipperList2CurveList(List<List<IntPoint>> clipperPoly, double scale, double Z)
    {
      List<Curve> _PolygonsList = new List<Curve>();
      for (int i = 0; i < clipperPoly.Count; i++)
      {
        _PolygonsList.Add(Clipper2Curve(clipperPoly[i], scale, Z));
      }
      return _PolygonsList;
    }
    public static List<IntPoint> PtList2Clipper(List<Point3d> pl, double scale)
    {
      List<IntPoint> _PolygonsList = new List<IntPoint>();

      for (int i = 0; i < pl.Count; i++)
      {
        // The IntPoint constructor truncates the scaled value, so 0.99999 at scale 10000 becomes
        // 9999, not 10000.
        _PolygonsList.Add(new IntPoint(pl[i].X * scale, pl[i].Y * scale));
      }
      return _PolygonsList;
    }

    public static List<Point3d> Clipper2PtList(List<IntPoint> clipperPoly, double scale, double Z)
    {
      double Unscale = 1 / scale;

      List<Point3d> _Outline = new List<Point3d>();

      for (int i = 0; i < clipperPoly.Count; i++)
      {
        // No closing point is appended here, unlike Clipper2Polyline and Clipper2Curve.
        _Outline.Add(new Point3d(clipperPoly[i].X * Unscale, clipperPoly[i].Y * Unscale, Z));
      }
      return _Outline;
    }
    public static Curve Clipper2Curve(List<IntPoint> clipperPoly, double scale, double Z)
    {
      double Unscale = 1 / scale;

      List<Point3d> _Outline = new List<Point3d>();

      for (int i = 0; i < clipperPoly.Count; i++)
      {
        _Outline.Add(new Point3d(clipperPoly[i].X * Unscale, clipperPoly[i].Y * Unscale, Z));
      }
      Polyline _pl = new Polyline(_Outline);
      _pl.Add(_pl[0]);
      return _pl.ToNurbsCurve();
    }

    public static List<IntPoint> Curve2Clipper(Curve Outline, double scale)
    {
      // The curve is first approximated by a polyline that keeps its start point, so curved input
      // yields many vertices.
      PolylineCurve _Polyline = Outline.ToPolyline(0, 0, 0.8, 0, 0, 0, 0, 0, true);

      List<IntPoint> _Outline = new List<IntPoint>();

      for (int i = 0; i < _Polyline.PointCount; i++)
      {
        _Outline.Add(new IntPoint(_Polyline.Point(i).X * scale, _Polyline.Point(i).Y * scale));
      }
      return _Outline;


    }

    /// <summary>
    /// Polyline vertices are taken as they are, including the repeated closing point of a closed
    /// polyline.
    /// </summary>
    public static List<List<IntPoint>> PolylineList2ClipperList(List<Polyline> Outlines, double scale)
    {
      List<List<IntPoint>> _PolygonsList = new List<List<IntPoint>>();
      for (int i = 0; i < Outlines.Count; i++)
      {
        _PolygonsList.Add(Polyline2Clipper(Outlines[i], scale));
      }
      return _PolygonsList;
    }

    public static List<IntPoint> Polyline2Clipper(Polyline pl, double scale)
    {
      List<IntPoint> _PolygonsList = new List<IntPoint>();

      for (int i = 0; i < pl.Count; i++)
      {
        _PolygonsList.Add(new IntPoint(pl[i].X * scale, pl[i].Y * scale));
      }
      return _PolygonsList;
    }

    public static List<Polyline> ClipperList2PolylineList(List<List<IntPoint>> clipperPoly, double scale, double Z)
    {
      List<Polyline> _PolygonsList = new List<Polyline>();
      for (int i = 0; i < clipperPoly.Count; i++)
      {
        _PolygonsList.Add(Clipper2Polyline(clipperPoly[i], scale, Z));
      }
      return _PolygonsList;
    }

    public static Polyline Clipper2Polyline(List<IntPoint> clipperPoly, double scale, double Z)
    {
      double Unscale = 1 / scale;

      List<Point3d> _Outline = new List<Point3d>();

      for (int i = 0; i < clipperPoly.Count; i++)
      {
        _Outline.Add(new Point3d(clipperPoly[i].X * Unscale, clipperPoly[i].Y * Unscale, Z));
      }
      Polyline _pl = new Polyline(_Outline);
      // Clipper paths carry no repeated closing point, so appending the first point closes the
      // polyline.
      _pl.Add(_pl[0]);
      return _pl;
    }
    public static DataTree<Polyline> ClipperTree2PolylineTree(PolyTree clipperTree, double scale, double Z)
    {
      DataTree<Polyline> _PolyTree = new DataTree<Polyline>();
      // Each top-level node gets its own branch {i}. Its nested contours, such as holes and
      // islands inside holes, follow it in the same branch.
      for (int i = 0; i < clipperTree.Childs.Count; i++)
      {
        GH_Path childBranch = new GH_Path(i);
        List<List<IntPoint>> dump = new List<List<IntPoint>>();
        PolyNode node = clipperTree.Childs[i];
        recurseChilds(node, ref dump);
        _PolyTree.AddRange(ClipperList2PolylineList(dump, scale, Z), childBranch);
      }

      return _PolyTree;
    }
    public static void recurseChilds(PolyNode pn, ref List<List<IntPoint>> dump)
    {
      // This is a depth-first pre-order walk: a node's contour is added before those of its
      // children, so the outer contour comes first in each branch.
      dump.Add(pn.Contour);
      for (int i = 0; i < pn.Childs.Count; i++)
      {
        recurseChilds(pn.Childs[i], ref dump);
      }


    }
  }
}
