/*
 * Keeps a list of trace particles shared by three calls. UpdateTrace adds one stationary green
 * particle at the given position once accumulated game time passes 100 ms. Update advances every
 * particle and removes spent ones. Draw renders the rest with one texture and source rectangle.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Main
{
    class ParticleController
    {
        public List<TraceParticle> particles;
        Random random;

        /// <summary>
        /// Milliseconds counted since the last emission; it is reset to zero on emission, so any
        /// time beyond 100 is discarded.
        /// </summary>
        int elapsed_time;

        public ParticleController()
        {
            particles =  new List<TraceParticle>();
            random = new Random();
        }

        /// <summary>
        /// Updates the trace effect.
        /// </summary>
        public void UpdateTrace(GameTime gameTime, Vector2 position, Vector2 direction)
        {
            // The int cast truncates fractional milliseconds, so a 16.67 ms frame adds 16.
            elapsed_time += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            // With 16 ms frames the total reaches 112 on the seventh call. That call emits a
            // particle and the count restarts from zero.
            if (elapsed_time > 100)
            {
                elapsed_time = 0;
            }
            else
                return;

            for (int i = 0; i < 1; i++)
            {
                Vector2 _velocity = AngleToV2((float)(random.NextDouble() * Math.PI * 2), 1.6f);
                _velocity = direction * _velocity.Length();
                _velocity = AngleToV2(_velocity);
                _velocity = Vector2.Zero;
                float _angle = (float)(random.NextDouble() * Math.PI * 2);
                float _angularVelocity = 0f;
                Vector4 _color = new Vector4(0.5f, 1f, 0.5f, 1f);
                float _size = 1f;
                int _ttl = 80;
                float _size_speed = -0f;
                float _alpha_speed = 0.02f;

                GenerateNewParticle(position, _velocity, _angle, _angularVelocity, _color, _size, _ttl, _size_speed, _alpha_speed);
            }
        }

        /// <summary>
        /// Generates a new particle
        /// </summary>
        private TraceParticle GenerateNewParticle(Vector2 position, Vector2 velocity, float angle, float angularVelocity, Vector4 color, float size, int ttl, float sizeVel, float alphaVel)
        {
            TraceParticle particle = new TraceParticle(position, velocity, angle, angularVelocity, color, size, ttl, sizeVel, alphaVel);
            particles.Add(particle);

            return particle;
        }

        public void Update(GameTime gameTime)
        {
            for (int particle = 0; particle < particles.Count; particle++)
            {
                particles[particle].Update();
                // A particle is dropped once its size, time to live or alpha (Color.W) is zero or
                // below.
                if (particles[particle].Size <= 0 ||
                    particles[particle].TTL <= 0 ||
                    particles[particle].Color.W <= 0)
                {
                    particles.RemoveAt(particle);
                    // RemoveAt shifts later items down one slot, so stepping the index back makes
                    // the next pass check the item that moved in, and none is skipped.
                    particle--;
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, Texture2D texture, Rectangle particle_source)
        {
            for (int particle = 0; particle < particles.Count; particle++)
            {
                particles[particle].Draw(spriteBatch, texture, particle_source);
            }
        }

        /// <summary>
        /// Turns an angle into a 2D vector, for finding the appropriate velocity of a particle
        /// </summary>
        public Vector2 AngleToV2(float angle, float length)
        {
            Vector2 newVector = Vector2.Zero;
            newVector.X = (float)Math.Cos(angle) * length;
            // Y is negated so that angles turn counterclockwise on a screen whose Y axis points
            // down; angle π/2 with length 2 gives (0, -2).
            newVector.Y = -(float)Math.Sin(angle) * length;
            return newVector;
        }

        public Vector2 AngleToV2(Vector2 direction)
        {
            // NextDouble lies in [0, 1), so each component gets an offset in [-0.25, 0.25) after
            // subtracting .5 and scaling by .5.
            return direction + new Vector2((float)random.NextDouble() - .5f, (float)random.NextDouble() - .5f) * .5f;
        }
    }
}
