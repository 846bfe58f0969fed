/*
 * Configures an additively blended particle system at a caller-given position and tint. Its
 * particles stay where they spawn, since speed and acceleration are zero, and grow while they
 * fade. Update has the same gate as the other effects. Delay is zero, so the four-second LifeTime
 * countdown starts on the first frame, and once it goes negative Active turns false.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyMath;

namespace Particles
{
    class BrashEffect : ParticleSystem
    {
        float LifeTime;
        int Delay;

        int elapsed_time;

        public BrashEffect(Vector2 position, Color color, int howManyEffects) : base(howManyEffects)
        {
            Position = position;
            Color = color;
        }

        protected override void InitializeConstants()
        {
            textureFilename = "smoke";
            textureFilename = "Brash";

            elapsed_time = 0;

            minInitialSpeed = 0;
            maxInitialSpeed = 0;

            minAcceleration = 0;
            maxAcceleration = 0;

            minLifetime = 4.0f;
            maxLifetime = 4.0f;

            minScale = 0.05f;
            maxScale = 0.02f;

            minNumParticles = 1;
            maxNumParticles = 1;

            minRotationSpeed = 0;
            maxRotationSpeed = 0;

            minOpacity = 1;
            maxOpacity = 1;

            releaseRate = 1.0f / (2048.0f);

            minScaleSpeed =  3.1f;
            maxScaleSpeed =  5.1f;

            // Opacity starts at 1 and drops 1.9 per second, so Particle.Active fails once it
            // reaches 0.05, after about 0.5 s (0.95 / 1.9).
            minOpacitySpeed = -1.9f;
            maxOpacitySpeed = -1.9f;

            LifeTime = 4;
            Delay = 0;

            blendState = BlendState.Additive;

            minDirectionAngle = (float)(Math.PI) * 5f / 4f;
            maxDirectionAngle = (float)(Math.PI) * 7f / 4f;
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
    }
}
