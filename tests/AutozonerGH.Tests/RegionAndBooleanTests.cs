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
            List<Polyline> lines = new List<Polyline> { Line(0, 0, 1, 0), Line(0, 0, 0, 1), Line(1, 0, 2, 0) };

            List<List<LineCurve>> regions = new ExeRegionFinder().ExeFinder(lines);

            Assert.Equal(3, regions.Count);
            Assert.Equal(new[] { "0,0 1,0", "0,0 0,1", "1,0 2,0" },
                regions.Select(r => string.Join(";", r.Select(c => c.PointAtStart.X + "," + c.PointAtStart.Y + " " + c.PointAtEnd.X + "," + c.PointAtEnd.Y))));
        }

        [Fact]
        public void PolyBooleanDifferenceReturnsTheRemainder()
        {
            List<IntPoint> a = new List<IntPoint> { new IntPoint(0, 0), new IntPoint(10, 0), new IntPoint(10, 10), new IntPoint(0, 10) };
            List<IntPoint> b = new List<IntPoint> { new IntPoint(5, 5), new IntPoint(15, 5), new IntPoint(15, 15), new IntPoint(5, 15) };

            List<List<IntPoint>> result = new PolyBoolean().Difference(new List<List<IntPoint>> { a }, new List<List<IntPoint>> { b });

            List<IntPoint> polygon = Assert.Single(result);
            double twice = polygon.Select((p, i) => (double)p.X * polygon[(i + 1) % polygon.Count].Y - (double)polygon[(i + 1) % polygon.Count].X * p.Y).Sum();
            Assert.Equal(75, System.Math.Abs(twice / 2));
        }
    }
}
