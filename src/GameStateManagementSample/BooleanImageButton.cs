/*
 * Draws a two-state toggle button whose body image follows Value. Each image is either its own
 * texture or a source rectangle on the screen manager's menu sprite sheet, with an optional pair
 * of labels and an overlay while the button is active. The constructors pick one of those image
 * sources and size the button from the "on" image. Draw rebuilds the screen rectangle from
 * Position and Size on every call, so moving or resizing the button needs no extra step.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GameStateManagement;

namespace GameStateManagementSample
{
    class BooleanImageButton : BooleanButton
    {
        /// <summary>
        /// Filled by the texture constructor; when non-null, Draw uses them in preference to the
        /// source rectangles.
        /// </summary>
        public Texture2D GraphicOn, GraphicOff;
        /// <summary>
        /// Source rectangles into the menu sheet, used whenever the matching texture field is null.
        /// </summary>
        public Rectangle GraphicOn1, GraphicOff1, GraphicActive1;
        public bool DrawText;
        Rectangle rectangle;
        public Vector2 TextPosOffset = new Vector2();
        public BooleanImageButton(string option, bool value, Texture2D graphic_on, Texture2D graphic_off):base(option, value)
        {
            GraphicOn = graphic_on;
            GraphicOff = graphic_off;
            DrawText = false;

            // Both states take the size of the "on" image, and Draw stretches the "off" image to
            // that rectangle if its size differs.
            Size.X = graphic_on.Width;
            Size.Y = graphic_on.Height;
        }

        public BooleanImageButton(string option, bool value, Rectangle graphic_on, Rectangle graphic_off)
            : base(option, value)
        {
            GraphicOn1 = graphic_on;
            GraphicOff1 = graphic_off;
            DrawText = false;

            Size.X = graphic_on.Width;
            Size.Y = graphic_on.Height;
        }

        public BooleanImageButton(string option, bool value, Rectangle graphic_on, Rectangle graphic_off, Rectangle graphic_active)
            : base(option, value)
        {
            GraphicOn1 = graphic_on;
            GraphicOff1 = graphic_off;
            GraphicActive1 = graphic_active;
            DrawText = false;

            Size.X = graphic_on.Width;
            Size.Y = graphic_on.Height;
        }

        public BooleanImageButton(string option, string[] option_vals, bool value,  Rectangle graphic_on, Rectangle graphic_off, Rectangle graphic_active)
            : base(option, option_vals, value)
        {
            GraphicOn1 = graphic_on;
            GraphicOff1 = graphic_off;
            GraphicActive1 = graphic_active;
            DrawText = false;

            Size.X = graphic_on.Width;
            Size.Y = graphic_on.Height;
        }

        public override void Draw(GameScreen screen)
        {
            SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;
            SpriteFont font = screen.ScreenManager.MainMenuButtonTextFont;

            rectangle = new Rectangle((int)Position.X, (int)Position.Y, (int)Size.X, (int)Size.Y);

            // Labels are laid out against the width of GetLongestString's result, so the text
            // block stays in place when Value flips.
            Vector2 text_size = font.MeasureString(GetLongestString());
            Vector2 textPosition = new Vector2(rectangle.Center.X, rectangle.Center.Y) - text_size / 2;
            // Truncates the centred position to whole pixels; TextPosOffset is added afterwards,
            // so a fractional offset brings back a sub-pixel position.
            textPosition.X = (int)textPosition.X;
            textPosition.Y = (int)textPosition.Y;

            textPosition += TextPosOffset;
            if (Value)
            {
                if (GraphicOn != null)
                    spriteBatch.Draw(GraphicOn, rectangle, FillColor * Alpha);
                else
                    spriteBatch.Draw(screen.ScreenManager.MenuTexure.Texture, rectangle, GraphicOn1, FillColor * Alpha);
                if (DrawText)
                {
                    spriteBatch.DrawString(font, Text1, textPosition, TextColorOn * Alpha);
                    // Text2 starts after Text1 plus half of the space the two labels leave in the
                    // measured width: with a width of 100, Text1 of 40 and Text2 of 30, the gap is
                    // 30, so Text2 goes 40 + 15 = 55 pixels right of textPosition.
                    Vector2 new_loc = new Vector2(font.MeasureString(Text1).X + (text_size.X - font.MeasureString(Text1).X - font.MeasureString(Text2).X) / 2, 0);
                    spriteBatch.DrawString(font, Text2, textPosition + new_loc, TextColorOn * Alpha);
                }
            }
            else
            {
                if (GraphicOff != null)
                    spriteBatch.Draw(GraphicOff, rectangle, FillColor * Alpha);
                else
                    spriteBatch.Draw(screen.ScreenManager.MenuTexure.Texture, rectangle, GraphicOff1, FillColor * Alpha);
                if(DrawText)
                {
                    spriteBatch.DrawString(font, Text1, textPosition, TextColorOff * Alpha);
                    Vector2 new_loc = new Vector2(font.MeasureString(Text1).X + (text_size.X - font.MeasureString(Text1).X - font.MeasureString(Text2).X) / 2, 0);
                    spriteBatch.DrawString(font, Text2, textPosition + new_loc, TextColorOff * Alpha);
                }
            }
            if (IsActive)
            {
                Vector2 active_graphic_pos = new Vector2(rectangle.X, rectangle.Y);
                // The active overlay always comes from GraphicActive1 on the menu sheet, even for
                // buttons built from textures. It is drawn at its own size, from the top-left
                // corner plus GraphicActiveShift.
                spriteBatch.Draw(screen.ScreenManager.MenuTexure.Texture, active_graphic_pos + GraphicActiveShift, GraphicActive1, FillColor * Alpha);
            }
        }
    }
}
