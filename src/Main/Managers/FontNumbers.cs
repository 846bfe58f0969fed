using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Main.Managers
{
    /// <summary>
    /// Bitmap font for digit strings, cut from a sprite sheet. The glyph of character c is the
    /// sheet region named name + c, so with the name "TowerInfo" the digit 7 is "TowerInfo7".
    /// </summary>
    public class FontNumbers
    {
        SpriteSheet sheet;
        string name;

        /// <summary>
        /// Extra pixels between two glyphs; a negative value makes them overlap.
        /// </summary>
        public int Space;

        public FontNumbers(SpriteSheet sheet, string name)
        {
            this.sheet = sheet;
            this.name = name;
        }

        /// <summary>
        /// Width is the sum of the glyph widths plus Space between each pair; height is that of
        /// the tallest glyph.
        /// </summary>
        public Vector2 MeasureString(string text)
        {
            Vector2 size = Vector2.Zero;
            for (int i = 0; i < text.Length; i++)
            {
                Rectangle glyph = sheet.SourceRectangle(name + text[i]);
                if (i > 0)
                    size.X += Space;
                size.X += glyph.Width;
                size.Y = Math.Max(size.Y, glyph.Height);
            }
            return size;
        }

        /// <summary>
        /// Draws the glyphs left to right from position, their tops on one line. The sprite batch
        /// must already be begun.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, Vector2 position, Color color, string text)
        {
            for (int i = 0; i < text.Length; i++)
            {
                Rectangle glyph = sheet.SourceRectangle(name + text[i]);
                spriteBatch.Draw(sheet.Texture, position, glyph, color);
                position.X += glyph.Width + Space;
            }
        }
    }
}
