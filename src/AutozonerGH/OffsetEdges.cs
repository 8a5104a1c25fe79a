/*
 * Converts footprint polylines into ixrovia polychains using only X and Y, builds a kinetic graph
 * from them, computes the straight skeleton and then an offset curve at the given distance on that
 * graph, and returns every edge left in the graph as a two-point polyline at Z = 0. The graph is
 * read only after both computations, so the result reflects its state after computeOffsetCurve.
 */
using System.Collections.Generic;
using ixrovia;
using Rhino.Geometry;

namespace AutozonerGH
{
     class OffsetEdges
    {
        public static List<Polyline> RunOffsetCurve(List<Polyline> FootprintPL, double offset)
        {
            PolychainVector polychainVector = new PolychainVector();
            foreach (Polyline polyline in FootprintPL)
            {
                Polychain polychain = new Polychain();
                foreach (Point3d vert in polyline)
                {
                    polychain.addVertex(new ixrovia.Vector(vert.X, vert.Y));
                }
                // A closed polyline repeats its first point at the end, so the first vertex is
                // dropped to leave each corner once in the chain marked closed.
                if (polyline.IsClosed)
               {
                    polychain.setClosed(true);
                    polychain.getVertices().RemoveAt(0);
               }
                polychainVector.addPolychain(polychain);
            }
            KineticSLGraph kineticSLGraph = KineticSLGraph.createFromPolychains(polychainVector, 1e-8);
            StraightSkeleton straightSkeleton = new StraightSkeleton(kineticSLGraph);
            straightSkeleton.compute();
            straightSkeleton.computeOffsetCurve(kineticSLGraph, offset);

            List<Polyline> SkeletonPL = new List<Polyline>();
            foreach (uint key in kineticSLGraph.getEdgeSet())
            {
                KineticSLGraph.Edge edge = kineticSLGraph.getEdge(key);
                KineticSLGraph.Vertex v1 = kineticSLGraph.getVertex(edge.s);
                KineticSLGraph.Vertex v2 = kineticSLGraph.getVertex(edge.d);
                Polyline pl = new Polyline();

                // Endpoints come from the vel.start coordinates of the edge's source and
                // destination vertices; heights are set to 0 whatever the input.
                pl.Add(new Point3d(v1.vel.start.x, v1.vel.start.y, 0));
                pl.Add(new Point3d(v2.vel.start.x, v2.vel.start.y, 0));
                SkeletonPL.Add(pl);
            }
            return SkeletonPL;
        }
    }
}
