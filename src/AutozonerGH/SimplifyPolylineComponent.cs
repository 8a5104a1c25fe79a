/*
 * Reduces a polyline with the Ramer–Douglas–Peucker method inside a Grasshopper component.
 * SolveInstance validates the curve and a positive tolerance, drops a closed polyline's repeated
 * end point, runs the reduction and closes the result again. The public DouglasPeuckerReduction
 * seeds the kept indices with the first and last points, then calls its recursive overload. That
 * overload splits at the point farthest from the chord, measured by PerpendicularDistance in the
 * XY plane only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Grasshopper.Kernel;

using Rhino.Geometry;
using Rhino.Collections;

namespace AutozonerGH
{
  public class SimplifyPolylineComponent : GH_Component
  {
    /// <summary>
    /// Initializes a new instance of the SimplifyPolylineComponent class.
    /// </summary>
    public SimplifyPolylineComponent()
        : base("Simplify Polyline", "Simplify", "Simplify polyline using Douglas Peucker reduction", "ClimateStudio", "Energy.Setup")
    {
    }


    protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
    {
      pManager.AddCurveParameter("Polyline", "Poly", "Polyline to simplify", GH_ParamAccess.item);
      pManager.AddNumberParameter("Tolerance", "Tol", "Tolerance for Douglas-Peucker reduction", GH_ParamAccess.item);

    }
    protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
    {
      pManager.Register_GenericParam("Reduced Polyline", "Out", "Simplified Polyline", GH_ParamAccess.item);

    }

    protected override void SolveInstance(IGH_DataAccess DA)
    {
      Curve PolyC = null;
      double dTol = 1.0;

      if (!DA.GetData(0, ref PolyC))
      {
        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid curve");
        return;
      }



      // Tolerances below 1e-6, including zero and negatives, are rejected. With no input the value
      // stays unset and GetData fails.
      if (!DA.GetData(1, ref dTol) || dTol < 0.000001)
      {
        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid tolerance");
        return;
      }

      Polyline PolyP;

      if (PolyC == null || !PolyC.TryGetPolyline(out PolyP))
      {
        this.AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Invalid polyline curve");
        return;
      }

      bool IsPolyClosed = false;
      List<Point3d> ReducedPointList;

      // The duplicate closing point is removed before reduction so that the first and last points
      // are distinct vertices. The closure is restored afterwards by appending the first kept
      // point.
      if (PolyP.IsClosed)
      {
        IsPolyClosed = true;
        ReducedPointList = PolyP.Select(x => x).ToList();
        int Last = ReducedPointList.Count;
        ReducedPointList.RemoveAt(Last - 1);

      }
      else
      {
        ReducedPointList = PolyP.Select(x => x).ToList();
      }

      List<Point3d> ReducedList = DouglasPeuckerReduction(ReducedPointList, dTol);

      Polyline pl = new Polyline(ReducedList);

      if (IsPolyClosed) pl.Add(pl[0]);


      DA.SetData(0, pl);


    }

    //http://paulbourke.net/geometry/pointlineplane/

    #region Line Simplification based on the implementation
    // http://en.wikipedia.org/wiki/Ramer%E2%80%93Douglas%E2%80%93Peucker_algorithm

    public List<Point3d> DouglasPeuckerReduction(List<Point3d> Points, Double Tolerance)
    {
      // Fewer than three points cannot be reduced, so the same list object is returned.
      if (Points == null || Points.Count < 3)
        return Points;

      Int32 firstPoint = 0;
      Int32 lastPoint = Points.Count - 1;
      List<Int32> pointIndexsToKeep = new List<Int32>();

      //Add the first and last index to the keepers
      pointIndexsToKeep.Add(firstPoint);
      pointIndexsToKeep.Add(lastPoint);

      // Trailing copies of the first point are excluded from the search. The original last index
      // was already added above, though, so one such copy still ends the output.
      while (Points[firstPoint].Equals(Points[lastPoint]))
      {
        lastPoint--;
      }

      DouglasPeuckerReduction(Points, firstPoint, lastPoint,
      Tolerance, ref pointIndexsToKeep);

      List<Point3d> returnPoints = new List<Point3d>();
      // The recursion finds indices out of order, so sorting restores the polyline's sequence.
      pointIndexsToKeep.Sort();
      foreach (Int32 index in pointIndexsToKeep)
      {
        returnPoints.Add(Points[index]);
      }

      return returnPoints;
    }

    private void DouglasPeuckerReduction(List<Point3d> points, Int32 firstPoint, Int32 lastPoint, Double tolerance, ref List<Int32> pointIndexsToKeep)
    {
      Double maxDistance = 0;
      Int32 indexFarthest = 0;

      // The scan includes firstPoint, whose distance is zero, and stops before lastPoint; on ties
      // the earliest index wins.
      for (Int32 index = firstPoint; index < lastPoint; index++)
      {
        Double distance = PerpendicularDistance(points[firstPoint], points[lastPoint], points[index]);
        if (distance > maxDistance)
        {
          maxDistance = distance;
          indexFarthest = index;
        }
      }

      // A point is kept only if it lies farther than the tolerance from the chord; otherwise every
      // point strictly between the two ends is dropped. Both halves use indexFarthest as a shared
      // end point.
      if (maxDistance > tolerance && indexFarthest != 0)
      {
        //Add the largest point that exceeds the tolerance
        pointIndexsToKeep.Add(indexFarthest);

        DouglasPeuckerReduction(points, firstPoint, indexFarthest, tolerance, ref pointIndexsToKeep);
        DouglasPeuckerReduction(points, indexFarthest, lastPoint, tolerance, ref pointIndexsToKeep);
      }
    }

    public Double PerpendicularDistance
    (Point3d Point1, Point3d Point2, Point3d Point)
    {
      //http://paulbourke.net/geometry/pointlineplane/

      double signedArea = 0.5 * (Point1.X * Point2.Y + Point2.X * Point.Y + Point.X * Point1.Y - Point2.X * Point1.Y - Point.X * Point2.Y - Point1.X * Point.Y);

      double triArea = System.Math.Abs(signedArea);

      double baseLen = System.Math.Sqrt(System.Math.Pow(Point1.X - Point2.X, 2) + System.Math.Pow(Point1.Y - Point2.Y, 2));

      double targetDist = triArea / baseLen * 2;

      return targetDist;

    }
    #endregion Line Simplification based on the implementation




    /// <summary>
    /// Provides an Icon for every component that will be visible in the User Interface.
    /// Icons need to be 24x24 pixels.
    /// </summary>
    protected override System.Drawing.Bitmap Icon
    {
      get
      {
        return global::AutozonerGH.Properties.Resources.simplifypolyline;
      }
    }

    public override GH_Exposure Exposure
    {
      get
      {
        return GH_Exposure.quinary | GH_Exposure.obscure;
      }
    }
    /// <summary>
    /// Gets the unique ID for this component. Do not change this ID after release.
    /// </summary>
    public override Guid ComponentGuid
    {
      get { return new Guid("{877DF784-61A9-4E93-A4CF-51D308B55877}"); }
    }
  }
}
