/*
 * Splits floor-plan outlines into perimeter and core zones. SolveInstance sorts the input curves
 * into outer boundaries and holes by orientation, cleans the polyline ones with
 * Utilities.RemoveSharpCorners and passes them to CallIxroVia for a straight skeleton. Skeleton
 * edges whose midpoints fall inside an outer curve and outside every hole go to
 * Utilities.AllSkeletonRegions, and ClipperWrap shrinks the outlines by the offset. Subtracting
 * the shrunken outlines from each region gives the perimeter pieces, and the shrunken outlines
 * themselves are the core.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;

namespace AutozonerGH
{
    public class AutozonerComponent : GH_Component
    {
        public AutozonerComponent()
          : base("Autozoner", "Az", "Computes ASHRAE thermal zones based on 2D polygons", "ClimateStudio", "Energy.Setup")
        {
        }

        protected override void RegisterInputParams(GH_Component.GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Floor plan outlines", "Curves", "Input curves should be in clockwise orientation, counterclockwise orientation for holes", GH_ParamAccess.list);
            // Default offset is 6; SolveInstance turns any positive value negative before use.
            pManager.AddNumberParameter("Offset", "Offset", "Offset", GH_ParamAccess.item, 6);
        }
        protected override void RegisterOutputParams(GH_Component.GH_OutputParamManager pManager)
        {
            // SolveInstance fills outputs by index: 0 is the outlines after a Clipper round trip,
            // 1 the perimeter pieces, 2 the offset core and 3 the skeleton regions.
            pManager.Register_GenericParam("Outline", "Ol", "Outline Polylines");
            pManager.Register_GenericParam("Perimeter Polylines", "PPl", "Perimeter Polylines");
            pManager.Register_GenericParam("Core Polylines", "CPl", "Core Polylines");
            pManager.Register_GenericParam("Skeleton Polylines", "Skl", "Skeleton Polylines");

        }
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> Outlines = new List<Curve>();
            List<Curve> InPlanCurves = new List<Curve>();
            List<Curve> OutPlanCurves = new List<Curve>();
            double Offset = -6;
            

            if (!DA.GetDataList(0, Outlines))
            {
                this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid Input");
                return;
            };
            if (!DA.GetData(1, ref Offset))
            {
                return;
            };
            // Forcing a non-positive sign makes 6 and -6 equivalent, since both reach
            // ClipperWrap.Offsetting as -6.
            if (Offset > 0) Offset *= -1;

            List<Polyline> SimpleOutlines = new List<Polyline>();
            Polyline TempPolyline;

            foreach (Curve single in Outlines)
            {
                // Orientation is judged looking along negative Z. Open curves report neither
                // orientation and join neither list, but they can still reach SimpleOutlines
                // below.
                CurveOrientation orientation = single.ClosedCurveOrientation(-Vector3d.ZAxis);
                if (orientation == CurveOrientation.Clockwise) OutPlanCurves.Add(single);
                if (orientation == CurveOrientation.CounterClockwise) InPlanCurves.Add(single);

                // Only curves that convert exactly to a polyline are zoned. The corner-cleanup
                // result, not the raw curve, feeds the skeleton, the offset and the outline
                // output.
                if (single.TryGetPolyline(out TempPolyline))
                {
                    SimpleOutlines.Add(Utilities.RemoveSharpCorners(TempPolyline, 0.8, 0.2));
                }
                else
                {
                    this.AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,"Ignoring non-Polyline curves");
                }
            }

            List<Polyline> Skeleton = CallIxroVia.RunStraightSkeleton(SimpleOutlines);
            List<Polyline> tempPolys = new List<Polyline>();

            foreach (var p in Skeleton)
            {
                // The midpoint decides for the whole edge. An edge is kept when its midpoint lies
                // on or inside at least one outer curve and on or inside no hole, tested against
                // the raw curves rather than the cleaned polylines.
                Point3d mid = p.PointAt(0.5);
                Plane pln = new Plane(mid, Vector3d.ZAxis);
                bool IsInside = false;
                bool IsInsideHole = false;
                foreach (Curve outside in OutPlanCurves)
                {
                    PointContainment Containment = outside.Contains(mid, pln, Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                    if (Containment == PointContainment.Inside | Containment == PointContainment.Coincident)
                    {
                        IsInside = true;
                    }
                }
                foreach (Curve In in InPlanCurves)
                {
                    PointContainment Containment = In.Contains(mid, pln, Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                    if (Containment == PointContainment.Inside | Containment == PointContainment.Coincident)
                    {
                        IsInsideHole = true;
                    }
                }

                if (!IsInsideHole & IsInside) tempPolys.Add(p);
            }

            List<Polyline> Allbounds = Utilities.AllSkeletonRegions(tempPolys, SimpleOutlines, GH_Component.DocumentTolerance());

            List<Polyline> Offsets = ClipperWrap.Offsetting(Offset, Offset, false, SimpleOutlines);


            // Each skeleton region is clipped separately against all offset polygons, so only its
            // part outside the core is returned as perimeter.
            List<Polyline> DifferenceOne = ClipperWrap.DifferenceOneByOne(Allbounds, Offsets);

            // Round-trips the cleaned outlines through Clipper's integer grid, snapping them to
            // 1/10000 units and to the first outline's Z.
            List<Polyline> sides = ClipperWrap.InOut(SimpleOutlines);

            DA.SetDataList(0, sides);
            DA.SetDataList(1, DifferenceOne);
            DA.SetDataList(2, Offsets);
            DA.SetDataList(3, Allbounds);
        }
        

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return global::AutozonerGH.Properties.Resources.AS_autozoning;
            }
        }
        public override GH_Exposure Exposure
        {
            get
            {
                return GH_Exposure.quinary;
            }
        }

        public override Guid ComponentGuid
        {
            get { return new Guid("{B9DB5813-3D9A-4FA8-88E5-E26E03B3014E}"); }
        }
    }
}
