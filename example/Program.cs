/*
 * Parses command-line text into closed floor outlines and gives them to three Grasshopper
 * components as volatile data on path {0}, without wiring any inputs. Each component is solved and
 * its outputs, warnings and errors are printed. The autozoner and roof components get every
 * outline, while the simplify component gets only the first outline plus a second input of 0.5.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using AutozonerGH;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino.Geometry;

namespace AutozonerExample
{
    /// <summary>
    /// Does the host's part, as Grasshopper would: loads the plug-in's components, hands them floor
    /// outlines, runs them and prints their outputs and runtime messages.
    /// </summary>
    public static class Program
    {
        /// <param name="args">Closed outlines "x,y x,y ...": outer boundaries counterclockwise,
        /// holes clockwise. Without any, a small L-shaped plan.</param>
        public static void Main(string[] args)
        {
            // With no arguments, a six-corner L-shaped outline is used.
            if (args.Length == 0)
                args = new[] { "0,0 40,0 40,20 20,20 20,40 0,40" };
            List<Curve> outlines = args.Select(ParseOutline).ToList();

            var info = new AutozonerGHInfo();
            Console.WriteLine("{0}: {1}", info.Name, info.Description);

            var autozoner = new AutozonerComponent();
            // Volatile data stands in for wired inputs, so ComputeData reads these outlines
            // directly.
            autozoner.Params.Input[0].AddVolatileDataList(new GH_Path(0), outlines);
            Run(autozoner);

            var roof = new RoofComponent();
            roof.Params.Input[0].AddVolatileDataList(new GH_Path(0), outlines);
            Run(roof);

            var simplify = new SimplifyPolylineComponent();
            simplify.Params.Input[0].AddVolatileDataList(new GH_Path(0), outlines.Take(1));
            simplify.Params.Input[1].AddVolatileDataList(new GH_Path(0), new[] { 0.5 });
            Run(simplify);
        }

        private static Curve ParseOutline(string text)
        {
            // Each "x,y" pair is parsed with the invariant culture, so decimals use a dot whatever
            // the machine's locale; every point gets z = 0.
            List<Point3d> points = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Split(','))
                .Select(c => new Point3d(double.Parse(c[0], CultureInfo.InvariantCulture), double.Parse(c[1], CultureInfo.InvariantCulture), 0))
                .ToList();
            // Repeating the first point closes the outline, so the default six points become
            // seven.
            points.Add(points[0]);
            return new PolylineCurve(points);
        }

        private static void Run(GH_Component component)
        {
            // ComputeData must run before the output data below is read.
            component.ComputeData();
            Console.WriteLine();
            Console.WriteLine("== " + component.GetType().Name);
            for (int i = 0; i < component.Params.Output.Count; i++)
            {
                Console.WriteLine("output {0}:", i);
                foreach (object item in component.Params.Output[i].VolatileData)
                {
                    // Polylines print as "x,y,z" triples with at most three decimals, and any
                    // other item prints through ToString.
                    var polyline = item as Polyline;
                    Console.WriteLine("  " + (polyline == null ? item.ToString()
                        : string.Join(" ", polyline.Select(p => string.Format(CultureInfo.InvariantCulture, "{0:0.###},{1:0.###},{2:0.###}", p.X, p.Y, p.Z)))));
                }
            }
            // Only warnings and errors are printed; remarks are skipped.
            foreach (GH_RuntimeMessageLevel level in new[] { GH_RuntimeMessageLevel.Warning, GH_RuntimeMessageLevel.Error })
                foreach (string message in component.RuntimeMessages(level))
                    Console.WriteLine("{0}: {1}", level, message);
        }
    }
}
