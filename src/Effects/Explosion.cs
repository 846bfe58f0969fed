/*
 * Particles start at one point with a random direction, a speed of 1 to 6 pixels per update and an
 * alpha of 0.6 to 1. Update moves, slows and fades each one, keeping Active true while any alpha
 * stays above zero. Draw shows only those particles, scaled by two.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyMath;

namespace Effects
{
    /// <summary>
    /// A burst of pixel particles that fly out, slow down and fade. Stepped once per Update call,
    /// so it runs on frames, not on game time.
    /// </summary>
    class Explosion
    {
        /// <summary>
        /// Speed keeps 95% per update, so a particle travels at most 20 times its start speed:
        /// under 120 pixels for the fastest.
        /// </summary>
        const float Damping = 0.95f;
        const float FadeStep = 1f / 60f;

        Rectangle pixel_source;
        Color color;

        Vector2[] positions;
        Vector2[] velocities;
        float[] alphas;

        public bool Active;

        public Explosion(Vector2 position, int particles_number, Rectangle pixel_source, Color color)
        {
            this.pixel_source = pixel_source;
            this.color = color;

            positions = new Vector2[particles_number];
            velocities = new Vector2[particles_number];
            alphas = new float[particles_number];
            for (int i = 0; i < particles_number; i++)
            {
                positions[i] = position;
                velocities[i] = RandomMath.RandomDirection() * RandomMath.RandomBetween(1, 6);
                alphas[i] = RandomMath.RandomBetween(0.6f, 1f);
            }
            Active = true;
        }

        public void Update()
        {
            // Alpha starts at most 1 and loses 1/60 per update, so the burst ends after about 60
            // updates; with no particles, Active is false after the first call.
            Active = false;
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] += velocities[i];
                velocities[i] *= Damping;
                alphas[i] -= FadeStep;
                if (alphas[i] > 0)
                    Active = true;
            }
        }

        public void Draw(SpriteBatch sprite_batch, Texture2D texture)
        {
            for (int i = 0; i < positions.Length; i++)
            {
                if (alphas[i] > 0)
                    sprite_batch.Draw(texture, positions[i], pixel_source, color * alphas[i], 0, Vector2.Zero, 2f, SpriteEffects.None, 0);
            }
        }
    }
}
