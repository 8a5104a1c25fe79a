/*
 * For each footprint polyline, gathers the chords of all polylines that share its start point,
 * each oriented to leave that point, then walks from the polyline's own chord to the candidate at
 * the smallest angle and repeats from each pick. Candidates and Regions are instance fields shared
 * by the methods, so FindCandidate must fill Candidates before MinAngleDetect reads it, and each
 * search in ExeFinder replaces both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace AutozonerGH
{
    public class ExeRegionFinder
    {
        #region members

        /// <summary>
        /// ExeFinder starts both lists anew for every polyline's search.
        /// </summary>
        List<LineCurve> Candidates = new List<LineCurve>();
        List<LineCurve> Regions = new List<LineCurve>();
        #endregion
        #region Main Methods

        /// <summary>
        /// Returns one list per input polyline, in input order, holding the chords picked by the
        /// angle walk for that polyline.
        /// </summary>
        public List<List<LineCurve>> ExeFinder(List<Polyline> FootPrint)
        {
            List<List<LineCurve>> RegionRepository = new List<List<LineCurve>>();
            foreach (Polyline pl in FootPrint)
            {
                Candidates = new List<LineCurve>();
                Regions = new List<LineCurve>();
                FindCandidate(pl, FootPrint);
                LineCurve lc = TypeShift(pl);
                MinAngleDetect(lc, ref Regions);
                // Regions is replaced rather than cleared before each search, so every stored list
                // is a separate object that later searches do not change.
                RegionRepository.Add(Regions);
            }
            return RegionRepository;
        }
        #endregion

        #region Sub Methods

        /// <summary>
        /// Find the first or last connected polyline.
        /// </summary>
        public List<LineCurve> FindCandidate(Polyline SelectedLine, List<Polyline> LinesGroup)
        {
            // The polyline being searched is also in LinesGroup, so its own chord always matches
            // First-First and Candidates is never empty when called from ExeFinder.
            foreach (Polyline pl in LinesGroup)
            {
                Point3d start = SelectedLine.First;
                // Point3d equality is exact, so endpoints that differ by any rounding are not
                // joined; a match on First keeps the polyline's direction, a match on Last
                // reverses it, so every candidate begins at the shared point.
                if (pl.First == start) //First-First
                {
                    Candidates.Add(new LineCurve(pl.First, pl.Last));
                }
                if (pl.Last == start) //Last-First
                {
                    Candidates.Add(new LineCurve(pl.Last, pl.First));
                }
            }
            return Candidates;
        }

        /// <summary>
        /// Convert Polyline class to LineCurve class
        /// </summary>
        public LineCurve TypeShift(Polyline InputPL)
        {
            LineCurve lc = new LineCurve();
            lc.SetStartPoint(InputPL.First);
            lc.SetEndPoint(InputPL.Last);
            return lc;
        }

        /// <summary>
        /// Find angle between two LineCurves
        /// </summary>
        public double VectorAngle(LineCurve L0, LineCurve L1)
        {
            Vector3d V0 = new Vector3d(
                L0.PointAtEnd.X - L0.PointAtStart.X,
                L0.PointAtEnd.Y - L0.PointAtStart.Y,
                L0.PointAtEnd.Z - L0.PointAtStart.Z);
            Vector3d V1 = new Vector3d(L1.PointAtEnd.X - L1.PointAtStart.X,
                L1.PointAtEnd.Y - L1.PointAtStart.Y,
                L1.PointAtEnd.Z - L1.PointAtStart.Z);
            // Vector3d.VectorAngle gives the unsigned angle in radians from 0 to π, so left and
            // right turns of equal size score the same; e.g. (1,0,0) against (0,1,0) gives π/2.
            return Vector3d.VectorAngle(V0, V1);
        }

        /// <summary>
        /// Find the lines with smallest angle to the selected line.
        /// </summary>
        public void MinAngleDetect(LineCurve SelectedLine, ref List<LineCurve> Regions)
        {
            // Angles are used as keys; of two candidates at exactly the same angle the later is kept.
            var AngContainer = new Dictionary<double, LineCurve>();
            List<double> angList = new List<double>();

            foreach (LineCurve lc in Candidates)
            {
                double angle = VectorAngle(SelectedLine, lc);
                angList.Add(angle);
                AngContainer[angle] = lc;
            }
            // Min throws on an empty list, so Candidates must be filled before this runs.
            double minAngle = angList.Min();
            LineCurve MinAngleLine = AngContainer[minAngle];
            // The walk continues from each picked line and ends only when the line at the minimum
            // angle is the line that was passed in.
            if (MinAngleLine != SelectedLine)
            {
                Regions.Add(MinAngleLine);
                MinAngleDetect(MinAngleLine, ref Regions);
            }
            
        }
        #endregion
    }
}
