/*
 * Emits a rising smoke plume from a fixed point, releasing a batch of puffs about every half
 * second. Update counts timeTillPuff down, calls AddParticles when it goes negative and then lets
 * the base class advance the particles. The overrides of PickRandomDirection and
 * InitializeParticle shape each puff as it is created.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Linq;
using MyMath;

namespace Particles
{
    public class SmokePlumeParticleSystem : ParticleSystem
    {
        private const float TimeBetweenSmokePlumePuffs = 0.5f; // How quickly puffs of smoke appear.

        // Keep track of the time until the next puff of smoke.
        private float timeTillPuff;

        public SmokePlumeParticleSystem(int howManyEffects)
            : base(howManyEffects) { }

        protected override void InitializeConstants()
        {
            textureFilename = "smoke";

            minInitialSpeed = 20;
            maxInitialSpeed = 100;

            minAcceleration = 0;
            maxAcceleration = 0;

            minLifetime = 5.0f;
            maxLifetime = 7.0f;

            minScale = 0.5f;
            maxScale = 1.0f;

            minNumParticles = 7;
            maxNumParticles = 15;

            // Puffs turn at up to π/8 either way. With scale and opacity speeds at zero, they keep
            // their size and opacity for their 5 to 7 seconds.
            minRotationSpeed = -MathHelper.PiOver4 / 2.0f;
            maxRotationSpeed = MathHelper.PiOver4 / 2.0f;

            minScaleSpeed = 0f;
            maxScaleSpeed = 0;

            minOpacitySpeed = -0.0f;
            maxOpacitySpeed = -0.0f;

            blendState = BlendState.AlphaBlend;
        }

        protected override Vector2 PickRandomDirection()
        {
            float angle = RandomMath.RandomBetween(MathHelper.ToRadians(80), MathHelper.ToRadians(100)); // random direction between [-10, 10] degrees from straight up
            // Spherical coordinates
            Vector2 dir = Vector2.Zero;
            dir.X = (float)Math.Cos(angle);
            // Screen Y grows downward, so the sine is negated: at 90 degrees the direction is (0,
            // -1), and at 80 degrees it is about (0.17, -0.98), leaning right.
            dir.Y = -(float)Math.Sin(angle);
            return dir;
        }

        protected override void InitializeParticle(Particle p, Vector2 where)
        {
            base.InitializeParticle(p, where);
            // Adds a rightward push of 10 to 50 on top of the base setup, so puffs bend to the
            // right as they rise.
            p.Acceleration.X += RandomMath.RandomBetween(10, 50);
        }

        public override void Update(GameTime gameTime)
        {
            if (timeTillPuff < 0.0f)
            {
                return;
            }

            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            timeTillPuff -= elapsed;
            // timeTillPuff starts at 0, so the first update with any elapsed time emits at once.
            if (timeTillPuff < 0.0f)
            {
                // Emit new particles using our randomized initialize values
                Vector2 where = new Vector2(200, 400);
                AddParticles(where);
                // Any overshoot below zero is dropped: with 0.03-second updates the countdown
                // first goes negative on the 17th update, so puffs come every 0.51 seconds.
                timeTillPuff = TimeBetweenSmokePlumePuffs;
            }

            base.Update(gameTime);
        }
    }
}
