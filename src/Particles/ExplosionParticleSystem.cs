/*
 * Fires a burst at the fixed point (200, 400) every two seconds. Each particle gets an
 * acceleration that brings it to rest exactly at the end of its lifetime, so every burst spreads
 * fast and then settles. The timer starts at zero, so the first burst goes off on the first Update
 * with a positive frame time. After each burst the timer is reset to two seconds rather than
 * reduced, so any overshoot within a frame is dropped.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyMath;

namespace Particles
{
    public class ExplosionParticleSystem : ParticleSystem
    {
        const float TimeBetweenExplosions = 2f;
        float timeTillExplosion;

        public ExplosionParticleSystem(int howManyEffects)
            : base(howManyEffects)
        {
        }
        protected override void InitializeConstants()
        {
            textureFilename = "explosion";

            minInitialSpeed = 40;
            maxInitialSpeed = 500;

            minAcceleration = 0;
            maxAcceleration = 0;

            minLifetime = .50f;
            maxLifetime = 1f;

            minScale = .30f;
            maxScale = 1f;

            minNumParticles = 20;
            maxNumParticles = 25;

            minRotationSpeed = -MathHelper.PiOver4;
            maxRotationSpeed = MathHelper.PiOver4;

            blendState = BlendState.Additive;
        }

        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            base.InitializeParticle(p, where);

            // With velocity (300, 0) and Lifetime 0.5 the acceleration is (-600, 0), and after 0.5
            // s the velocity is zero.
            p.Acceleration = -p.Velocity / p.Lifetime;
        }

        public override void Update(GameTime gameTime)
        {
            if (timeTillExplosion < 0)
            {
                return;
            }

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;

            timeTillExplosion -= dt;
            if (timeTillExplosion < 0)
            {
                // AddParticles replaces the particles array after handing the earlier burst's
                // active particles back to the pool.
                AddParticles(new Vector2(200, 400));
                timeTillExplosion = TimeBetweenExplosions;
            }

            base.Update(gameTime);
        }
    }
}
