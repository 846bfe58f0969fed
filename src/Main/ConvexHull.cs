using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Main
{
    /// <summary>
    /// Convex hull of the tower positions that bounds the gamepad pointers.
    /// </summary>
    static class ConvexHull
    {
        static float Cross(Vector2 o, Vector2 a, Vector2 b)
        {
            return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
        }

        /// <summary>
        /// Returns the hull corners in order around the polygon (the last joins the first), using
        /// the given point values themselves. Duplicates and points along an edge are left
        /// out, so collinear points give the two end points, one distinct point gives itself and
        /// no points give an empty list.
        /// </summary>
        public static List<Vector2> CreateConvexHull(List<Vector2> points)
        {
            List<Vector2> sorted = points.Distinct().OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
            if (sorted.Count < 3)
                return sorted;

            // Monotone chain: lower hull left to right, then upper hull right to left.
            Vector2[] hull = new Vector2[2 * sorted.Count];
            int k = 0;
            for (int i = 0; i < sorted.Count; i++)
            {
                while (k >= 2 && Cross(hull[k - 2], hull[k - 1], sorted[i]) <= 0)
                    k--;
                hull[k++] = sorted[i];
            }
            for (int i = sorted.Count - 2, lower = k + 1; i >= 0; i--)
            {
                while (k >= lower && Cross(hull[k - 2], hull[k - 1], sorted[i]) <= 0)
                    k--;
                hull[k++] = sorted[i];
            }
            // The last point repeats the first.
            return hull.Take(k - 1).ToList();
        }

        /// <summary>
        /// True when p lies strictly inside the hull polygon (either winding). A hull of fewer
        /// than three corners has no inside.
        /// </summary>
        public static bool IsPointInside(List<Vector2> hull, Vector2 p)
        {
            if (hull.Count < 3)
                return false;
            bool positive = false;
            bool negative = false;
            for (int i = 0; i < hull.Count; i++)
            {
                float cross = Cross(hull[i], hull[(i + 1) % hull.Count], p);
                if (cross > 0)
                    positive = true;
                else if (cross < 0)
                    negative = true;
                else
                    return false;
            }
            return positive != negative;
        }
    }
}
