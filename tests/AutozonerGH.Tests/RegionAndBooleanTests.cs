/*
 * Tests region finding, the splitting of skeleton edges at offset edges, inside/outside sorting of
 * offset curves and integer polygon difference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ClipperLib;
using Rhino.Geometry;
using Xunit;

namespace AutozonerGH.Tests
{
    public class RegionAndBooleanTests
    {
        private static Polyline Line(double x0, double y0, double x1, double y1)
        {
            return new Polyline(new[] { new Point3d(x0, y0, 0), new Point3d(x1, y1, 0) });
        }

        [Fact]
        public void ExeFinderSearchesEveryPolylineOnItsOwn()
        {
            // (0,1) and (0,-1) lie at the same angle from the first line.
            List<Polyline> lines = new List<Polyline> { Line(0, 0, 1, 0), Line(0, 0, 0, 1), Line(1, 0, 2, 0), Line(0, 0, 0, -1) };

            List<List<LineCurve>> regions = new ExeRegionFinder().ExeFinder(lines);

            // Each input polyline, even those sharing (0,0), yields its own one-line region, with
            // its ends in input order.
            Assert.Equal(4, regions.Count);
            Assert.Equal(new[] { "0,0 1,0", "0,0 0,1", "1,0 2,0", "0,0 0,-1" },
                regions.Select(r => string.Join(";", r.Select(c => c.PointAtStart.X + "," + c.PointAtStart.Y + " " + c.PointAtEnd.X + "," + c.PointAtEnd.Y))));
        }

        [Fact]
        public void IntersectionSplitsSkeletonEdgesWhereTheyMeetTheOffsetEdges()
        {
            // The square's skeleton is its two diagonals to the centre; shrunk by 6, it leaves the
            // square (6,6)-(14,14).
            List<Polyline> pieces = new Intersection().BetweenSegments(new List<Polyline> { Shapes.Closed(0, 0, 20, 0, 20, 20, 0, 20) });

            // Every piece is a two-point segment.
            Assert.Equal(2 * 4 * 4, pieces.Count);
            Assert.All(pieces, p => Assert.Equal(2, p.Count));
            // The second points of the even-indexed pieces are exactly the offset square's four
            // corners. Rounding to 6 places removes floating-point noise.
            Assert.Equal(new[] { "14,14", "14,6", "6,14", "6,6" },
                pieces.Select(p => Math.Round(p[1].X, 6) + "," + Math.Round(p[1].Y, 6)).Where((k, i) => i % 2 == 0).Distinct().OrderBy(k => k, StringComparer.Ordinal));
        }

        [Fact]
        public void SplitOffsetSortsOutlinesByTheirFirstPoint()
        {
            // The square's edges, each starting at a corner; a ray to the upper right from (4,5)
            // crosses one edge, from (-5,2) two and from (25,5) none.
            List<Polyline> edges = new List<Polyline> { Line(0, 0, 10, 0), Line(10, 0, 10, 10), Line(10, 10, 0, 10), Line(0, 10, 0, 0) };
            Polyline inside = Line(4, 5, 6, 5), left = Line(-5, 2, -5, 3), right = Line(25, 5, 26, 5);
            List<Polyline> outOffset = new List<Polyline>(), inOffset = new List<Polyline>();

            // Only each polyline's first point is tested. An odd number of crossings sends it to
            // inOffset and an even number, zero included, to outOffset, in input order.
            splitOffset.splitOffsetCurves(new List<Polyline> { inside, left, right }, edges, ref outOffset, ref inOffset);

            Assert.Equal(new[] { inside }, inOffset);
            Assert.Equal(new[] { left, right }, outOffset);
        }

        [Fact]
        public void PolyBooleanDifferenceReturnsTheRemainder()
        {
            List<IntPoint> a = new List<IntPoint> { new IntPoint(0, 0), new IntPoint(10, 0), new IntPoint(10, 10), new IntPoint(0, 10) };
            List<IntPoint> b = new List<IntPoint> { new IntPoint(5, 5), new IntPoint(15, 5), new IntPoint(15, 15), new IntPoint(5, 15) };

            List<List<IntPoint>> result = new PolyBoolean().Difference(new List<List<IntPoint>> { a }, new List<List<IntPoint>> { b });

            List<IntPoint> polygon = Assert.Single(result);
            // The shoelace sum is taken in double, so large IntPoint coordinates do not overflow
            // while being multiplied.
            double twice = polygon.Select((p, i) => (double)p.X * polygon[(i + 1) % polygon.Count].Y - (double)polygon[(i + 1) % polygon.Count].X * p.Y).Sum();
            // The absolute value is used because the test does not fix the orientation of the
            // result. 10 × 10 minus the 5 × 5 overlap gives 75.
            Assert.Equal(75, System.Math.Abs(twice / 2));
        }
    }
}
