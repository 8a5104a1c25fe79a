/*
 * Subtracts the clip polygons from the subject polygons with Clipper, treating all paths as closed
 * under the even-odd fill rule, then simplifies the result under the same rule into
 * non-self-intersecting polygons.
 */
using System.Collections.Generic;
using ClipperLib;
using Rhino.Geometry;

namespace AutozonerGH
{
	public class PolyBoolean
	{
	public List<List<IntPoint>> Difference (List<List<IntPoint>> Subjects, List<List<IntPoint>> ClipPolys)
	{
		List<List<IntPoint>> solution = new List<List<IntPoint>>();
		Clipper c = new Clipper();
		c.AddPaths(Subjects, PolyType.ptSubject, true);
		c.AddPaths(ClipPolys, PolyType.ptClip, true);
		c.Execute(ClipType.ctDifference, solution, PolyFillType.pftEvenOdd, PolyFillType.pftEvenOdd);
		solution = Clipper.SimplifyPolygons(solution, PolyFillType.pftEvenOdd);
		return solution;
	}
	}
}
