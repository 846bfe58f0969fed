/*
 * Sets up a fixed-parameter, additively blended particle system whose position, start delay and
 * tint come from the caller, and puts a delay-then-lifetime gate in front of the base update.
 * Until Delay milliseconds have accumulated, Update returns without calling the base. After that,
 * LifeTime counts five seconds down. Once it is negative, Active turns false, and ParticleManager
 * then releases the particles and drops the system.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyMath;

namespace Particles
{
    class BlastEffect : ParticleSystem
    {
        float LifeTime;
        int Delay;

        int elapsed_time;

        public BlastEffect(Vector2 position, int delay, Color color, int howManyEffects)
            : base(howManyEffects)
        {
            Position = position;
            Delay = delay;
            Color = color;
        }
        protected override void InitializeConstants()
        {
            textureFilename = "particle";

            elapsed_time = 0;

            minInitialSpeed = 0;
            maxInitialSpeed = 0;

            minAcceleration = 0;
            maxAcceleration = 0;

            minLifetime = 10.0f;
            maxLifetime = 10.0f;

            minScale = 0f;
            maxScale = 0f;

            minNumParticles = 5;
            maxNumParticles = 5;

            minRotationSpeed = 0;
            maxRotationSpeed = 0;

            minOpacity = 1;
            maxOpacity = 1;

            releaseRate = 1.0f / (64.0f);

            minScaleSpeed = 4f;
            maxScaleSpeed = 4f;

            minOpacitySpeed = -0.5f;
            maxOpacitySpeed = -0.5f;

            LifeTime = 5;

            blendState = BlendState.Additive;
        }

        public override void Update(GameTime gameTime)
        {
            // Each frame's milliseconds are truncated to int, so at 60 frames per second 16 is
            // added per frame, not 16.67.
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
