using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Particles
{
    /// <summary>
    /// A one-shot burst of coloured sparks emitted once from the constructor, then left to fade
    /// out.
    /// </summary>
    class SparkEffect : ParticleSystem
    {
        private float LifeTime;
        private int Delay;
        private int elapsed_time;

        public SparkEffect(Vector2 position, Color color, int howManyEffects):base(howManyEffects)
        {
            Position = position;
            Color = color;
            // The burst is added at construction, so the effect is visible from its first update
            // without any emitter running.
            AddParticles(position);
        }

        protected override void InitializeConstants()
        {
            textureFilename = "WeaponParticle";

            // set the amount of time that the spark effect is shown
            elapsed_time = 0;

            // Sets the bounds on initial velocity
            minInitialSpeed = 10f;
            maxInitialSpeed = 40f;

            // Sets the bounds on acceleration
            minAcceleration = -16;
            // The bounds run from -16 down to -32, so particles slow down along their direction of
            // travel.
            maxAcceleration = -32;

            // Sets the bounds on lifetime.
            minLifetime = 4.0f;
            // Every spark lives exactly 4 seconds. At -0.6 opacity per second, even the most
            // opaque start of 0.75 reaches zero after about 1.25 seconds.
            maxLifetime = 4.0f;

            // Sets the bounds on scale
            minScale = .2f;
            maxScale = .5f;

            // Sets the bounds on how many particles we want to generate
            // per frame (per update).  Number of particles generated per frame
            // is a random value in [minNumParticles,maxNumParticles]
            minNumParticles = 16;
            maxNumParticles = 24;

            // Sets the bounds on rotation speed
            minRotationSpeed = 0f;
            maxRotationSpeed = 0;

            minOpacity = 0.1f;
            maxOpacity = 0.75f;

            // Sets the rate at which we release particles from the emitter
            releaseRate = 1f / 1024;

            // Sets the bounds on scale speed.  This is how quickly the particle
            // grows.
            minScaleSpeed = -0.01f;
            maxScaleSpeed = -0.01f;

            // Sets the bounds on opacity speed.  This is how quickly the particle
            // fades from opaque to transparent.  Set these to 0 if you do not want
            // to fade.
            minOpacitySpeed = -0.6f;
            maxOpacitySpeed = -0.6f;

            // LifeTime of 4 matches the particle lifetime, so the system turns inactive roughly
            // when the burst has died out.
            LifeTime = 4;
            Delay = 0;

            blendState = BlendState.Additive;
        }

        public override void Update(GameTime gameTime)
        {
            // Milliseconds are truncated to int each frame, so frames shorter than 1 ms add
            // nothing to elapsed_time.
            elapsed_time += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            // With Delay at 0 and elapsed_time never negative, this return is never taken.
            if (elapsed_time < Delay)
                return;

            if (Active)
            {
                LifeTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                // After the countdown passes zero Active is cleared, but base.Update still runs
                // every frame.
                if (LifeTime < 0)
                    Active = false;
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Left empty so no particles are emitted beyond the constructor burst.
        /// </summary>
        public override void GenerateParticles(float elapsedTime)
        {
        }
    }
}
