using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Effects
{
    /// <summary>
    /// Particles sucked into a black hole. Each one starts at its spiral end and circles into the
    /// centre on a spiral flattened vertically like the hole's disc, shrinking and fading on the way.
    /// </summary>
    class ParticleSpiralManager
    {
        /// <summary>
        /// BlackHole adds a particle every frame a shot touches it, so the oldest are dropped past
        /// this count.
        /// </summary>
        const int MaxParticles = 256;

        const float LifeTime = 0.8f;
        const float Turns = 1.25f;
        // Same y-radius factor as BlackHole.DrawSpiral.
        const float FlattenY = 0.5879f;

        static SpriteSheet SpriteSheet;
        static Rectangle source;
        static Vector2 origin;

        class SpiralParticle
        {
            public Vector2 Center;
            public float Radius;
            public float Angle;
            public Color Color;
            public float Age;
        }

        List<SpiralParticle> particles = new List<SpiralParticle>();

        /// <summary>
        /// Level loads the sheet after its black holes are built, so only drawing reads it.
        /// </summary>
        public static void LoadContent(SpriteSheet sprite_sheet)
        {
            SpriteSheet = sprite_sheet;
            source = sprite_sheet.SourceRectangle("particle1");
            origin = new Vector2(source.Width / 2f, source.Height / 2f);
        }

        public void AddParticle(Vector2 center, Vector2 spiral_end, Color color)
        {
            if (particles.Count >= MaxParticles)
                particles.RemoveAt(0);

            // The start point is taken back to the unflattened circle the spiral runs on.
            Vector2 d = spiral_end - center;
            d.Y /= FlattenY;

            SpiralParticle p = new SpiralParticle();
            p.Center = center;
            p.Radius = d.Length();
            p.Angle = (float)Math.Atan2(d.Y, d.X);
            p.Color = color;
            particles.Add(p);
        }

        public void Update(GameTime game_time)
        {
            float dt = (float)game_time.ElapsedGameTime.TotalSeconds;
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                particles[i].Age += dt;
                if (particles[i].Age >= LifeTime)
                    particles.RemoveAt(i);
            }
        }

        public void Draw(SpriteBatch sprite_batch)
        {
            foreach (SpiralParticle p in particles)
            {
                float k = p.Age / LifeTime;
                float r = p.Radius * (1 - k);
                float angle = p.Angle + k * Turns * MathHelper.TwoPi;
                Vector2 pos = p.Center + new Vector2((float)Math.Cos(angle) * r, (float)Math.Sin(angle) * r * FlattenY);

                sprite_batch.Draw(SpriteSheet.Texture, pos, source, p.Color * (1 - k), 0, origin, 1 - k * 0.7f, SpriteEffects.None, 0);
            }
        }
    }
}
