using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Effects
{
    /// <summary>
    /// A ball falling from P1 to P2 while t runs from 0 to 1, with a trail of particle_count
    /// fading, shrinking copies of its head. Landing is left to the subclass: t stops at 1.
    /// </summary>
    class AsteroidParticle
    {
        static SpriteSheet SpriteSheet;

        public bool Active;

        /// <summary>
        /// Progress along the path, 0 at P1 and 1 at P2.
        /// </summary>
        public float t;

        /// <summary>
        /// Length of the flight in steps of 1/60 s, so 30 means half a second.
        /// </summary>
        public float t_step = 30;

        public Vector2 P1;
        public Vector2 P2;

        /// <summary>
        /// Where the head is now and where it was one update earlier.
        /// </summary>
        public Vector2 targetPos;
        public Vector2 myLastpos;

        public string texture_name = "IceBall";
        public string sound_name = "IceAsteroid";

        Rectangle source;
        Vector2 origin;

        /// <summary>
        /// Earlier head positions, newest first; trail_length of them are filled.
        /// </summary>
        Vector2[] trail;
        int trail_length;

        /// <summary>
        /// Must run before any asteroid is built, since the constructor reads the sheet.
        /// </summary>
        public static void LoadContent(SpriteSheet sprite_sheet)
        {
            SpriteSheet = sprite_sheet;
        }

        public AsteroidParticle(int particle_count, Vector2 position)
        {
            trail = new Vector2[particle_count];
            P1 = position;
            P2 = position;
            targetPos = position;
            myLastpos = position;
            LoadParticles();
        }

        /// <summary>
        /// Takes the head sprite for texture_name, so subclasses call it again after changing the name.
        /// </summary>
        public void LoadParticles()
        {
            source = SpriteSheet.SourceRectangle(texture_name);
            origin = new Vector2(source.Width / 2f, source.Height / 2f);
            trail_length = 0;
        }

        public virtual void Update(GameTime game_time)
        {
            Update(game_time, P1);
        }

        /// <summary>
        /// Moves the head to position + (P2 - P1) * t, position being the start of the path.
        /// </summary>
        public void Update(GameTime game_time, Vector2 position)
        {
            t = Math.Min(1f, t + (float)game_time.ElapsedGameTime.TotalSeconds * 60f / t_step);

            myLastpos = targetPos;
            targetPos = position + (P2 - P1) * t;

            if (trail.Length == 0)
                return;
            for (int i = Math.Min(trail_length, trail.Length - 1); i > 0; i--)
            {
                trail[i] = trail[i - 1];
            }
            trail[0] = myLastpos;
            if (trail_length < trail.Length)
                trail_length++;
        }

        public void Draw(SpriteBatch sprite_batch)
        {
            if (!Active)
                return;

            // Oldest first, so the head ends up on top.
            for (int i = trail_length - 1; i >= 0; i--)
            {
                float k = 1f - (i + 1f) / (trail.Length + 1f);
                sprite_batch.Draw(SpriteSheet.Texture, trail[i], source, Color.White * (k * 0.6f), 0, origin, k, SpriteEffects.None, 0);
            }
            sprite_batch.Draw(SpriteSheet.Texture, targetPos, source, Color.White, 0, origin, 1f, SpriteEffects.None, 0);
        }
    }
}
