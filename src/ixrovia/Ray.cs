using System.Runtime.InteropServices;

namespace ixrovia
{
    /// <summary>
    /// A start point with a direction; as a velocity, the position at time t is start + t * dir.
    /// </summary>
    [ComVisible(true)]
    public class Ray
    {
        public Vector start;
        public Vector dir;

        public Ray(Vector start, Vector dir)
        {
            this.start = start;
            this.dir = dir;
        }

        public Vector getStart()
        {
            return start;
        }

        public Vector getDir()
        {
            return dir;
        }

        /// <summary>
        /// The point start + dir.
        /// </summary>
        public Vector getEnd()
        {
            return start + dir;
        }

        /// <summary>
        /// Scales the direction and keeps the start, so (t * vel).getEnd() is the position at t.
        /// </summary>
        public static Ray operator *(double f, Ray r)
        {
            return new Ray(r.start, f * r.dir);
        }

        /// <summary>
        /// Signed distance from the start of the projection of p on the ray's line, positive in
        /// the ray's direction.
        /// </summary>
        public double projDistance(Vector p)
        {
            Vector d = p - start;
            return (d.x * dir.x + d.y * dir.y) / dir.len();
        }

        public override string ToString()
        {
            return string.Format("[Ray start={0}, dir={1}]", start, dir);
        }
    }
}
