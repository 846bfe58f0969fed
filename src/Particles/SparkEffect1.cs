using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Main;

namespace Particles
{
    /// <summary>
    /// A spark burst emitted from a weapon's particle positions. The (position, color) constructor
    /// emits nothing, and automatic generation is switched off.
    /// </summary>
    class SparkEffect1 : ParticleSystem
    {
        private float LifeTime;
        private int Delay;
        private int elapsed_time;

        public SparkEffect1(Weapon w, int howManyEffects, int part_num_mult): base(howManyEffects)
        {
            Position = w.Position;
            Color = Main.TeamColors.GetObjectColors(w.Team);
            Vector2[] a = w.ParticlesPoses;
            int num = w.ParticlesPosesNumber;
            // The particle count is the weapon's position count times part_num_mult. The
            // two-argument constructor fixes the multiplier at 2.
            AddParticles(Position, a, num * part_num_mult);
        }
        public SparkEffect1(Weapon w, int howManyEffects): base(howManyEffects)
        {
            Position = w.Position;
            Color = Main.TeamColors.GetObjectColors(w.Team);
            Vector2[] a = w.ParticlesPoses;
            int num = w.ParticlesPosesNumber;
            AddParticles(Position, a, num * 2);
        }

        /// <summary>
        /// This overload only sets position and colour; particles must be added by the caller.
        /// </summary>
        public SparkEffect1(Vector2 position, Color color, int howManyEffects):base(howManyEffects)
        {
            Position = position;
            Color = color;
        }

        protected override void InitializeConstants()
        {
            textureFilename = "WeaponParticle";

            // set the amount of time that the spark effect is shown
            elapsed_time = 0;

            // Sets the bounds on initial velocity
            minInitialSpeed = 12.8f;
            // Initial speed ranges from 12.8 to 51.2.
            maxInitialSpeed = 12.8f * 4;

            // Sets the bounds on acceleration
            minAcceleration = -16;
            maxAcceleration = -32;

            // Sets the bounds on lifetime.
            minLifetime = 4.0f;
            maxLifetime = 4.0f;

            // Sets the bounds on scale
            minScale = 1f;
            maxScale = 1f;

            // Sets the bounds on how many particles we want to generate
            // per frame (per update).  Number of particles generated per frame
            // is a random value in [minNumParticles,maxNumParticles]
            minNumParticles = 48;
            maxNumParticles = 48;

            // Sets the bounds on rotation speed
            minRotationSpeed = 0f;
            maxRotationSpeed = 0;

            minOpacity = 0.1f;
            maxOpacity = 0.75f;

            // Sets the rate at which we release particles from the emitter
            releaseRate = 1f / 1024;

            // Sets the bounds on scale speed.  This is how quickly the particle
            // grows.
            minScaleSpeed = -0.05f;
            maxScaleSpeed = -0.05f;

            // Sets the bounds on opacity speed.  This is how quickly the particle
            // fades from opaque to transparent.  Set these to 0 if you do not want
            // to fade.
            minOpacitySpeed = -0.35f / 2f;
            // Fade rates are -0.175 to -0.27 per second, so a particle at opacity 0.75 needs about
            // 2.8 to 4.3 seconds to vanish, close to the 4-second lifetime.
            maxOpacitySpeed = -0.54f / 2f;

            // LifeTime of 3 is shorter than the 4-second particle lifetime, so Active turns false
            // while particles may still be visible.
            LifeTime = 3;
            Delay = 0;
            blendState = BlendState.Additive;
        }

        public override void Update(GameTime gameTime)
        {
            elapsed_time += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (elapsed_time < Delay)
                return;

            if (Active)
            {
                LifeTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (LifeTime < 0)
                    Active = false;
            }
            base.Update(gameTime);
        }

        /// <summary>
        /// Left empty so no particles are released over time; the only particles come from the
        /// weapon constructors.
        /// </summary>
        public override void GenerateParticles(float elapsedTime)
        {
        }
    }
}
