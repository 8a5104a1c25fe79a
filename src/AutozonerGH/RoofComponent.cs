/*
 * Grasshopper component that turns floor plan curves into a straight-skeleton roof. SolveInstance
 * flattens each curve that is a polyline to Z = 0, runs the straight skeleton on those outlines,
 * keeps skeleton edges whose midpoints fall inside the plan, groups them into regions with
 * Utilities.AllSkeletonRegions and lifts them with Utilities.RoofSkelHeight using the roof height.
 * The flattened outlines, the regions and the roof go to the three outputs in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Geometry;

namespace AutozonerGH
{
    public class RoofComponent : GH_Component
    {
        /// <summary>
        /// Arguments are the display name, nickname and description, then the toolbar category and
        /// subcategory.
        /// </summary>
        public RoofComponent()
          : base("Roof Generator", "Roof", "Computes Straight-Skeleton based roof", "ClimateStudio", "Energy.Setup")
        { }
        /// <summary>
        /// Registers all the input parameters for this component.
        /// </summary>
        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddCurveParameter("Floor plan outlines", "Curves", "Input curves...", GH_ParamAccess.list);
            // The height is optional with a default of 3, so an unconnected input still supplies a
            // value.
            pManager.AddNumberParameter("Roof Height", "Rh", "Maximum Roof height", GH_ParamAccess.item,3);
            pManager[1].Optional= true;
        }

        /// <summary>
        /// Registers all the output parameters for this component.
        /// </summary>
        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.Register_GenericParam("Polylines", "Pl", "Polylines");
            pManager.Register_GenericParam("Skeleton", "Skel", "Skeleton");
            pManager.Register_GenericParam("Roof", "Roof", "Roof");
        }

        /// <summary>
        /// This is the method that actually does the work.
        /// </summary>
        protected override void SolveInstance(IGH_DataAccess DA)
        {
            List<Curve> FootprintCurve = new List<Curve>();
            List<Polyline> FootPrintPl = new List<Polyline>();
            // If the curve list cannot be read, the component warns and returns without setting
            // any output.
            if (!DA.GetDataList(0, FootprintCurve))
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning, "Invalid Input");
                return;
            }

            double roofHeight = 0;
            // If no height is read, roofHeight stays 0.
            if(!DA.GetData(1, ref roofHeight))
            {

            }

            foreach (Curve c in FootprintCurve)
            {
                var pl = new Polyline();
                // Curves that are not polylines are skipped here, yet the containment test below
                // still uses every input curve.
                if (c.TryGetPolyline(out pl))
                {
                    pl.SetAllZ(0);
                    FootPrintPl.Add(pl);
                }
            }
            List<Polyline> SkeletonPL = CallIxroVia.RunStraightSkeleton(FootPrintPl);
            ////Cutting and deleting unwanted polylines
            List<Polyline> ValidatedSkel = new List<Polyline>();
            foreach (Polyline skelPL in SkeletonPL)
            {
                // Polyline parameters count segments, so 0.5 is the middle of the first segment,
                // which for a two-point skeleton edge is its midpoint.
                Point3d midpoint = skelPL.PointAt(0.5); //get the middle point for every lines
                Plane CompPlane = new Plane(midpoint, Vector3d.ZAxis);
                int Containing = 0;
                foreach (Curve curve in FootprintCurve)
                {
                    // An edge is kept once when its midpoint is inside or on an odd number of
                    // outlines, within the active document's absolute tolerance, so edges in holes
                    // are left out.
                    var pc = curve.Contains(midpoint, CompPlane, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance);
                    if (pc == PointContainment.Inside ||
                    pc == PointContainment.Coincident)
                    {
                       Containing++;
                                    }
                                    
                }
                // E.g. a midpoint inside the exterior outline and inside one hole counts 2 and is
                // dropped; inside the exterior only it counts 1 and is kept.
                if (Containing % 2 == 1) ValidatedSkel.Add(skelPL);
                   
            }
            
            // Only the filtered edges, the flattened outlines and the document tolerance reach
            // region building; the original curves do not.
            List<Polyline> AllRegions = Utilities.AllSkeletonRegions(ValidatedSkel, FootPrintPl, DocumentTolerance());
            List<Polyline> Roof = Utilities.RoofSkelHeight(AllRegions, FootPrintPl, roofHeight);

            DA.SetDataList(0, FootPrintPl);
            // The output registered as Skeleton receives the regions, not the raw skeleton edges.
            DA.SetDataList(1, AllRegions);
            DA.SetDataList(2, Roof);
            
        }

        protected override System.Drawing.Bitmap Icon
        {
            get
            {
                return Properties.Resources.AS_Sskel;
            }
        }
       
        public override GH_Exposure Exposure
        {
            get { return GH_Exposure.quinary | GH_Exposure.obscure; }
        }
        public override Guid ComponentGuid
        {
            // Grasshopper identifies the component in saved definitions by this GUID, so it must
            // not change.
            get { return new Guid("{E28F86FE-C295-45BB-8136-640B913C2B6D}"); }
        }
    }
}
