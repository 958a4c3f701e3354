// Stand-in for the Bresenham line asset-store package: plots the cells of a line from start to end.
using System;

namespace Bresenhams
{
    public static class LineDrawingAlgorithm
    {
        /// <summary>Plots each cell from (x0, y0) to (x1, y1) in order; stops at the first cell plot refuses.
        /// Returns whether the end was reached.</summary>
        public static bool Line(int x0, int y0, int x1, int y1, Func<int, int, bool> plot)
        {
            int dx = Math.Abs(x1 - x0), dy = -Math.Abs(y1 - y0);
            int sx = x0 < x1 ? 1 : -1, sy = y0 < y1 ? 1 : -1;
            int err = dx + dy;
            while (true)
            {
                if (!plot(x0, y0)) return false;
                if (x0 == x1 && y0 == y1) return true;
                int e2 = 2 * err;
                if (e2 >= dy) { err += dy; x0 += sx; }
                if (e2 <= dx) { err += dx; y0 += sy; }
            }
        }
    }
}
