using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Main.Towers;

namespace Particles
{
    /// <summary>
    /// Shock ring of a nuclear or neutron bomb. A ring of particles leaves Position at a fixed
    /// speed, and radius follows it, so HomeManager and WeaponManger can hit whatever the ring
    /// passes. The wave ends once the ring has passed the screen corners.
    /// </summary>
    class ParticleWave : ParticleSystem
    {
        /// <summary>
        /// Pixels per second. At 60 frames a second the ring moves about 5 px a frame, well inside
        /// the 15 px band HomeManager tests towers against.
        /// </summary>
        const float Speed = 320f;

        public float radius;

        public bool AffectTowers;

        public List<Tower> Towers;

        float max_radius;

        public ParticleWave(Vector2 position, Vector2 screen_size, Color color, int howManyEffects)
            : base(howManyEffects)
        {
            Position = position;
            Color = color;
            // Half the screen diagonal: from the centre this reaches every corner.
            max_radius = screen_size.Length() / 2;

            // Every particle starts at the centre and leaves it along its own spoke of the ring.
            List<Vector2> poses = new List<Vector2>();
            for (int i = 0; i < maxNumParticles; i++)
            {
                poses.Add(Vector2.Zero);
            }
            AddParticles(position, poses);

            for (int i = 0; i < particles.Length; i++)
            {
                float angle = MathHelper.TwoPi * i / particles.Length;
                particles[i].Velocity = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle)) * Speed;
            }
        }

        protected override void InitializeConstants()
        {
            textureFilename = "WeaponParticle";

            minInitialSpeed = 0;
            maxInitialSpeed = 0;

            minAcceleration = 0;
            maxAcceleration = 0;

            minLifetime = 4.0f;
            maxLifetime = 4.0f;

            minScale = 1f;
            maxScale = 1f;

            minNumParticles = 180;
            maxNumParticles = 180;

            minRotationSpeed = 0;
            maxRotationSpeed = 0;

            minScaleSpeed = 0;
            maxScaleSpeed = 0;

            // Opacity stays fixed, so the particles live as long as the wave does.
            minOpacity = 1f;
            maxOpacity = 1f;

            minOpacitySpeed = 0;
            maxOpacitySpeed = 0;

            blendState = BlendState.Additive;
        }

        public override void Update(GameTime gameTime)
        {
            if (Active)
            {
                radius += Speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (radius > max_radius)
                    Active = false;
            }

            base.Update(gameTime);
        }

        /// <summary>
        /// Left empty so only the constructor's ring exists.
        /// </summary>
        public override void GenerateParticles(float elapsedTime)
        {
        }
    }
}
