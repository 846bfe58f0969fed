/*
 * Configures an additively blended smoke particle system at a caller-given position and tint. Its
 * base update starts only after a 100 ms delay, and the system deactivates four seconds after
 * that. Particles spread in any direction at 16 to 128 units per second, spin at 1 to 2 radians
 * per second and fade by 0.3 per second.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyMath;

namespace Particles
{
    class ExplosionSmokeEffect : ParticleSystem
    {
        float LifeTime;
        int Delay;

        int elapsed_time;

        public ExplosionSmokeEffect(Vector2 position, Color color, int howManyEffects)
            : base(howManyEffects)
        {
            Position = position;
            Color = color;
        }

        protected override void InitializeConstants()
        {
            textureFilename = "smoke";

            elapsed_time = 0;

            minInitialSpeed = 16;
            maxInitialSpeed = 128;

            minAcceleration = -8;
            maxAcceleration = -32;

            minLifetime = 4.0f;
            maxLifetime = 4.0f;

            minScale = 0.25f;
            maxScale = 0.50f;

            minNumParticles = 64;
            maxNumParticles = 64;

            minRotationSpeed = 1;
            maxRotationSpeed = 2;

            minOpacity = 0.75f;
            maxOpacity = 0.1f;

            releaseRate = 1f / (1024.0f);

            minScaleSpeed = 0.9f;
            maxScaleSpeed = 0.9f;

            minOpacitySpeed = -0.3f;
            maxOpacitySpeed = -0.3f;

            LifeTime = 4;
            Delay = 100;

            blendState = BlendState.Additive;
        }

        public override void Update(GameTime gameTime)
        {
            // At 60 frames per second each frame adds 16 ms, so the delay passes on the seventh
            // frame, at 112 ms.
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
