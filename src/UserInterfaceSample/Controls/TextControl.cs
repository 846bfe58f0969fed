using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace UserInterfaceSample.Controls
{
    /// <summary>
    /// Displays a single string in a font and colour. Changes to the text or font trigger an
    /// auto-size recalculation based on the measured string.
    /// </summary>
    public class TextControl : Control
    {
        private SpriteFont font;

        private string text;
        
        public Color Color;

        public string Text
        {
            get { return text; }
            set 
            {
                // Setting the same value again skips InvalidateAutoSize and so avoids needless
                // re-layout.
                if (text != value)
                {
                    text = value;
                    InvalidateAutoSize();
                }
            }
        }

        public SpriteFont Font
        {
            get { return font; }
            set 
            {
                if (font != value)
                {
                    font = value;
                    InvalidateAutoSize();
                }
            }
        }

        /// <summary>
        /// Leaves font null, so Font must be assigned before ComputeSize or Draw, as both pass it
        /// to the font or SpriteBatch.
        /// </summary>
        public TextControl()
            : this(string.Empty, null, Color.White, Vector2.Zero)
        {
        }

        public TextControl(string text, SpriteFont font)
            : this(text, font, Color.White, Vector2.Zero)
        {
        }
        
        public TextControl(string text, SpriteFont font, Color color)
            : this(text, font, color, Vector2.Zero)
        {
        }

        /// <summary>
        /// Writes the fields directly, so construction does not call InvalidateAutoSize.
        /// </summary>
        public TextControl(string text, SpriteFont font, Color color, Vector2 position)
        {
            this.text = text;
            this.font = font;
            Position = position;
            Color = color;
        }

        public override void Draw(DrawContext context)
        {
            base.Draw(context);
            // Calls base.Draw first, so the text draws over anything the base control draws, at
            // the offset from the context.
            context.SpriteBatch.DrawString(font, Text, context.DrawOffset, Color);
        }

        public override Vector2 ComputeSize()
        {
            return font.MeasureString(Text);
        }
    }
}
