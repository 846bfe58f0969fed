using System;
using Microsoft.Xna.Framework;

namespace Main
{
    /// <summary>
    /// Plane geometry for the pointer, the lines of sight and the shot paths.
    /// </summary>
    static class MathUtils
    {
        /// <summary>
        /// How far, in pixels, a point may lie from a segment and still count as on it; the points
        /// tested come from float projections.
        /// </summary>
        const float OnSegmentTolerance = 0.01f;

        static float Cross(Vector2 a, Vector2 b)
        {
            return a.X * b.Y - a.Y * b.X;
        }

        /// <summary>
        /// Unsigned angle between two vectors of any length, in radians from 0 to PI. A zero
        /// vector gives 0.
        /// </summary>
        public static float AngleBetweenVectors(Vector2 a, Vector2 b)
        {
            return (float)Math.Abs(Math.Atan2(Cross(a, b), Vector2.Dot(a, b)));
        }

        /// <summary>
        /// Distance from point p to the segment a-b.
        /// </summary>
        public static float DistToSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            Vector2 ab = b - a;
            float length_sq = ab.LengthSquared();
            if (length_sq == 0)
                return Vector2.Distance(a, p);
            float t = MathHelper.Clamp(Vector2.Dot(p - a, ab) / length_sq, 0, 1);
            return Vector2.Distance(a + ab * t, p);
        }

        /// <summary>
        /// True when p lies on the segment a-b, within OnSegmentTolerance.
        /// </summary>
        public static bool IsOnLineSegment(Vector2 a, Vector2 b, Vector2 p)
        {
            return DistToSegment(a, b, p) <= OnSegmentTolerance;
        }

        /// <summary>
        /// True when the segments a1-a2 and b1-b2 cross or touch.
        /// </summary>
        public static bool IsIntersect(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2)
        {
            Vector2 point;
            return IsIntersect(a1, a2, b1, b2, out point);
        }

        /// <summary>
        /// As IsIntersect; point is where the segments meet. When they overlap along one line it is
        /// the shared point nearest to a1.
        /// </summary>
        public static bool IsIntersect(Vector2 a1, Vector2 a2, Vector2 b1, Vector2 b2, out Vector2 point)
        {
            point = Vector2.Zero;
            Vector2 r = a2 - a1;
            Vector2 s = b2 - b1;
            float d1 = Cross(s, a1 - b1);
            float d2 = Cross(s, a2 - b1);
            float d3 = Cross(r, b1 - a1);
            float d4 = Cross(r, b2 - a1);

            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
            {
                point = a1 + r * (d1 / (d1 - d2));
                return true;
            }

            // Touching or overlapping: an end point of one segment lies on the other.
            bool found = false;
            float best = float.MaxValue;
            Vector2[] ends = new Vector2[] { a1, a2, b1, b2 };
            for (int i = 0; i < ends.Length; i++)
            {
                bool on_other = i < 2 ? OnSegmentExact(b1, b2, ends[i], i == 0 ? d1 : d2) : OnSegmentExact(a1, a2, ends[i], i == 2 ? d3 : d4);
                if (on_other && Vector2.DistanceSquared(a1, ends[i]) < best)
                {
                    best = Vector2.DistanceSquared(a1, ends[i]);
                    point = ends[i];
                    found = true;
                }
            }
            return found;
        }

        /// <summary>
        /// p lies on segment a-b, given the cross product that tells p is on the line a-b.
        /// </summary>
        static bool OnSegmentExact(Vector2 a, Vector2 b, Vector2 p, float cross)
        {
            return cross == 0
                && p.X >= Math.Min(a.X, b.X) && p.X <= Math.Max(a.X, b.X)
                && p.Y >= Math.Min(a.Y, b.Y) && p.Y <= Math.Max(a.Y, b.Y);
        }
    }
}
