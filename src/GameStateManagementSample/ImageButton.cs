/*
 * Draws a push button from a normal and a pressed image, with an optional label, an optional front
 * icon from the menu sprite sheet and an overlay while the button is active. Each image is given
 * either as a texture or as a source rectangle on a sheet. The constructors cache the screen
 * manager's SpriteBatch and menu font and size the button from the normal image. Whenever the
 * rectangle or the front icon changes, UpdateTextPos lays out the icon and label again as one
 * centred group, and Draw(GameScreen) uses those stored positions. Draw(SpriteBatch, SpriteSheet)
 * is a lighter path that draws only the body and the overlay.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using SpriteSheetRuntime;
using GameStateManagement;

namespace GameStateManagementSample
{
    class ImageButton : Button
    {
        public Texture2D Graphic, GraphicPressed, GraphicActive;
        public Rectangle Graphic1, GraphicPressed1, GraphicActive1;
        /// <summary>
        /// An empty rectangle means no front icon, and UpdateTextPos then reserves no space for it.
        /// </summary>
        Rectangle GraphicFront = new Rectangle();
        /// <summary>
        /// Taken from the screen manager at construction; Draw(GameScreen) draws with this batch,
        /// not with one read from the screen passed in.
        /// </summary>
        SpriteBatch spriteBatch;

        public bool DrawText;
        Vector2 textPosition, front_graphic_pos;
        public Vector2 FrontGraphicShift = Vector2.Zero, TextShift = Vector2.Zero;
        /// <summary>
        /// Added to the label position while pressed, which by default moves it down two pixels.
        /// </summary>
        public Vector2 ButtonShiftPressed = new Vector2(0, +2);
        public SpriteFont font;

        public ImageButton(ScreenManager screen_manager,string option, Texture2D graphic, Texture2D graphic_pressed):base(option)
        {
            spriteBatch = screen_manager.SpriteBatch;
            font = screen_manager.MainMenuButtonTextFont;

            Graphic = graphic;
            GraphicPressed = graphic_pressed;

            DrawText = false;

            Size.X = graphic.Width;
            Size.Y = graphic.Height;

            // Text positions depend on the font and on rectangle, so they are worked out again whenever
            // the size or front image changes.
            UpdateTextPos();
        }

        public ImageButton(ScreenManager screen_manager, string option, Texture2D graphic, Texture2D graphic_pressed, Texture2D graphic_active)
            : base(option)
        {
            spriteBatch = screen_manager.SpriteBatch;
            font = screen_manager.MainMenuButtonTextFont;

            Graphic = graphic;
            GraphicPressed = graphic_pressed;
            GraphicActive = graphic_active;

            DrawText = false;

            Size.X = graphic.Width;
            Size.Y = graphic.Height;

            UpdateTextPos();
        }

        public ImageButton(ScreenManager screen_manager, string option, Rectangle graphic, Rectangle graphic_pressed)
            : base(option)
        {
            spriteBatch = screen_manager.SpriteBatch;
            font = screen_manager.MainMenuButtonTextFont;

            Graphic1 = graphic;
            GraphicPressed1 = graphic_pressed;

            DrawText = false;

            Size.X = graphic.Width;
            Size.Y = graphic.Height;

            UpdateTextPos();
        }

        public ImageButton(ScreenManager screen_manager, string option, Rectangle graphic, Rectangle graphic_pressed, Rectangle graphic_active)
            : base(option)
        {
            spriteBatch = screen_manager.SpriteBatch;
            font = screen_manager.MainMenuButtonTextFont;

            Graphic1 = graphic;
            GraphicPressed1 = graphic_pressed;
            GraphicActive1 = graphic_active;

            DrawText = false;

            Size.X = graphic.Width;
            Size.Y = graphic.Height;

            UpdateTextPos();
        }

        public int Height
        {
            get { return (int)Size.Y; }
        }

        public void SetSize(int width, int height)
        {
            Size.X = width;
            Size.Y = height;
            // update_rectangle is overridden below, so this also recomputes the label and icon
            // positions.
            update_rectangle();
        }

        public void SetFrontImage(Rectangle img_src)
        {
            GraphicFront = img_src;
            UpdateTextPos();
        }

        /// <summary>
        /// The base update runs first because UpdateTextPos reads rectangle.
        /// </summary>
        protected override void update_rectangle()
        {
            base.update_rectangle();
            UpdateTextPos();
        }
        void UpdateTextPos()
        {
            Vector2 text_size = font.MeasureString(Text);
            float add_w = 0, add_h = 0;
            if (GraphicFront.Width != 0)
            {
                // The icon plus a 5-pixel gap go in front of the label, and the two are centred
                // together as one group.
                add_w = GraphicFront.Width + 5;
                add_h = GraphicFront.Height;

            }

            // Example: with rectangle centred at (100, 50), an icon of 20 by 16 and a label of 60
            // by 12, add_w is 25, so the icon sits at (100 - 42.5, 50 - 8) = (57.5, 42) and the
            // label at X 57.5 + 25 = 82.5, Y 50 - 6 = 44.
            front_graphic_pos = new Vector2(rectangle.Center.X, rectangle.Center.Y) - new Vector2(add_w + text_size.X, add_h) / 2;
            // Icon and label are each centred vertically on the rectangle's centre line, using
            // their own heights.
            textPosition = new Vector2(front_graphic_pos.X + add_w, rectangle.Center.Y - text_size.Y / 2);
            // Only the label is truncated (82.5 becomes 82); front_graphic_pos keeps its fraction.
            textPosition.X = (int)textPosition.X;
            textPosition.Y = (int)textPosition.Y;
        }

        public override void Draw(GameScreen screen)
        {
            // The pressed state swaps the whole body image, using the texture when it is set and
            // otherwise the matching source rectangle on the menu sheet.
            if (IsPressed)
            {
                if (GraphicPressed != null)
                    spriteBatch.Draw(GraphicPressed, rectangle, FillColor * Alpha);
                else
                    spriteBatch.Draw(screen.ScreenManager.MenuTexure.Texture, rectangle, GraphicPressed1, FillColor * Alpha);
            }
            else
            {
                if (Graphic != null)
                    spriteBatch.Draw(Graphic, rectangle, FillColor * Alpha);
                else
                    spriteBatch.Draw(screen.ScreenManager.MenuTexure.Texture, rectangle, Graphic1, FillColor * Alpha);
            }
            if (DrawText)
            {
                if (IsPressed)
                    spriteBatch.DrawString(font, Text, textPosition + TextShift + ButtonShiftPressed, TextColorPr * Alpha);
                else
                    spriteBatch.DrawString(font, Text, textPosition + TextShift, TextColor * Alpha);
            }
            // The front image is drawn every frame. An empty GraphicFront rectangle gives a
            // zero-size sprite, so nothing shows.
            spriteBatch.Draw(screen.ScreenManager.MenuTexure.Texture, front_graphic_pos + FrontGraphicShift, GraphicFront, FillColor * Alpha);

            if (IsActive)
            {
                // The overlay keeps its natural size rather than being stretched to rectangle, and
                // it is offset from the top-left corner by GraphicActiveShift.
                Vector2 active_graphic_pos = new Vector2(rectangle.X, rectangle.Y) + GraphicActiveShift;
                if (GraphicActive != null)
                    spriteBatch.Draw(GraphicActive, active_graphic_pos, FillColor * Alpha);
                else
                    spriteBatch.Draw(screen.ScreenManager.MenuTexure.Texture, active_graphic_pos, GraphicActive1, FillColor * Alpha);
            }
        }

        /// <summary>
        /// Draws only the body and the active overlay, taking rectangle images from the given sheet
        /// instead of the menu sheet; no label or front icon is drawn, and the text positions are
        /// not recomputed for the rebuilt rectangle.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            // This overload rebuilds rectangle from Position and Size, while Draw(GameScreen) uses rectangle as
            // last set.
            rectangle = new Rectangle((int)Position.X, (int)Position.Y, (int)Size.X, (int)Size.Y);
            if (IsPressed)
            {
                if (GraphicPressed != null)
                    spriteBatch.Draw(GraphicPressed, rectangle, FillColor * Alpha);
                else
                    spriteBatch.Draw(spriteSheet.Texture, rectangle, GraphicPressed1, FillColor * Alpha);
            }
            else
            {
                if (Graphic != null)
                    spriteBatch.Draw(Graphic, rectangle, FillColor * Alpha);
                else
                    spriteBatch.Draw(spriteSheet.Texture, rectangle, Graphic1, FillColor * Alpha);
            }
            if (IsActive)
            {
                Vector2 active_graphic_pos = new Vector2(rectangle.X, rectangle.Y) + GraphicActiveShift;
                if (GraphicActive != null)
                    spriteBatch.Draw(GraphicActive, active_graphic_pos, FillColor * Alpha);
                else
                    spriteBatch.Draw(spriteSheet.Texture, active_graphic_pos, GraphicActive1, FillColor * Alpha);
            }
        }
    }
}
