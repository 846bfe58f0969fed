/*
 * Emits one burst of fire particles at construction, with a count drawn between 6 and 14, and
 * afterwards only animates them, because GenerateParticles is overridden to do nothing. The burst
 * is made in the constructor body, after the base constructor has run InitializeConstants, so the
 * ranges below are already in place. Particles leave upward, since angles from 5π/4 to 7π/4 have a
 * negative sine on a y-down screen, and start within ±10 units of the emitter horizontally. The
 * system deactivates ten seconds after its first Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyMath;

namespace Particles
{
    class ExplosionEffect : ParticleSystem
    {
        float LifeTime;
        int Delay;

        int elapsed_time;

        public ExplosionEffect(Vector2 position,Color color, int howManyEffects)
            : base(howManyEffects)
        {
            Position = position;
            Color = color;
            AddParticles(position);
        }

        protected override void InitializeConstants()
        {
            textureFilename = "fire";

            elapsed_time = 0;

            minInitialSpeed = 8;
            maxInitialSpeed = 16;

            // Acceleration is applied along the same direction as the velocity, so a negative
            // value slows the particle: speed 12 with acceleration -12 reaches zero after one
            // second and then moves back the other way.
            minAcceleration = -8;
            maxAcceleration = -16;

            minLifetime = 4.0f;
            maxLifetime = 4.0f;

            minScale = 0.50f;
            maxScale = 0.75f;

            minNumParticles = 6;
            maxNumParticles = 14;

            minRotationSpeed = 0;
            maxRotationSpeed = 0;

            minOpacity = 0.25f;
            maxOpacity = 0.75f;

            releaseRate = 1.0f / (2048.0f);

            minScaleSpeed = 0.9f;
            maxScaleSpeed = 0.9f;

            minOpacitySpeed = -0.6f;
            maxOpacitySpeed = -0.6f;

            LifeTime = 10;
            Delay = 0;

            blendState = BlendState.Additive;

            minDirectionAngle = (float)(Math.PI) * 5f / 4f;
            maxDirectionAngle = (float)(Math.PI) * 7f / 4f;

            minPosX = -10;
            maxPosX = 10;
        }

        public override void Update(GameTime gameTime)
        {
            elapsed_time = elapsed_time + (int)gameTime.ElapsedGameTime.TotalMilliseconds; ;
            if (elapsed_time < Delay)
            {
                return;
            }

            if (Active)
            {
                LifeTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (LifeTime < 0)
                    Active = false;
            }

            base.Update(gameTime);
        }

        public override void GenerateParticles(float elapsedTime)
        {
        }
    }
}
