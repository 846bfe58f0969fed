/*
 * The field holds 150 stars in parallel arrays that GenerateStars fills, so GenerateStars must run
 * before Update or Draw, and running it again makes a fresh field. Update drifts each star left by
 * its speed and advances its twinkle phase. Draw renders each star as the sheet's pixel scaled by
 * its size, with a sine brightness times the given alpha.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MyMath;
using SpriteSheetRuntime;

namespace Effects
{
    /// <summary>
    /// Twinkling star field drifting slowly to the left over the menu background. Stars leaving
    /// the left edge come back on the right.
    /// </summary>
    class StarManager2
    {
        const int StarsNumber = 150;

        SpriteSheet sprite_sheet;
        Rectangle pixel;
        Vector2 screen_size;

        Vector2[] positions;
        float[] speeds;
        float[] sizes;
        float[] phases;
        float[] twinkle_speeds;

        public StarManager2(SpriteSheet sprite_sheet, Vector2 screen_size)
        {
            this.sprite_sheet = sprite_sheet;
            this.screen_size = screen_size;
            pixel = sprite_sheet.SourceRectangle("pixel");
        }

        public void GenerateStars()
        {
            positions = new Vector2[StarsNumber];
            speeds = new float[StarsNumber];
            sizes = new float[StarsNumber];
            phases = new float[StarsNumber];
            twinkle_speeds = new float[StarsNumber];

            for (int i = 0; i < StarsNumber; i++)
            {
                positions[i] = new Vector2(RandomMath.RandomBetween(0, screen_size.X), RandomMath.RandomBetween(0, screen_size.Y));
                // Bigger stars look nearer, so they drift faster.
                sizes[i] = RandomMath.RandomBetween(1, 3);
                // Sizes of 1 to 3 give speeds of 3 to 9 pixels per second, so a size-2 star takes
                // about 213 s to cross 1280 pixels.
                speeds[i] = sizes[i] * 3;
                phases[i] = RandomMath.RandomBetween(0, MathHelper.TwoPi);
                twinkle_speeds[i] = RandomMath.RandomBetween(1, 4);
            }
        }

        public void Update(GameTime game_time)
        {
            float dt = (float)game_time.ElapsedGameTime.TotalSeconds;
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i].X -= speeds[i] * dt;
                // A star that passes zero comes back the same distance in from the right: at x 2,
                // a step of 6 puts it at width - 4.
                if (positions[i].X < 0)
                    positions[i].X += screen_size.X;
                phases[i] += twinkle_speeds[i] * dt;
            }
        }

        public void Draw(SpriteBatch sprite_batch, float alpha)
        {
            for (int i = 0; i < positions.Length; i++)
            {
                // Brightness swings from 0.2 to 1 with a period of about 1.6 to 6.3 s, and an
                // alpha of 0 hides the whole field.
                float brightness = 0.6f + 0.4f * (float)Math.Sin(phases[i]);
                sprite_batch.Draw(sprite_sheet.Texture, positions[i], pixel, Color.White * (brightness * alpha), 0,
                    Vector2.Zero, sizes[i], SpriteEffects.None, 0);
            }
        }
    }
}
