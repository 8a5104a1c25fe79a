/*
 * Cuts straight-skeleton edges of a footprint where their lines meet the edges of an inward offset
 * of that footprint. Every skeleton edge is paired with every offset edge, the crossing of the two
 * infinite lines in the XY plane is solved directly, and the skeleton edge is split there into two
 * two-point polylines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using ClipperLib;

namespace AutozonerGH
{
    class Intersection
    {
        private List<LineCurve> Candidates = new List<LineCurve>();

        #region Main Module

        public List<Polyline> BetweenSegments(List<Polyline> FootPrintPl)
        {
            List<Polyline> SkeletonPL = CallIxroVia.RunStraightSkeleton(FootPrintPl);
            // Square joins, miter limit 2. A negative delta of 6 shrinks counterclockwise outlines
            // inward; each shrunk outline is taken edge by edge.
            List<Polyline> OffsetPL = Offset.PerimeterOffsetting(2, -6, true, FootPrintPl)
                .SelectMany(Outline => Enumerable.Range(0, Outline.Count - 1).Select(i => new Polyline(new[] { Outline[i], Outline[i + 1] }))).ToList();

            List<Polyline> contourEdges = new List<Polyline>();
            foreach (Polyline skelPL in SkeletonPL)
            {
                double a_sk = skelPL.Last.Y - skelPL.First.Y;
                double b_sk = skelPL.Last.X - skelPL.First.X;
                // Each edge is written as a·x − b·y = c with a = Δy and b = Δx, which every point
                // on the line satisfies; e.g. (0,0)→(2,2) gives 2x − 2y = 0.
                double c_sk = a_sk * skelPL.First.X - b_sk * skelPL.First.Y;
                // Heights are compared exactly; a skeleton or offset edge whose ends differ in Z
                // throws and ends the whole call.
                if (skelPL.Last.Z == skelPL.First.Z)
                {
                    foreach (Polyline OffsetLine in OffsetPL)
                    {
                        if (OffsetLine.Last.Z == OffsetLine.First.Z)
                        {
                            double a_ofst = OffsetLine.Last.Y - OffsetLine.First.Y;
                            double b_ofst = OffsetLine.Last.X - OffsetLine.First.X;
                            double c_ofst = a_ofst * OffsetLine.First.X - b_ofst * OffsetLine.First.Y;
                            // Cramer's rule on the two line equations: with offset edge
                            // (0,1)→(4,1), i.e. −4y = −4, det = 2·4 − 0·2 = 8 and the point is
                            // ((4·0 − 2·(−4))/8, (0·0 − 2·(−4))/8) = (1, 1).
                            double det = a_sk * b_ofst - a_ofst * b_sk;
                            //Solving the Line Intersection Linear System
                            Point3d IntersectPoint = new Point3d();
                            IntersectPoint.X = (b_ofst * c_sk - b_sk * c_ofst) / det;
                            IntersectPoint.Y = (a_ofst * c_sk - a_sk * c_ofst) / det;
                            IntersectPoint.Z = OffsetLine.First.Z;
                            //SplitPolyline to only keep necessary edges
                            Polyline pl = new Polyline();
                            // The crossing is of infinite lines, so it may lie outside either
                            // edge; both halves are added for every offset edge, giving two
                            // polylines per skeleton-offset pair.
                            pl.Add(skelPL.First);
                            pl.Add(IntersectPoint);
                            contourEdges.Add(pl);
                            Polyline pl2 = new Polyline();
                            pl2.Add(IntersectPoint);
                            pl2.Add(skelPL.Last);
                            contourEdges.Add(pl2);
                            
                        }
                        else
                        {
                            throw new SystemException("LINES ARE NOT PLANAR.");
                        }
                    }
                }
                else
                {
                    throw new SystemException("LINES ARE NOT PLANAR.");

                }
            }
            return contourEdges;
        }

        #endregion
    }
}
