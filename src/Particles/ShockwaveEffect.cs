/*
 * Emits one burst of ring sprites at construction, all at the same point, and afterwards only
 * animates them, because GenerateParticles is overridden to do nothing. The rings neither move nor
 * turn. Each grows 1.5 to 2.5 scale units per second while fading, so the burst shows rings
 * expanding at slightly different speeds. The system deactivates four seconds after its first
 * Update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyMath;

namespace Particles
{
    class ShockwaveEffect : ParticleSystem
    {
        float LifeTime;
        int Delay;

        int elapsed_time;

        public ShockwaveEffect(Vector2 position,Color color, int howManyEffects) : base(howManyEffects)
        {
            Position = position;
            Color = color;
            AddParticles(position);
        }

        protected override void InitializeConstants()
        {
            textureFilename = "Ring";

            elapsed_time = 0;

            minInitialSpeed = 0;
            maxInitialSpeed = 0;

            minAcceleration = 0;
            maxAcceleration = 0;

            minLifetime = 4.0f;
            maxLifetime = 4.0f;

            minScale = 0.5f;
            maxScale = 0.5f;

            minNumParticles = 12;
            maxNumParticles = 15;

            minRotation = 0;
            maxRotation = 0;

            minRotationSpeed = 0;
            maxRotationSpeed = 0;

            minOpacity = 0.25f;
            // Opacity can start above 1, and Particle.Update clamps it on the first step. A ring
            // starting at 1 and fading by 1 per second fails Particle.Active after 0.95 s.
            maxOpacity = 1.75f;

            releaseRate = 1.0f / (2048.0f);

            minScaleSpeed = 1.5f;
            maxScaleSpeed = 2.5f;
            
            minOpacitySpeed = -1f;
            maxOpacitySpeed = -1.5f;

            LifeTime = 4;
            Delay = 0;

            blendState = BlendState.Additive;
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
