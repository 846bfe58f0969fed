/*
 * Puffs smoke at the fixed point (200, 400) every half second, each puff drawing a count between
 * 10 and 20. It uses alpha blending, so ParticleManager draws it in the DrawNormal pass rather
 * than the additive one. The timer starts at zero, so the first puff comes on the first Update
 * with a positive frame time.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyMath;

namespace Particles
{
    public class ExplosionSmokeParticleSystem : ParticleSystem
    {
        const float TimeBetweenSmokePlumePuffs = 0.5f;
        float timeTillPuff;

        public ExplosionSmokeParticleSystem(int howManyEffects)
            : base(howManyEffects)
        {
        }
        protected override void InitializeConstants()
        {
            textureFilename = "smoke";

            minInitialSpeed = 20;
            maxInitialSpeed = 200;

            minAcceleration = -10;
            maxAcceleration = -50;

            minLifetime = 1.0f;
            maxLifetime = 2.5f;

            minScale = 1.0f;
            maxScale = 2.0f;

            minNumParticles = 10;
            maxNumParticles = 20;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            blendState = BlendState.AlphaBlend;
        }

        public override void Update(GameTime gameTime)
        {
            if (timeTillPuff < 0)
            {
                return;
            }

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            timeTillPuff -= dt;

            if (timeTillPuff < 0)
            {
                Vector2 where = new Vector2(200, 400);
                // Each puff replaces the particles array after handing the previous puff's active
                // particles back to the pool.
                AddParticles(where);
                // Resetting the timer instead of adding to it drops the overshoot: a frame that
                // ends 0.01 s past zero still waits a full 0.5 s for the next puff.
                timeTillPuff = TimeBetweenSmokePlumePuffs;
            }

            base.Update(gameTime);
        }
    }
}
