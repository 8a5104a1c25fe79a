// Stand-in for Clipper 6's ClipperLib.ClipperOffset (offsetting closed polygons), handing the
// work on to Clipper2 with Clipper 6's miter-limit rule.
using System;
using System.Collections.Generic;
using C2 = Clipper2Lib;

namespace ClipperLib
{
    public class ClipperOffset
    {
        private readonly C2.ClipperOffset offset;

        /// <summary>
        /// As in Clipper 6, a miter limit of 2 or less means 2: a mitred corner is squared off
        /// only where its tip would lie more than miterLimit × delta from the original corner,
        /// so right angles always stay mitred. The arc tolerance is in scaled units.
        /// </summary>
        public ClipperOffset(double miterLimit, double arcTolerance)
        {
            offset = new C2.ClipperOffset(Math.Max(miterLimit, 2.0), arcTolerance, false, false);
        }

        public void AddPaths(List<List<IntPoint>> paths, JoinType joinType, EndType endType)
        {
            offset.AddPaths(Clipper.ToPaths64(paths), Clipper2Enums.From(joinType), Clipper2Enums.From(endType));
        }

        /// <summary>
        /// Replaces the solution's content with the polygons offset by delta: a positive delta
        /// grows outer polygons and shrinks holes, a negative one the reverse. As in Clipper 6,
        /// outer polygons come out counterclockwise (positive area) and holes clockwise, whatever
        /// the input's orientation; Clipper2 keeps the input's, so its result is united again.
        /// </summary>
        public void Execute(ref List<List<IntPoint>> solution, double delta)
        {
            C2.Paths64 offsetPaths = new C2.Paths64();
            offset.Execute(delta, offsetPaths);
            C2.Paths64 result = C2.Clipper.Union(offsetPaths, C2.FillRule.NonZero);
            solution.Clear();
            solution.AddRange(Clipper.FromPaths64(result));
        }
    }
}
