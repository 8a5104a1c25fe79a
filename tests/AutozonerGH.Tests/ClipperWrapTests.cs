/*
 * Checks ClipperWrap offsetting and difference on small closed polylines, and checks that
 * AutozonerComponent warns without raising an error when it has no input.
 */
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Rhino.Geometry;
using Xunit;
using static AutozonerGH.Tests.Shapes;

namespace AutozonerGH.Tests
{
    public class ClipperWrapTests
    {
        [Fact]
        public void ShrinkingAnLKeepsItsInnerCornerSharp()
        {
            Polyline l = Closed(0, 0, 40, 0, 40, 20, 20, 20, 20, 40, 0, 40);

            // The 40-wide L is shrunk by 5. Its reflex corner at (20,20) moves to (15,15) as one
            // point, with no rounding points added.
            List<Polyline> result = ClipperWrap.Offsetting(-5, -5, false, new List<Polyline> { l });

            Assert.Single(result);
            // Skip(1) drops the first point, which the closed result repeats as its last. Sorting
            // makes the test independent of start point and direction.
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
            // 10 × 10 minus the 5 × 5 overlap gives 75.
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
