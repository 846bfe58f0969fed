/*
 * Emits smoke continuously at Position, one particle every 1/64 s, into up to 128 slots. It has no
 * lifetime of its own, so it stays active until Stop is called, and ParticleManager.AddSmoke hands
 * the instance back for that.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyMath;

namespace Particles
{
    class SmokeEffect : ParticleSystem
    {

        public SmokeEffect(Vector2 position, int howManyEffects)
            : base(howManyEffects)
        {

            Position = position;
            // Allocates an empty array only. Emitted particles go through GenerateParticles into
            // its free slots.
            InitParticles(position);
        }

        protected override void InitializeConstants()
        {
            textureFilename = "smoke";

            minInitialSpeed = 8;
            maxInitialSpeed = 24;

            minAcceleration = 0;
            maxAcceleration = 0;

            minLifetime = 1.0f;
            maxLifetime = 1.0f;

            minScale = 0f;
            maxScale = 0f;

            minNumParticles = 128;
            maxNumParticles = 128;

            minRotationSpeed = 1;
            maxRotationSpeed = 1;

            minScale = 0.35f;
            maxScale = 0.70f;

            minOpacity = 0.75f;
            maxOpacity = 1.00f;

            minScaleSpeed = 0.25f;
            maxScaleSpeed = 0.25f;

            // With zero opacity speed and a growing scale, a particle never fails Particle.Active,
            // so its slot is never freed. Once all slots are filled (128 at most, two seconds at
            // this rate), emission stops.
            minOpacitySpeed = 0f;
            maxOpacitySpeed = 0f;

            releaseRate = 1f / 64.0f;

            Color = Color.White;

            blendState = BlendState.Additive;
        }

    }
}
