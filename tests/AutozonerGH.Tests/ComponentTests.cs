/*
 * Runs the Grasshopper components on small outlines through Shapes.Run and checks their polyline
 * outputs by area, point count and coordinates. The outputs are read by index: for
 * AutozonerComponent, 0 is the outline, 1 the band pieces, 2 the offset curves and 3 the regions;
 * for RoofComponent, 1 holds the flat regions and 2 the lifted roof faces.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;
using Xunit;
using static AutozonerGH.Tests.Shapes;

namespace AutozonerGH.Tests
{
    public class ComponentTests
    {
        private static readonly Curve Rectangle = new PolylineCurve(Closed(0, 0, 30, 0, 30, 20, 0, 20));

        private static List<string> Points(Polyline polyline)
        {
            // Distinct removes the repeated closing point. Ordinal sorting makes the comparison
            // ignore start point and direction.
            return polyline.Distinct().Select(p => p.X + "," + p.Y + "," + p.Z).OrderBy(p => p, StringComparer.Ordinal).ToList();
        }

        [Fact]
        public void AutozonerZonesARectangle()
        {
            List<List<Polyline>> outputs = Run(new AutozonerComponent(), new object[] { Rectangle }, new object[] { 5.0 });

            // A positive area of 30 × 20 = 600 means the outline comes out counterclockwise.
            Assert.Equal(600, Area(outputs[0].Single()), 6);
            // Two triangles of 4 points and two trapezoids of 5 points, closing point included.
            // The trapezoids share the ridge from (10,10) to (20,10).
            Assert.Equal(new[] { 4, 4, 5, 5 }, outputs[3].Select(r => r.Count).OrderBy(c => c));
            Assert.Equal(600, outputs[3].Sum(Area), 6);
            Assert.All(outputs[3].Where(r => r.Count == 5), r => Assert.Contains(new Point3d(10, 10, 0), r));
            Assert.All(outputs[3].Where(r => r.Count == 5), r => Assert.Contains(new Point3d(20, 10, 0), r));
            // Shrinking by 5 turns the 30 × 20 rectangle into the 20 × 10 rectangle from (5,5) to
            // (25,15).
            Assert.Equal(Points(Closed(5, 5, 25, 5, 25, 15, 5, 15)), Points(outputs[2].Single()));
            Assert.Equal(4, outputs[1].Count);
            // The band between the outline and the offset is 600 − 200 = 400, cut into four
            // pieces.
            Assert.Equal(400, outputs[1].Sum(Area), 6);
        }

        [Fact]
        public void AutozonerKeepsTheRingAroundAHole()
        {
            Curve outer = new PolylineCurve(Closed(0, 0, 30, 0, 30, 30, 0, 30));
            Curve hole = new PolylineCurve(Closed(10, 10, 10, 20, 20, 20, 20, 10));
            List<List<Polyline>> outputs = Run(new AutozonerComponent(), new object[] { outer, hole }, new object[] { 3.0 });

            Assert.Equal(8, outputs[3].Count);
            // 30 × 30 minus the 10 × 10 hole leaves 800.
            Assert.Equal(800, outputs[3].Sum(Area), 6);
            // Offset by 3, the outer boundary becomes 24 × 24 = 576. The hole grows to 16 × 16 =
            // 256 and keeps a negative sign, which shows it runs clockwise.
            Assert.Equal(new[] { -256.0, 576 }, outputs[2].Select(Area).OrderBy(a => a));
            Assert.Equal(8, outputs[1].Count);
            // The band pieces hold 800 − (576 − 256) = 480.
            Assert.Equal(480, outputs[1].Sum(Area), 6);
        }

        [Fact]
        public void AutozonerTrimsASharpCorner()
        {
            Curve triangle = new PolylineCurve(Closed(0, 0, 10, 0, 0, 1));
            List<List<Polyline>> outputs = Run(new AutozonerComponent(), new object[] { triangle }, new object[] { 0.1 });

            Polyline outline = outputs[0].Single();
            Assert.DoesNotContain(new Point3d(10, 0, 0), outline);
            // The acute tip at (10,0) is replaced by a point 0.2 short of it.
            Assert.Contains(new Point3d(9.8, 0, 0), outline);
            Assert.Equal(4, outputs[3].Count);
        }

        [Fact]
        public void RoofLiftsTheRidgeToTheRoofHeight()
        {
            // Only the outline is given. The expected ridge height of 3 below is what the
            // component produces without a height input.
            List<List<Polyline>> outputs = Run(new RoofComponent(), new object[] { Rectangle });

            Assert.Equal(Points(Closed(0, 0, 30, 0, 30, 20, 0, 20)), Points(outputs[0].Single()));
            Assert.Equal(4, outputs[1].Count);
            Assert.All(outputs[1].SelectMany(r => r), p => Assert.Equal(0, p.Z));
            // Each roof face keeps the point count of the flat region it comes from.
            Assert.Equal(outputs[1].Select(r => r.Count), outputs[2].Select(r => r.Count));
            List<string> roof = outputs[2].SelectMany(Points).Distinct().OrderBy(p => p, StringComparer.Ordinal).ToList();
            Assert.Equal(Points(Closed(0, 0, 30, 0, 30, 20, 0, 20)).Concat(new[] { "10,10,3", "20,10,3" }).OrderBy(p => p, StringComparer.Ordinal), roof);

            outputs = Run(new RoofComponent(), new object[] { Rectangle }, new object[] { 6.0 });
            // With a height of 6, the ridge rises to 6.
            Assert.Equal(6, outputs[2].SelectMany(r => r).Max(p => p.Z));
        }

        [Fact]
        public void SimplifyPolylineKeepsThePointsBeyondTheTolerance()
        {
            Curve wave = new PolylineCurve(new[] { 0, 5, 10, 15, 20, 25, 30 }.Zip(new[] { 0, 0.3, 0, 2, 0, 0.1, 0 }, (x, y) => new Point3d(x, y, 0)));
            List<List<Polyline>> outputs = Run(new SimplifyPolylineComponent(), new object[] { wave }, new object[] { 0.5 });

            // A Douglas–Peucker pass with 0.5 gives exactly this list. (15,2) lies 2 off the chord
            // from (0,0) to (30,0). (10,0) and (20,0) then lie about 1.32 off the chords to
            // (15,2). The 0.3 and 0.1 bumps stay under the tolerance.
            Assert.Equal(new[] { new Point3d(0, 0, 0), new Point3d(10, 0, 0), new Point3d(15, 2, 0), new Point3d(20, 0, 0), new Point3d(30, 0, 0) }, outputs[0].Single());

            // The component is built by hand here because Run asserts that no error was raised.
            var component = new SimplifyPolylineComponent();
            component.Params.Input[0].AddVolatileDataList(new GH_Path(0), new object[] { wave });
            component.Params.Input[1].AddVolatileDataList(new GH_Path(0), new object[] { 0.0 });
            component.ComputeData();
            Assert.Equal(new[] { "Invalid tolerance" }, component.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            Assert.Empty(component.Params.Output[0].VolatileData);
        }
    }
}
