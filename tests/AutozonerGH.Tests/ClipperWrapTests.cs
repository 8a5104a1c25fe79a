using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;

namespace AutozonerGH.Tests
{
    public class ClipperWrapTests
    {
        private static Polyline Closed(params double[] xy)
        {
            Polyline polyline = new Polyline();
            for (int i = 0; i < xy.Length; i += 2)
            {
                polyline.Add(new Point3d(xy[i], xy[i + 1], 0));
            }
            polyline.Add(polyline[0]);
            return polyline;
        }

        private static double Area(Polyline polyline)
        {
            double twice = 0;
            for (int i = 0; i + 1 < polyline.Count; i++)
            {
                twice += polyline[i].X * polyline[i + 1].Y - polyline[i + 1].X * polyline[i].Y;
            }
            return twice / 2;
        }

        [Fact]
        public void ShrinkingAnLKeepsItsInnerCornerSharp()
        {
            Polyline l = Closed(0, 0, 40, 0, 40, 20, 20, 20, 20, 40, 0, 40);

            List<Polyline> result = ClipperWrap.Offsetting(-5, -5, false, new List<Polyline> { l });

            Assert.Single(result);
            List<string> corners = result[0].Skip(1).Select(p => p.X + "," + p.Y).OrderBy(s => s).ToList();
            List<string> expected = new[] { "5,5", "35,5", "35,15", "15,15", "15,35", "5,35" }.OrderBy(s => s).ToList();
            Assert.Equal(expected, corners);
        }

        [Fact]
        public void DifferenceOfOverlappingSquaresLeavesAnLOfArea75()
        {
            Polyline a = Closed(0, 0, 10, 0, 10, 10, 0, 10);
            Polyline b = Closed(5, 5, 15, 5, 15, 15, 5, 15);

            List<Polyline> result = ClipperWrap.Difference(new List<Polyline> { a }, new List<Polyline> { b });

            Assert.Single(result);
            Assert.Equal(75, Area(result[0]), 6);
        }

        [Fact]
        public void ComponentWithoutOutlinesWarnsInvalidInput()
        {
            AutozonerComponent component = new AutozonerComponent();

            component.ComputeData();

            Assert.Contains("Invalid Input", component.RuntimeMessages(GH_RuntimeMessageLevel.Warning));
            Assert.Empty(component.RuntimeMessages(GH_RuntimeMessageLevel.Error));
        }
    }
}
