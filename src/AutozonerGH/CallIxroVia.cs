/*
 * Computes a straight skeleton of polylines with the ixrovia library and returns each skeleton
 * edge as a two-point Rhino polyline. Only X and Y go into the library, and every output point is
 * placed at the Z of the first input polyline's first vertex.
 */
using System;
using System.Collections.Generic;
using Rhino.Geometry;
using Rhino.Collections;
using ixrovia;

namespace AutozonerGH
{
    class CallIxroVia
    {
        public static List<Polyline> RunStraightSkeleton(List<Polyline> Polys)
        {
            // creating polychainvectors and its series
            PolychainVector PV = new PolychainVector();
            ixrovia.Polychain Single;
           
            foreach (var poly in Polys)
            {
                Single = new Polychain();
                
                foreach (Point3d pnt in poly)
                {
                    Single.addVertex(new Vector(pnt.X,pnt.Y));
                }
                
                // A closed Rhino polyline repeats its first point at the end. The chain is marked
                // closed and the leading copy is removed, so each corner appears once.
                if (poly.IsClosed)
                {
                    Single.setClosed(true);
                    Single.getVertices().RemoveAt(0);
                }
                PV.addPolychain(Single);
            }
            
            KineticSLGraph KSG  = KineticSLGraph.createFromPolychains(PV, 0.00000001);

            StraightSkeleton SS = new StraightSkeleton(KSG);

            SS.compute();

            KineticSLGraph Graph = SS.getStraightSkeleton();
            ixrovia.KineticSLGraph.Edge Edge;
            ixrovia.KineticSLGraph.Vertex Src;
            ixrovia.KineticSLGraph.Vertex Dst;

            List<Polyline> ResultSkeleton = new List<Polyline>();

            // Each edge becomes a segment from its source vertex to its destination vertex, using
            // the vel.start coordinates of each.
            foreach(uint edgeIndex in Graph.getEdgeSet())
            {
                Edge = Graph.getEdge(edgeIndex);
                Src = Graph.getVertex(Edge.s);
                Dst = Graph.getVertex(Edge.d);

                Polyline pln = new Polyline();

                pln.Add(new Point3d(Src.vel.start.x, Src.vel.start.y,Polys[0][0].Z));
                pln.Add(new Point3d(Dst.vel.start.x, Dst.vel.start.y,Polys[0][0].Z));

                ResultSkeleton.Add(pln);
            }

            return ResultSkeleton;
        }
    }
}
