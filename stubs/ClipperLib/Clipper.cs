// Stand-in for Clipper 6's ClipperLib.Clipper (boolean operations on closed polygons), handing
// the work on to Clipper2.
using System.Collections.Generic;
using C2 = Clipper2Lib;

namespace ClipperLib
{
    public class Clipper
    {
        private readonly C2.Paths64 subjects = new C2.Paths64();
        private readonly C2.Paths64 clips = new C2.Paths64();

        /// <summary>
        /// Adds closed polygons; true when at least one has three or more points.
        /// </summary>
        public bool AddPaths(List<List<IntPoint>> ppg, PolyType polyType, bool closed)
        {
            C2.Paths64 target = polyType == PolyType.ptSubject ? subjects : clips;
            bool added = false;
            foreach (List<IntPoint> path in ppg)
            {
                target.Add(ToPath64(path));
                added |= path.Count >= 3;
            }
            return added;
        }

        /// <summary>
        /// Replaces the solution's content with the result polygons: outers counterclockwise
        /// (positive area), holes clockwise.
        /// </summary>
        public bool Execute(ClipType clipType, List<List<IntPoint>> solution, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            C2.Paths64 result = new C2.Paths64();
            bool succeeded = NewClipper64().Execute(Clipper2Enums.From(clipType), Clipper2Enums.From(subjFillType), result);
            solution.Clear();
            solution.AddRange(FromPaths64(result));
            return succeeded;
        }

        /// <summary>
        /// Replaces the tree's content with the result polygons, each hole or island a child of
        /// the polygon around it.
        /// </summary>
        public bool Execute(ClipType clipType, PolyTree polytree, PolyFillType subjFillType, PolyFillType clipFillType)
        {
            C2.PolyTree64 result = new C2.PolyTree64();
            bool succeeded = NewClipper64().Execute(Clipper2Enums.From(clipType), Clipper2Enums.From(subjFillType), result);
            polytree.Clear();
            AddChildren(result, polytree, polytree);
            return succeeded;
        }

        /// <summary>
        /// The union of the polygons under the fill type, which splits self-intersecting
        /// polygons into simple ones.
        /// </summary>
        public static List<List<IntPoint>> SimplifyPolygons(List<List<IntPoint>> polys, PolyFillType fillType = PolyFillType.pftEvenOdd)
        {
            return FromPaths64(C2.Clipper.Union(ToPaths64(polys), Clipper2Enums.From(fillType)));
        }

        internal static C2.Paths64 ToPaths64(List<List<IntPoint>> paths)
        {
            C2.Paths64 result = new C2.Paths64(paths.Count);
            foreach (List<IntPoint> path in paths)
            {
                result.Add(ToPath64(path));
            }
            return result;
        }

        internal static List<List<IntPoint>> FromPaths64(C2.Paths64 paths)
        {
            List<List<IntPoint>> result = new List<List<IntPoint>>(paths.Count);
            foreach (C2.Path64 path in paths)
            {
                result.Add(FromPath64(path));
            }
            return result;
        }

        private static C2.Path64 ToPath64(List<IntPoint> path)
        {
            C2.Path64 result = new C2.Path64(path.Count);
            foreach (IntPoint point in path)
            {
                result.Add(new C2.Point64(point.X, point.Y));
            }
            return result;
        }

        private static List<IntPoint> FromPath64(C2.Path64 path)
        {
            List<IntPoint> result = new List<IntPoint>(path.Count);
            foreach (C2.Point64 point in path)
            {
                result.Add(new IntPoint(point.X, point.Y));
            }
            return result;
        }

        private C2.Clipper64 NewClipper64()
        {
            C2.Clipper64 clipper = new C2.Clipper64();
            clipper.AddSubject(subjects);
            clipper.AddClip(clips);
            return clipper;
        }

        private static void AddChildren(C2.PolyPath64 source, PolyNode target, PolyTree tree)
        {
            for (int i = 0; i < source.Count; i++)
            {
                C2.PolyPath64 child = source.Child(i);
                PolyNode node = new PolyNode();
                node.m_Polygon = FromPath64(child.Polygon);
                target.m_Childs.Add(node);
                tree.m_AllPolys.Add(node);
                AddChildren(child, node, tree);
            }
        }
    }
}
