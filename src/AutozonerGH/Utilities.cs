using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry;

namespace AutozonerGH
{
    /// <summary>
    /// Geometry steps shared by the Autozoner and Roof Generator components.
    /// </summary>
    public class Utilities
    {
        /// <summary>
        /// Trims every corner whose two edges meet at an angle below Angle (radians): the corner
        /// point is replaced by the two points Distance back along its two edges. A closed outline
        /// stays closed and keeps its orientation; the ends of an open one stay.
        /// </summary>
        public static Polyline RemoveSharpCorners(Polyline Outline, double Angle, double Distance)
        {
            bool Closed = Outline.IsClosed;
            List<Point3d> Points = Outline.ToList();
            if (Closed) Points.RemoveAt(Points.Count - 1);
            int Count = Points.Count;

            Polyline Result = new Polyline();
            for (int i = 0; i < Count; i++)
            {
                bool IsEnd = !Closed && (i == 0 || i == Count - 1);
                if (IsEnd || Count < 3)
                {
                    Result.Add(Points[i]);
                    continue;
                }
                Point3d Corner = Points[i];
                Point3d Previous = Points[(i + Count - 1) % Count];
                Point3d Next = Points[(i + 1) % Count];
                Vector3d ToPrevious = new Vector3d(Previous) - new Vector3d(Corner);
                Vector3d ToNext = new Vector3d(Next) - new Vector3d(Corner);
                if (Vector3d.VectorAngle(ToPrevious, ToNext) < Angle)
                {
                    Result.Add(Toward(Corner, Previous, Distance));
                    Result.Add(Toward(Corner, Next, Distance));
                }
                else
                {
                    Result.Add(Corner);
                }
            }
            if (Closed && Result.Count > 0) Result.Add(Result[0]);
            return Result;
        }

        private static Point3d Toward(Point3d Start, Point3d Target, double Distance)
        {
            double Scale = Distance / Start.DistanceTo(Target);
            return new Point3d(Start.X + (Target.X - Start.X) * Scale, Start.Y + (Target.Y - Start.Y) * Scale, Start.Z + (Target.Z - Start.Z) * Scale);
        }

        /// <summary>
        /// The skeleton faces: for every outline edge, the closed polyline of that edge and the
        /// chain of skeleton segments that closes its face on the edge's left (the inside of a
        /// counterclockwise outline and of a clockwise hole). Ends closer than Tolerance are one.
        /// </summary>
        public static List<Polyline> AllSkeletonRegions(List<Polyline> Skeleton, List<Polyline> Outlines, double Tolerance)
        {
            List<Point3d> Nodes = new List<Point3d>();
            List<List<int>> Neighbours = new List<List<int>>();
            List<Tuple<int, int>> OutlineEdges = new List<Tuple<int, int>>();

            foreach (Polyline Outline in Outlines)
                for (int i = 0; i + 1 < Outline.Count; i++)
                {
                    int a = NodeAt(Outline[i], Nodes, Neighbours, Tolerance), b = NodeAt(Outline[i + 1], Nodes, Neighbours, Tolerance);
                    if (Connect(a, b, Neighbours)) OutlineEdges.Add(Tuple.Create(a, b));
                }
            foreach (Polyline Segment in Skeleton)
                for (int i = 0; i + 1 < Segment.Count; i++)
                    Connect(NodeAt(Segment[i], Nodes, Neighbours, Tolerance), NodeAt(Segment[i + 1], Nodes, Neighbours, Tolerance), Neighbours);

            List<Polyline> Regions = new List<Polyline>();
            foreach (Tuple<int, int> Edge in OutlineEdges)
            {
                // Walk the face on the left: at every node take the first edge clockwise from the
                // one we came along.
                Polyline Region = new Polyline();
                Region.Add(Nodes[Edge.Item1]);
                int From = Edge.Item1, At = Edge.Item2;
                for (int Step = 0; Step <= Nodes.Count && At != Edge.Item1; Step++)
                {
                    Region.Add(Nodes[At]);
                    double Back = Direction(Nodes[At], Nodes[From]);
                    int Next = Neighbours[At].OrderBy(n => Clockwise(Back, Direction(Nodes[At], Nodes[n]))).First();
                    From = At;
                    At = Next;
                }
                if (At != Edge.Item1) continue;
                Region.Add(Nodes[Edge.Item1]);
                Regions.Add(Region);
            }
            return Regions;
        }

        private static int NodeAt(Point3d Point, List<Point3d> Nodes, List<List<int>> Neighbours, double Tolerance)
        {
            for (int i = 0; i < Nodes.Count; i++)
                if (Math.Abs(Nodes[i].X - Point.X) <= Tolerance && Math.Abs(Nodes[i].Y - Point.Y) <= Tolerance)
                    return i;
            Nodes.Add(Point);
            Neighbours.Add(new List<int>());
            return Nodes.Count - 1;
        }

        private static bool Connect(int a, int b, List<List<int>> Neighbours)
        {
            if (a == b || Neighbours[a].Contains(b)) return false;
            Neighbours[a].Add(b);
            Neighbours[b].Add(a);
            return true;
        }

        private static double Direction(Point3d From, Point3d To)
        {
            return Math.Atan2(To.Y - From.Y, To.X - From.X);
        }

        // The clockwise turn from angle Back to angle To, in (0, 2 pi]; going straight back is last.
        private static double Clockwise(double Back, double To)
        {
            double Turn = (Back - To) % (2 * Math.PI);
            if (Turn <= 1e-12) Turn += 2 * Math.PI;
            return Turn;
        }

        /// <summary>
        /// The roof: every region point lifted by Height times its distance to the nearest outline
        /// edge over the largest such distance, so the outline keeps its height and the highest
        /// ridge point reaches Height.
        /// </summary>
        public static List<Polyline> RoofSkelHeight(List<Polyline> Regions, List<Polyline> Outlines, double Height)
        {
            List<List<double>> Distances = Regions.Select(Region => Region.Select(Point => OutlineDistance(Point, Outlines)).ToList()).ToList();
            double MaxDistance = Distances.SelectMany(d => d).DefaultIfEmpty(0).Max();

            List<Polyline> Roof = new List<Polyline>();
            for (int r = 0; r < Regions.Count; r++)
            {
                Polyline Lifted = new Polyline();
                for (int i = 0; i < Regions[r].Count; i++)
                {
                    double Lift = MaxDistance > 0 ? Height * Distances[r][i] / MaxDistance : 0;
                    Lifted.Add(new Point3d(Regions[r][i].X, Regions[r][i].Y, Regions[r][i].Z + Lift));
                }
                Roof.Add(Lifted);
            }
            return Roof;
        }

        // Distance in plan from the point to the nearest outline edge.
        private static double OutlineDistance(Point3d Point, List<Polyline> Outlines)
        {
            double Best = double.PositiveInfinity;
            ixrovia.Vector At = new ixrovia.Vector(Point.X, Point.Y);
            foreach (Polyline Outline in Outlines)
                for (int i = 0; i + 1 < Outline.Count; i++)
                {
                    ixrovia.Segment Edge = new ixrovia.Segment(new ixrovia.Vector(Outline[i].X, Outline[i].Y), new ixrovia.Vector(Outline[i + 1].X, Outline[i + 1].Y));
                    Best = Math.Min(Best, Edge.getDistance(At));
                }
            return Best;
        }
    }
}
