/*
 * A random 4 to 12 second pause counts down, then Strike replaces the bolt with a new polyline
 * from a random point on the top edge and starts a 0.35 s flash. Draw renders the bolt only while
 * the flash lasts, dimmer and thinner on higher layers.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyMath;
using SpriteSheetRuntime;

namespace Effects
{
    /// <summary>
    /// Faint lightning far behind the play area. Every 4 to 12 seconds a jagged bolt runs from the
    /// top edge into the upper half and fades out. Deeper layers (higher numbers) draw dimmer and
    /// thinner bolts.
    /// </summary>
    class LightningManager
    {
        const float FlashTime = 0.35f;
        const float MinPause = 4f;
        const float MaxPause = 12f;

        Rectangle pixel;
        int layer;
        Point size;

        List<Vector2> bolt = new List<Vector2>();
        float next_strike;
        float flash;

        public LightningManager(SpriteSheet sprite_sheet, int layer, Point size)
        {
            pixel = sprite_sheet.SourceRectangle("pixel");
            this.layer = layer;
            this.size = size;
            next_strike = RandomMath.RandomBetween(MinPause, MaxPause);
        }

        public void Update(GameTime game_time)
        {
            float dt = (float)game_time.ElapsedGameTime.TotalSeconds;
            if (flash > 0)
                flash -= dt;

            next_strike -= dt;
            if (next_strike <= 0)
            {
                Strike();
                next_strike = RandomMath.RandomBetween(MinPause, MaxPause);
            }
        }

        void Strike()
        {
            bolt.Clear();
            int segments = RandomMath.Random.Next(8, 15);
            // The bolt ends 20% to 50% of the way down. Each of the 8 to 14 segments drops end_y /
            // segments and shifts up to that far sideways; for example, end_y 288 over 12 segments
            // gives steps of 24 down and up to 24 across.
            float end_y = RandomMath.RandomBetween(0.2f, 0.5f) * size.Y;
            Vector2 point = new Vector2(RandomMath.RandomBetween(0, size.X), 0);
            bolt.Add(point);
            for (int i = 0; i < segments; i++)
            {
                point.Y += end_y / segments;
                point.X += RandomMath.RandomBetween(-1f, 1f) * end_y / segments;
                bolt.Add(point);
            }
            flash = FlashTime;
        }

        public void Draw(SpriteBatch sprite_batch, Texture2D texture)
        {
            if (flash <= 0)
                return;

            // On layer 2 with half the flash left, alpha is 0.5 * 0.5 / 2 = 0.125 and the width is
            // 1.5.
            Color color = new Color(180, 200, 255) * (0.5f * flash / FlashTime / layer);
            float width = 3f / layer;
            for (int i = 1; i < bolt.Count; i++)
            {
                Vector2 d = bolt[i] - bolt[i - 1];
                // The pixel region is rotated to each segment's angle and stretched by the
                // segment's length along x and by width across.
                sprite_batch.Draw(texture, bolt[i - 1], pixel, color, (float)Math.Atan2(d.Y, d.X),
                    new Vector2(0, 0.5f), new Vector2(d.Length(), width), SpriteEffects.None, 0);
            }
        }
    }
}
