/*
 * Rectangular menu buttons that hit-test screen taps, raise a Tapped event with a click sound, and
 * draw themselves as a filled box with a border and centred text. HandleTap and HandlePress first
 * divide the tap by the retina scale factor when that setting is on. They then test the tap
 * against Position and Size, and either fire OnTapped or only record IsPressed. BooleanButton adds
 * an on/off value whose text is rebuilt from an option label and a two-entry options array. Each
 * handled tap flips that value before the Tapped subscribers run.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System;

namespace GameStateManagementSample
{
    class Button
    {
        // Tapped event.
        public event EventHandler<EventArgs> Tapped;

        // Touch area.
        protected Rectangle rectangle;
        private Vector2 position = Vector2.Zero;
        public Vector2 Position
        {
            get { return position; }
            set
            {
                position = value;
                update_rectangle();
            }
        }
        public float PX
        {
            get { return Position.X; }
            set
            {
                // Writes the backing field because Position returns a copy of the Vector2 struct,
                // so assigning Position.X would not compile; the rectangle is then rebuilt as in
                // the Position setter.
                position.X = value;
                update_rectangle();
            }
        }
        public float PY
        {
            get { return Position.Y; }
            set
            {
                position.Y = value;
                update_rectangle();
            }
        }
        public Vector2 Size = new Vector2(250, 75);
        protected virtual void update_rectangle()
        {
            rectangle = new Rectangle((int)Position.X, (int)Position.Y, (int)Size.X, (int)Size.Y);
        }

        public int BorderThickness = 4;
        public Color BorderColor = new Color(200, 200, 200);

        public Color FillColor = new Color(100, 100, 100) * 0.75f;

        // Text anchored to the center of the button.
        public string Text = "Button";
        public Color TextColor = Color.White;
        public Color TextColorPr = Color.White;
        public Color TextColorOn = Color.White;
        public Color TextColorOff = Color.Gray;

        /// <summary>
        /// Multiplies every colour in Button.Draw, so at its default of 0 the button is drawn fully
        /// transparent until a caller raises it.
        /// </summary>
        public float Alpha = 0f;

        public bool IsPressed = false;
        public bool AsPreviousRow = false;
        public bool IsActive = false;
        public bool IsExitButton = false;

        public Vector2 GraphicActiveShift = Vector2.Zero;
        // Create a new button.
        public Button(string text)
        {
            Text = text;
        }

        public Rectangle BorderPos { get { return new Rectangle((int)Position.X, (int)Position.Y, (int)Size.X, (int)Size.Y); } }
        /// <summary>
        /// BorderPos1 and BorderPos2 grow the button box by one and two pixels on every side; e.g.
        /// Position (10,20) and Size (250,75) give (8,18,254,79) for BorderPos2.
        /// </summary>
        public Rectangle BorderPos1 { get { return new Rectangle((int)Position.X - 1, (int)Position.Y - 1, (int)Size.X + 2, (int)Size.Y + 2); } }
        public Rectangle BorderPos2 { get { return new Rectangle((int)Position.X - 2, (int)Position.Y - 2, (int)Size.X + 4, (int)Size.Y + 4); } }

        // Executes the tapped event if it exists.
        public virtual void OnTapped()
        {
            // With no handler subscribed nothing happens, not even the click sound; exit buttons
            // raise the event without the sound.
            if (Tapped != null)
            {
                if (!IsExitButton)
                    Main.Managers.MusicManager.PlaySoundEffect("MenuClick");
                Tapped(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Checks if a tap is within the button bounds. Executes the Tapped event if there is one.
        /// </summary>
        /// <param name="tap"></param>
        /// <returns>True if the tap intersected with the button bounds.</returns>
        public virtual bool HandleTap(Vector2 tap)
        {
            // Divides the tap by the scale factor so that, e.g. with factor 2, a tap at (400,300)
            // is tested as (200,150) against the unscaled button bounds.
            if(Main.Managers.SettingsManager.IsRetinaDisplay)
                tap /= Main.Managers.SettingsManager.RetinaScaleFactor;
            // All four edges count as inside the button.
            if (tap.X >= Position.X && tap.Y >= Position.Y && tap.X <= Position.X + Size.X && tap.Y <= Position.Y + Size.Y)
            {
                OnTapped();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Records whether the tap is over the button without raising Tapped, and clears IsPressed
        /// for any tap that misses.
        /// </summary>
        public bool HandlePress(Vector2 tap)
        {
            if (Main.Managers.SettingsManager.IsRetinaDisplay)
                tap /= Main.Managers.SettingsManager.RetinaScaleFactor;
            if (tap.X >= Position.X && tap.Y >= Position.Y && tap.X <= Position.X + Size.X && tap.Y <= Position.Y + Size.Y)
            {
                IsPressed = true;
                return true;
            }
            IsPressed = false;
            return false;
        }

        /// <summary>
        /// Checks if a tap is within the button bounds. Executes the Tapped event if there is one.
        /// </summary>
        /// <param name="tap"></param>
        /// <returns>True if the tap intersected with the button bounds.</returns>
        public bool HandleRelease(Vector2 tap)
        {
            // Tests the tap as given, with no scale factor applied, and fires OnTapped on a hit.
            if (tap.X >= Position.X && tap.Y >= Position.Y && tap.X <= Position.X + Size.X && tap.Y <= Position.Y + Size.Y)
            {
                OnTapped();
                return true;
            }
            return false;
        }

        public virtual void Draw(SpriteBatch sprite_batch, Texture2D texture)
        {
        }

        public virtual void Draw(SpriteBatch sprite_batch, SpriteSheetRuntime.SpriteSheet spriteSheet)
        {
        }

        // Draws the button at its position.
        public virtual void Draw(GameStateManagement.GameScreen screen)
        {
            // Shortcuts.
            var sprite_batch = screen.ScreenManager.SpriteBatch;
            var font = screen.ScreenManager.Font;
            var blank = screen.ScreenManager.BlankTexture;

            // Button area.
            var button_rectangle = new Rectangle((int)Position.X, (int)Position.Y, (int)Size.X, (int)Size.Y);

            // Draw the button's color, then it's border.
            sprite_batch.Draw(blank, button_rectangle, FillColor * Alpha);
            // The four border strips are drawn inside the button rectangle, so the border covers
            // part of the fill rather than enlarging the button.
            sprite_batch.Draw(blank, new Rectangle(button_rectangle.Left, button_rectangle.Top, button_rectangle.Width, BorderThickness), BorderColor * Alpha);
            sprite_batch.Draw(blank, new Rectangle(button_rectangle.Left, button_rectangle.Top, BorderThickness, button_rectangle.Height), BorderColor * Alpha);
            sprite_batch.Draw(blank, new Rectangle(button_rectangle.Right - BorderThickness, button_rectangle.Top, BorderThickness, button_rectangle.Height), BorderColor * Alpha);
            sprite_batch.Draw(blank, new Rectangle(button_rectangle.Left, button_rectangle.Bottom - BorderThickness, button_rectangle.Width, BorderThickness), BorderColor * Alpha);


            // Position the text.
            var textSize = font.MeasureString(Text);
            Vector2 textPosition = new Vector2(button_rectangle.Center.X, button_rectangle.Center.Y) - textSize / 2;
            // Truncating to whole pixels keeps the text from being sampled between pixels, which
            // would blur it.
            textPosition.X = (int)textPosition.X;
            textPosition.Y = (int)textPosition.Y;
            // Draw text.

            sprite_batch.DrawString(font, Text, textPosition, TextColor * Alpha);
        }
    }

    /// <summary>
    /// An option label plus a boolean: options[0] is shown when the value is true and options[1]
    /// when false, so any array passed in needs at least two entries.
    /// </summary>
    class BooleanButton : Button
    {
        string option;
        bool value;

        protected string[] options;
        protected Vector2 text_size;
        SpriteFont font;
        public bool Value { get { return value; } set { this.value = value; } }

        public BooleanButton(string option, bool value)
            : base(option)
        {
            this.option = option;
            this.value = value;
            // Default labels give Text such as "Sound: on" or "Sound: off".
            options = new string[] {"on", "off"};
            GenerateText();
        }

        public BooleanButton(string option, string[] options, bool value)
            : base(option)
        {
            this.option = option;
            this.value = value;
            this.options = options;
            GenerateText();
        }

        /// <summary>
        /// Builds both possible texts and returns the longer one, preferring the true text on a
        /// tie, so a caller can size the button for either state.
        /// </summary>
        protected string GetLongestString()
        {
            string option0 = GenerateText(false);
            string option1 = GenerateText(true);
            if (option0.Length > option1.Length)
                return option0;
            return option1;
        }

        public override void OnTapped()
        {
            // Value and Text change before base.OnTapped, so Tapped subscribers already see the
            // new state.
            value = !value;
            GenerateText();
            base.OnTapped();
        }

        void GenerateText()
        {
            Text = string.Format("{0}: {1}", option, value ? options[0] : options[1]);
        }
        string GenerateText(bool val)
        {
            // An empty option drops the "label: " prefix, unlike the parameterless GenerateText,
            // which always writes it.
            if (option == "")
                return string.Format("{0}", val ? options[0] : options[1]);
            return string.Format("{0}: {1}", option, val ? options[0] : options[1]);
        }

        /// <summary>
        /// Text1 and Text2 split the label from the value part: Text1 ends with a colon and is
        /// empty when option is empty, while Text2 starts with a space, so the two can be drawn
        /// separately.
        /// </summary>
        public string Text1
        {
            get
            {
                if (option == "")
                    return "";
                return option + ":";
            }
        }
        public string Text2
        {
            get
            {
                if (!value)
                    return " " + options[1];
                else
                    return " " + options[0];
            }
        }
    }
}
