using System;
using System.Collections.Generic;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using ixrovia;
using Rhino.Geometry;
using Xunit;

namespace AutozonerGH.Tests
{
    /// <summary>
    /// Builders and measures shared by the tests.
    /// </summary>
    internal static class Shapes
    {
        /// <summary>
        /// The closed polyline through the points x0,y0,x1,y1,... at z = 0.
        /// </summary>
        public static Polyline Closed(params double[] xy)
        {
            Polyline polyline = new Polyline();
            for (int i = 0; i < xy.Length; i += 2)
                polyline.Add(new Point3d(xy[i], xy[i + 1], 0));
            polyline.Add(polyline[0]);
            return polyline;
        }

        /// <summary>
        /// Signed area in plan, positive for a counterclockwise polyline.
        /// </summary>
        public static double Area(Polyline polyline)
        {
            double twice = 0;
            for (int i = 0; i + 1 < polyline.Count; i++)
                twice += polyline[i].X * polyline[i + 1].Y - polyline[i + 1].X * polyline[i].Y;
            return twice / 2;
        }

        /// <summary>
        /// The skeleton input graph of chains given as x0,y0,x1,y1,...
        /// </summary>
        public static KineticSLGraph Graph(bool closed, params double[][] chains)
        {
            var vector = new PolychainVector();
            foreach (double[] xy in chains)
            {
                var chain = new Polychain();
                for (int i = 0; i < xy.Length; i += 2)
                    chain.addVertex(new Vector(xy[i], xy[i + 1]));
                chain.setClosed(closed);
                vector.addPolychain(chain);
            }
            return KineticSLGraph.createFromPolychains(vector, 1e-8);
        }

        public static string Key(Vector v)
        {
            return Math.Round(v.x, 6) + "," + Math.Round(v.y, 6);
        }

        /// <summary>
        /// The graph's edges as sorted "x,y x,y" keys, each with its ends in order.
        /// </summary>
        public static List<string> Edges(KineticSLGraph g)
        {
            return g.getEdgeSet().Select(e => new[] { Key(g.getVertexPos(g.getEdge(e).s)), Key(g.getVertexPos(g.getEdge(e).d)) }.OrderBy(k => k, StringComparer.Ordinal))
                .Select(ends => string.Join(" ", ends)).OrderBy(k => k, StringComparer.Ordinal).ToList();
        }

        public static List<string> Sorted(params string[] keys)
        {
            return keys.Select(k => string.Join(" ", k.Split(' ').OrderBy(p => p, StringComparer.Ordinal))).OrderBy(k => k, StringComparer.Ordinal).ToList();
        }

        /// <summary>
        /// Hands the inputs to the component as Grasshopper does, solves it and returns its outputs.
        /// </summary>
        public static List<List<Polyline>> Run(GH_Component component, params object[][] inputs)
        {
            for (int i = 0; i < inputs.Length; i++)
                component.Params.Input[i].AddVolatileDataList(new GH_Path(0), inputs[i]);
            component.ComputeData();
            Assert.Empty(component.RuntimeMessages(GH_RuntimeMessageLevel.Error));
            return component.Params.Output.Select(o => o.VolatileData.Cast<Polyline>().ToList()).ToList();
        }
    }
}
