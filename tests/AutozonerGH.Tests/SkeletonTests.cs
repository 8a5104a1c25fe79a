/*
 * Tests a straight-skeleton and motorcycle-graph library through its public calls. Outlines given
 * as flat x,y coordinate arrays are built into graphs by the shared Shapes helpers. The skeleton
 * tests compute a skeleton or an offset curve and compare its edges, as sorted "x,y x,y" strings,
 * with arcs derived by hand. The motorcycle tests call initialize and then compute, then check
 * each motorcycle's trace end, target, crash time and crash kind. Logged captures the library's
 * standard-error logging, so that printed statistics and the absence of warnings can be asserted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ixrovia;
using Xunit;
using static AutozonerGH.Tests.Shapes;

namespace AutozonerGH.Tests
{
    public class SkeletonTests
    {
        /// <summary>
        /// Outlines as x,y pairs: a 10 by 10 square, and an L whose one reflex corner is at (12,8).
        /// </summary>
        private static readonly double[] Square = { 0, 0, 10, 0, 10, 10, 0, 10 };
        private static readonly double[] L = { 0, 0, 30, 0, 30, 8, 12, 8, 12, 30, 0, 30 };

        // The skeleton's arcs whose midpoints lie in the box (0,0)-(30,30).
        private static List<string> Arcs(params double[][] outlines)
        {
            // Passing true builds each outline as a closed ring, as the first test shows for the
            // square.
            var skeleton = new StraightSkeleton(Graph(true, outlines));
            skeleton.compute();
            KineticSLGraph g = skeleton.getStraightSkeleton();
            var inside = new KineticSLGraph();
            foreach (uint e in g.getEdgeSet())
            {
                Vector a = g.getVertexPos(g.getEdge(e).s), b = g.getVertexPos(g.getEdge(e).d), m = 0.5 * (a + b);
                // The strict bounds test only each edge's midpoint; with more than one outline,
                // midpoints inside the box 10..20 are dropped too, which is where the hole of
                // HoleAndOutlineMeetAlongASquare lies.
                if (m.x > 0 && m.x < 30 && m.y > 0 && m.y < 30 && !(outlines.Length > 1 && m.x > 10 && m.x < 20 && m.y > 10 && m.y < 20))
                    inside.addEdge(inside.addVertex(a), inside.addVertex(b));
            }
            return Edges(inside);
        }

        [Fact]
        public void ChainsBecomeAGraphWithSharedVertices()
        {
            // Passing the same square twice still gives 4 vertices and 4 edges, so coinciding
            // points merge into one shared vertex.
            KineticSLGraph square = Graph(true, Square, Square);
            Assert.Equal(4u, square.getNoVertices());
            Assert.Equal(4u, square.getNoEdges());
            Assert.All(square.getVertexSet(), v => Assert.Equal(2u, square.getVertexDegree(v)));
            Rect box = square.getBoundingBox();
            Assert.Equal(new[] { 0.0, 10, 0, 10 }, new[] { box.left, box.right, box.bottom, box.top });

            KineticSLGraph chain = Graph(false, new double[] { 0, 0, 5, 0, 5, 5 });
            Assert.Equal(2u, chain.getNoEdges());
            // An open chain of three points: only its two end points are terminal.
            Assert.Equal(2, chain.getVertexSet().Count(chain.isVertexTerminal));

            // The square is a cycle; the chain and the two apart are trees.
            Assert.False(square.isTopologicalWood());
            // The second item counts the separate trees: 1 for the chain, 2 for the two disjoint
            // segments.
            Assert.Equal(Tuple.Create(true, 1u), chain.getTopologicalInfo());
            KineticSLGraph apart = Graph(false, new double[] { 0, 0, 5, 0 }, new double[] { 0, 5, 5, 5 });
            Assert.Equal(Tuple.Create(true, 2u), apart.getTopologicalInfo());

            // Repotting the chain's first edge from (5,0) to a new vertex: (0,0), which keeps only
            // the new edge, walks its ring from it.
            uint end = chain.getVertexSet().Single(v => Key(chain.getVertexPos(v)) == "0,0");
            uint first = chain.getIncidentEdges(end).Single();
            uint repotted = chain.repotEdge(first, chain.getOppositeVertex(first, end), chain.addVertex(new Vector(-5, 0)));
            Assert.Equal(new[] { repotted }, chain.getIncidentEdges(end));
        }

        [Fact]
        public void EdgeEventsMeetInTheSquaresCentre()
        {
            // Each corner's bisector runs at 45 degrees, so all four reach (5,5), half the side,
            // together.
            Assert.Equal(Sorted("0,0 5,5", "10,0 5,5", "10,10 5,5", "0,10 5,5"), Arcs(Square));
        }

        [Fact]
        public void ParallelEdgesMeetingGiveTheRidge()
        {
            // In the 30 by 20 rectangle, the corner bisectors meet in pairs 10 from the long
            // sides, at (10,10) and (20,10), and the ridge joins those two points.
            Assert.Equal(Sorted("0,0 10,10", "0,20 10,10", "30,0 20,10", "30,20 20,10", "10,10 20,10"),
                Arcs(new double[] { 0, 0, 30, 0, 30, 20, 0, 20 }));
        }

        [Fact]
        public void ReflexVertexSplitsTheL()
        {
            // (26,4) is 4 from the arm's walls y = 0, y = 8 and x = 30; (6,6) and (6,24) are each
            // 6 from three walls, such as x = 0, y = 0 and x = 12 for (6,6).
            Assert.Equal(Sorted("30,0 26,4", "30,8 26,4", "26,4 8,4", "12,8 8,4", "8,4 6,6", "0,0 6,6", "6,6 6,24", "12,30 6,24", "0,30 6,24"),
                Arcs(L));
        }

        [Fact]
        public void HoleAndOutlineMeetAlongASquare()
        {
            // The ring at 5 and 25 lies 5 from both outline and hole, where their wavefronts meet;
            // the other eight arcs are the corners' bisectors.
            Assert.Equal(Sorted("5,5 25,5", "25,5 25,25", "25,25 5,25", "5,25 5,5", "0,0 5,5", "30,0 25,5", "30,30 25,25", "0,30 5,25",
                "10,10 5,5", "20,10 25,5", "20,20 25,25", "10,20 5,25"),
                Arcs(new double[] { 0, 0, 30, 0, 30, 30, 0, 30 }, new double[] { 10, 10, 10, 20, 20, 20, 20, 10 }));
        }

        [Fact]
        public void OffsetCurveIsTheWavefrontAtThatTime()
        {
            var skeleton = new StraightSkeleton(Graph(true, Square));
            var result = new KineticSLGraph();
            // At time 2 the wavefront has moved 2 inward and 2 outward from the square, giving the
            // squares 2..8 and -2..12.
            skeleton.computeOffsetCurve(result, 2);
            Assert.Equal(Sorted("2,2 8,2", "8,2 8,8", "8,8 2,8", "2,8 2,2", "-2,-2 12,-2", "12,-2 12,12", "12,12 -2,12", "-2,12 -2,-2"), Edges(result));
            // At time 6 the inner square has vanished, since the half-width is only 5, and the
            // assertion shows result now holds only this call's outer curve.
            skeleton.computeOffsetCurve(result, 6);
            Assert.Equal(Sorted("-6,-6 16,-6", "16,-6 16,16", "16,16 -6,16", "-6,16 -6,-6"), Edges(result));
        }

        [Fact]
        public void MotorcycleOfTheLsReflexVertexCrashesIntoTheBottomWall()
        {
            var skeleton = new StraightSkeleton(Graph(true, L));
            var mcg = new Skmcgraph(skeleton, Mcgraph.getNumberHashCells(6));
            mcg.initialize();
            mcg.compute();

            List<Motorcycle> mcs = mcg.getMotorcycles();
            Assert.Equal(6, mcs.Count);
            // Exactly one motorcycle crashes: the one from the reflex corner.
            Motorcycle inner = mcs.Single(m => m.isCrashed());
            Assert.Equal("12,8 -1,-1", Key(inner.getSpeed().getStart()) + " " + Key(inner.getSpeed().getDir()));
            Assert.True(inner.isCrashedIntoWall());
            Assert.Equal("0,0 30,0", Key(skeleton.getInput().getEdgeSegment(mcg.getEdgeByWall(inner.getTargetIdx())).getStart()) + " "
                + Key(skeleton.getInput().getEdgeSegment(mcg.getEdgeByWall(inner.getTargetIdx())).getEnd()));
            // Driving (-1,-1) from (12,8), it reaches y = 0 after 8 time units, at x = 12 - 8 = 4.
            Assert.Equal("4,0", Key(inner.getTrace().getEnd()));
            Assert.Equal(8, inner.getCrashtime(), 9);

            // At level LL_WARNING, an empty capture means the post checks and the statistics
            // logged no warning.
            Assert.Equal("", Logged(Logger.Loglevel.LL_WARNING, () => { mcg.doPostChecks(false); mcg.printStatistics(); }));
        }

        // What the skeleton library logs at the level while the action runs; other tests'
        // skeletons may log meanwhile.
        private static string Logged(Logger.Loglevel level, Action action)
        {
            TextWriter stderr = Console.Error;
            var log = new StringWriter();
            // A synchronized writer serialises writes that other threads make during the action.
            Console.SetError(TextWriter.Synchronized(log));
            Logger.Mcg.level = level;
            try
            {
                action();
            }
            finally
            {
                // This runs even if the action throws, and sets the level to LL_WARNING rather
                // than to the level it had before.
                Logger.Mcg.level = Logger.Loglevel.LL_WARNING;
                Console.SetError(stderr);
            }
            return log.ToString();
        }

        // Motorcycles and a wall, launched by the test: one drives along y = 0, three cross it;
        // above the wall two meet head-on; the last escapes.
        private class Crossing : Mcgraph
        {
            public Crossing() : base(new Rect(-20, 20, -20, 20), 16) { }

            public override void initialize()
            {
                insertWall(new Segment(new Vector(-10, 10), new Vector(10, 10)));
                // The indices asserted in the test below follow this launch order, from 0 to 6.
                launchMotorcycle(new Vector(1, 0), new Vector(-10, 0), 0);
                launchMotorcycle(new Vector(0, 1), new Vector(-5, -8), 0);
                launchMotorcycle(new Vector(0, 1), new Vector(0, -10), 0);
                launchMotorcycle(new Vector(0, 1), new Vector(5, -20), 0);
                launchMotorcycle(new Vector(1, 0), new Vector(-12, 15), 0);
                // Speed 2 against the speed-1 motorcycle at (-12,15): the gap of 24 closes at 3
                // per unit, so both reach (-4,15) at time 8.
                launchMotorcycle(new Vector(-2, 0), new Vector(12, 15), 0);
                launchMotorcycle(new Vector(0, -1), new Vector(15, -15), 0);
            }

            protected override Tuple<bool, Vector> handleHigherDegreeCrash(List<uint> affected, Vector place)
            {
                // The crash place is returned unchanged, paired with false.
                return Tuple.Create(false, place);
            }
        }

        [Fact]
        public void LaterMotorcycleCrashesIntoTheEarliersTrace()
        {
            var mcg = new Crossing();
            mcg.initialize();
            mcg.compute();
            List<Motorcycle> mcs = mcg.getMotorcycles();

            // The second reaches y = 0 after the first passed; the first and the third come to
            // (0,0) at once; the first's trace ends there, so the fourth drives on to the wall.
            Assert.Equal(new[] { "0,0", "-5,0", "0,0", "5,10", "-4,15", "-4,15" }, mcs.Take(6).Select(m => Key(m.getTrace().getEnd())));
            // The second reaches (-5,0) at time 8, while the first is already at (-2,0).
            Assert.Equal(new[] { true, true, true, false, true, true, false }, mcs.Select(m => m.isCrashedIntoMc()));
            Assert.True(mcs[3].isCrashedIntoWall());
            Assert.False(mcs[6].isCrashed());
            // 1 targets 0's trace, 0 and 2 target each other, 3 targets wall 0 at (5,10) at time
            // 30, and 4 and 5 target each other.
            Assert.Equal(new uint[] { 2, 0, 0, 0, 5, 4 }, mcs.Take(6).Select(m => m.getTargetIdx()));
            Assert.Equal(new[] { 10.0, 8, 10, 30, 8, 8 }, mcs.Take(6).Select(m => Math.Round(m.getCrashtime(), 9)));

            // The crashed traces are 10, 8, 10, 30, 8 and 16 long: mean 41/3, variance 218/3.
            string variance = Logged(Logger.Loglevel.LL_INFO, mcg.printStatistics).Split('\n').Single(l => l.Contains("Trace length variance:")).Split(':')[1];
            Assert.Equal(218.0 / 3, double.Parse(variance), 9);
        }
    }
}
