/*
 * Tests AStar walks over a CurvesTopology built from line curves. Each test builds a topology with
 * a tolerance of 0.001 and looks up the start and end vertices by their coordinates. It gives
 * AStar each curve's straight start-to-end length, in curve order, and checks the path, the node,
 * edge and direction arrays and the length that Cross returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;
using Xunit;

namespace AutozonerGH.Tests
{
    public class AStarTests
    {
        private static readonly Point3d Origin = new Point3d(0, 0, 0);
        private static readonly Point3d Corner = new Point3d(2, 2, 0);

        // Unit lines between neighbouring points of a 3 by 3 grid, the vertical ones drawn downwards.
        private static List<Curve> Grid(params Curve[] extra)
        {
            // Extra lines come first, so a line passed in gets edge index 0, which
            // DiagonalLineIsTheShortcut relies on; the loops then add 3 × 2 horizontal and 3 × 2
            // vertical lines, 12 in all.
            List<Curve> lines = new List<Curve>(extra);
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 2; j++)
                {
                    lines.Add(new LineCurve(new Point3d(j, i, 0), new Point3d(j + 1, i, 0)));
                    lines.Add(new LineCurve(new Point3d(i, j + 1, 0), new Point3d(i, j, 0)));
                }
            }
            return lines;
        }

        private static Curve Walk(List<Curve> lines, Point3d from, Point3d to, out CurvesTopology top, out int[] nodes, out int[] edges, out bool[] eDirs, out double length)
        {
            top = new CurvesTopology(lines, 0.001);
            // IndexOf compares points exactly, so the points given to Walk must be grid points, or
            // the index becomes -1.
            List<Point3d> vertices = Enumerable.Range(0, top.VertexLength).Select(top.VertexAt).ToList();
            AStar aStar = new AStar(top, lines.Select(c => c.PointAtStart.DistanceTo(c.PointAtEnd)).ToList());
            return aStar.Cross(vertices.IndexOf(from), vertices.IndexOf(to), out nodes, out edges, out eDirs, out length);
        }

        [Fact]
        public void GridWalkFromCornerToCornerTakesFourUnitLines()
        {
            Curve path = Walk(Grid(), Origin, Corner, out var top, out var nodes, out var edges, out _, out double length);

            // A 4-unit Manhattan walk from (0,0) to (2,2) passes through 5 vertices along 4 unit
            // edges.
            Assert.Equal(5, nodes.Length);
            Assert.Equal(4, edges.Length);
            Assert.Equal(4, length, 9);
            Assert.Equal(Origin, path.PointAtStart);
            Assert.Equal(Corner, path.PointAtEnd);
            Assert.True(path.TryGetPolyline(out Polyline polyline));
            // The path's polyline must visit the returned node vertices in the same order.
            Assert.Equal(nodes.Select(top.VertexAt), polyline);
        }

        [Fact]
        public void DiagonalLineIsTheShortcut()
        {
            Curve path = Walk(Grid(new LineCurve(Corner, Origin)), Origin, Corner, out _, out _, out var edges, out var eDirs, out double length);

            // The diagonal is about 2.83 long, against 4 by the grid. It is drawn from Corner to
            // Origin, so walking it from Origin gives a false direction flag.
            Assert.Equal(new[] { 0 }, edges);
            Assert.Equal(new[] { false }, eDirs);
            Assert.Equal(2.83, length, 2);
            Assert.Equal(Origin, path.PointAtStart);
            Assert.Equal(Corner, path.PointAtEnd);
        }

        [Fact]
        public void UnjoinedVerticesHaveNoWalkAndOutsideIndicesThrow()
        {
            Point3d far = new Point3d(5, 5, 0);
            // The far segment touches no grid line, so no walk can reach (5,5).
            Curve path = Walk(Grid(new LineCurve(far, new Point3d(6, 5, 0))), Origin, far, out var top, out var nodes, out _, out _, out double length);

            Assert.Null(path);
            Assert.Null(nodes);
            Assert.True(double.IsNaN(length));
            // All edge lengths are zero here; only the range check on the vertex index is tested.
            // VertexLength is one past the last valid index, so the test expects "to" as
            // ParamName.
            AStar aStar = new AStar(top, new double[top.EdgeLength]);
            Assert.Equal("to", Assert.Throws<ArgumentOutOfRangeException>(() => aStar.Cross(0, top.VertexLength, out _, out _, out _, out _)).ParamName);
        }
    }
}
