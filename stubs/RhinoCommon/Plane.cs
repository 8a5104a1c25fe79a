// Stand-in for RhinoCommon's Rhino.Geometry.Plane.
using System;

namespace Rhino.Geometry
{
    /// <summary>
    /// A plane through an origin with a unit normal and two in-plane axes; a plane with the Z
    /// axis as normal has the world X and Y axes.
    /// </summary>
    public struct Plane
    {
        private readonly Point3d origin;
        private readonly Vector3d xAxis;
        private readonly Vector3d yAxis;

        public Plane(Point3d origin, Vector3d normal)
        {
            Vector3d zAxis = normal.Unit();
            Vector3d helper = Math.Abs(zAxis.X) < 0.9 ? new Vector3d(1, 0, 0) : new Vector3d(0, 1, 0);
            double along = Vector3d.Multiply(helper, zAxis);
            this.origin = origin;
            xAxis = new Vector3d(helper.X - along * zAxis.X, helper.Y - along * zAxis.Y, helper.Z - along * zAxis.Z).Unit();
            yAxis = Vector3d.CrossProduct(zAxis, xAxis);
        }

        /// <summary>
        /// The point's coordinates along the plane's X and Y axes.
        /// </summary>
        internal void PlaneCoordinates(Point3d point, out double u, out double v)
        {
            Vector3d offset = new Vector3d(point) - new Vector3d(origin);
            u = Vector3d.Multiply(offset, xAxis);
            v = Vector3d.Multiply(offset, yAxis);
        }
    }
}
