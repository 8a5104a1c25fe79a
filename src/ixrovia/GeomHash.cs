using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ixrovia
{
    /// <summary>
    /// A uniform grid of about the given number of cells over a box, filing object ids by place.
    /// The border cells reach out to infinity, so what lies outside the box falls into them.
    /// </summary>
    [ComVisible(true)]
    public class GeomHash
    {
        private double left, bottom, cellWidth, cellHeight;
        private int nx, ny;
        private HashSet<uint>[] cells;

        public GeomHash(Rect box, int cells)
        {
            double w = box.right - box.left, h = box.top - box.bottom;
            left = box.left;
            bottom = box.bottom;
            // An empty or infinite box (as an empty graph gives) becomes one unit cell at the origin.
            if (!(w >= 0.0 && h >= 0.0) || double.IsInfinity(w) || double.IsInfinity(h))
            {
                left = bottom = 0.0;
                w = h = 1.0;
            }
            double size = Math.Max(Math.Max(w, h), 1e-12);
            w = Math.Max(w, size * 1e-6);
            h = Math.Max(h, size * 1e-6);
            int n = Math.Max(1, cells);
            nx = Math.Max(1, Math.Min(n, (int)Math.Round(Math.Sqrt(n * w / h))));
            ny = Math.Max(1, n / nx);
            cellWidth = w / nx;
            cellHeight = h / ny;
            this.cells = new HashSet<uint>[nx * ny];
            for (int i = 0; i < this.cells.Length; i++)
                this.cells[i] = new HashSet<uint>();
        }

        /// <summary>
        /// File the id in every cell the rect meets.
        /// </summary>
        public void addObjectAt(uint id, Rect rect)
        {
            for (int i = column(rect.left); i <= column(rect.right); i++)
                for (int j = row(rect.bottom); j <= row(rect.top); j++)
                    cells[i * ny + j].Add(id);
        }

        /// <summary>
        /// File the id in every cell that the segment, widened by tolerance, passes.
        /// </summary>
        public void addObjectAt(uint id, Segment seg, double tolerance)
        {
            Vector a = seg.getStart(), b = seg.getEnd();
            for (int i = column(Math.Min(a.x, b.x) - tolerance); i <= column(Math.Max(a.x, b.x) + tolerance); i++)
            {
                for (int j = row(Math.Min(a.y, b.y) - tolerance); j <= row(Math.Max(a.y, b.y) + tolerance); j++)
                {
                    Rect c = getCellArea(i, j);
                    double x0 = i == 0 ? double.NegativeInfinity : c.left - tolerance;
                    double x1 = i == nx - 1 ? double.PositiveInfinity : c.right + tolerance;
                    double y0 = j == 0 ? double.NegativeInfinity : c.bottom - tolerance;
                    double y1 = j == ny - 1 ? double.PositiveInfinity : c.top + tolerance;
                    if (clips(a, b, x0, x1, y0, y1))
                        cells[i * ny + j].Add(id);
                }
            }
        }

        /// <summary>
        /// The ids filed in the cells that the rect meets.
        /// </summary>
        public ISet<uint> getObjectsAt(Rect rect)
        {
            var ret = new HashSet<uint>();
            for (int i = column(rect.left); i <= column(rect.right); i++)
                for (int j = row(rect.bottom); j <= row(rect.top); j++)
                    ret.UnionWith(cells[i * ny + j]);
            return ret;
        }

        /// <summary>
        /// The box of cell (i, j), counted from the left and from the bottom.
        /// </summary>
        public Rect getCellArea(int i, int j)
        {
            return new Rect(left + i * cellWidth, left + (i + 1) * cellWidth,
                bottom + j * cellHeight, bottom + (j + 1) * cellHeight);
        }

        /// <summary>
        /// The points where the segment crosses the grid lines, the box's border included, in no
        /// particular order.
        /// </summary>
        public List<Vector> getGridSegmentIntersections(Segment seg)
        {
            var ret = new List<Vector>();
            Vector a = seg.getStart(), d = seg.getDir();
            for (int i = 0; i <= nx; i++)
                addCut(ret, a, d, a.x, d.x, left + i * cellWidth);
            for (int j = 0; j <= ny; j++)
                addCut(ret, a, d, a.y, d.y, bottom + j * cellHeight);
            return ret;
        }

        private static void addCut(List<Vector> ret, Vector a, Vector d, double from, double delta, double line)
        {
            if (delta == 0.0)
                return;
            double t = (line - from) / delta;
            if (t >= 0.0 && t <= 1.0)
                ret.Add(a + t * d);
        }

        private int column(double x)
        {
            return clamp((x - left) / cellWidth, nx);
        }

        private int row(double y)
        {
            return clamp((y - bottom) / cellHeight, ny);
        }

        private static int clamp(double f, int n)
        {
            if (double.IsNaN(f) || f < 0.0)
                return 0;
            return f >= n ? n - 1 : (int)f;
        }

        // Whether the segment a-b meets the box x0..x1, y0..y1 (Liang-Barsky clipping).
        private static bool clips(Vector a, Vector b, double x0, double x1, double y0, double y1)
        {
            double t0 = 0.0, t1 = 1.0;
            double[] p = { a.x - b.x, b.x - a.x, a.y - b.y, b.y - a.y };
            double[] q = { a.x - x0, x1 - a.x, a.y - y0, y1 - a.y };
            for (int k = 0; k < 4; k++)
            {
                if (p[k] == 0.0)
                {
                    if (q[k] < 0.0)
                        return false;
                }
                else
                {
                    double r = q[k] / p[k];
                    if (p[k] < 0.0)
                        t0 = Math.Max(t0, r);
                    else
                        t1 = Math.Min(t1, r);
                }
            }
            return t0 <= t1;
        }
    }
}
