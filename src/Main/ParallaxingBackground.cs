/*
 * Scrolls a row of copies of one texture sideways by a fixed step on each update, and moves any
 * copy that leaves one end over to the other end so the row looks endless. Initialize loads the
 * texture and lays the copies side by side starting at X = 0. It must run before Update or Draw,
 * because both walk the positions array.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Main
{
    class ParallaxingBackground
    {
        private String texture_name;

        private Texture2D texture;
        private Vector2[] positions;
        int speed;

        public void Initialize(ContentManager content, String texturePath, int ScreenSize, int speed)
        {
            texture_name = texturePath;
            texture = content.Load<Texture2D>(texturePath);
            this.speed = speed;
            // One more copy than needed to cover the screen so a gap never shows while scrolling,
            // e.g. screen 800 and width 256 gives ceil(800/256)+1 = 5 copies.
            positions = new Vector2[(ScreenSize + texture.Width - 1) / texture.Width + 1];
            for (int i = 0; i < positions.Length; i++)
            {
                positions[i] = new Vector2(i * texture.Width, 0);
            }
        }

        public void Update()
        {
            for (int i = 0; i < positions.Length; i++)
            {
                // A negative speed moves the row left and a positive speed moves it right. A speed
                // of 0 takes the leftward branch and nothing moves.
                positions[i].X += speed;

                if (speed <= 0)
                {
                    // A copy that is fully off the left edge jumps right by the whole row width.
                    // For example, width 256 with 5 copies turns X = −256 into −256 + 1280 = 1024.
                    if (positions[i].X <= -texture.Width)
                    {
                        positions[i].X = texture.Width * positions.Length + positions[i].X;
                    }
                }
                else
                {
                    // Moving right, a copy at or past the last slot jumps back by the row width.
                    // For example, width 256 with 5 copies turns X = 1024 into 1024 − 1280 = −256.
                    if (positions[i].X >= texture.Width * (positions.Length - 1))
                    {
                        positions[i].X = positions[i].X - positions.Length * texture.Width;
                    }
                }

            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {

            for (int i = 0; i < positions.Length; i++)
            {
                spriteBatch.Draw(texture, positions[i], Color.White);
            }
        }
    }
}
