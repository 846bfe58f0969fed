/*
 * Serves random floats in [0, 1) from a 2000-entry table that Init fills once, cycling through the
 * table instead of calling Random each time. It builds range values and unit direction vectors
 * from those floats. Init must run first, because until then every table value is 0.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;



namespace MyMath
{
    public static class RandomMath
    {
        private static Random random = new Random();
        private static float[] random_vals = new float[2000];

        private static int current_indx = 0;

        public static Random Random { get { return random; } }

        public static float RandomBetween(float minimum, float maximum)
        {
            return minimum + NextFloat() * (maximum - minimum);
        }

        public static float NextFloat()
        {
            // The index is advanced before the read, so the first call returns entry 1 and entry 0
            // is only returned after the index wraps from 1999.
            current_indx++;
            if (current_indx >= random_vals.Length)
            {
                current_indx = 0;
            }

            return random_vals[current_indx];
        }

        public static void Init()
        {
            int len = random_vals.Length;
            for (int i = 0; i < len; i++)
            {
                random_vals[i] = (float)random.NextDouble();
            }
        }

        public static Vector2 RandomDirection()
        {
            float angle = RandomBetween(0, MathHelper.TwoPi);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        public static Vector2 RandomDirection(float minimumAngle, float maximumAngle)
        {
            // The angles are in degrees and are shifted by −90°, so an angle of 0 gives (cos −π/2,
            // sin −π/2) = (0, −1), which points up when Y grows downward.
            float angle = RandomBetween(MathHelper.ToRadians(minimumAngle), MathHelper.ToRadians(maximumAngle)) - MathHelper.PiOver2;
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }
    }
}
