// Stand-in for RhinoCommon's Rhino.Geometry.Brep: only the planar breps bounded by one curve.
using System;

namespace Rhino.Geometry
{
    public class Brep
    {
        private Brep()
        {
        }

        /// <summary>
        /// One planar face for a closed curve whose points all lie within tolerance of one plane;
        /// null for an open, degenerate or non-planar curve.
        /// </summary>
        public static Brep[] CreatePlanarBreps(Curve inputLoop, double tolerance)
        {
            if (inputLoop == null || !inputLoop.IsClosedLoop)
            {
                return null;
            }
            Vector3d area = inputLoop.AreaVector();
            if (area.Length == 0)
            {
                return null;
            }
            Vector3d normal = area.Unit();
            Vector3d first = new Vector3d(inputLoop.Vertices[0]);
            foreach (Point3d point in inputLoop.Vertices)
            {
                if (Math.Abs(Vector3d.Multiply(new Vector3d(point) - first, normal)) > tolerance)
                {
                    return null;
                }
            }
            return new[] { new Brep() };
        }
    }
}
