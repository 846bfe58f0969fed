/*
 * Edits a fixed ten-character buffer in place through a cursor and passes the trimmed text to the
 * subclass's Submit. The constructor fills the buffer, Activate takes the sprite batch and lays
 * out the slot row from the screen size, HandleInput edits the buffer and Draw renders it. Draw
 * uses fields that only Activate sets, so Activate has to run first.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using Main.Managers;

namespace MyScreens
{
    /// <summary>
    /// Text entry pop-up: up/down changes the letter under the cursor, left/right moves the
    /// cursor, letter and digit keys type directly. Select hands the text to Submit, back just
    /// closes. The leaderboard's name entry and the shop's promo code entry are made of it.
    /// </summary>
    abstract class TextInputScreen : GameScreen
    {
        /// <summary>
        /// Up and down cycle through this order, 37 characters with the space at index 0. A
        /// character that is not in the list, such as a lowercase letter from the initial text, has
        /// index -1: up turns it into a space, and down gives (-1 + 36) % 37 = 35, which is '8'.
        /// </summary>
        const string Letters = " ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

        string title;
        // Ten slots, as many as the keys of the pop-up keyboard row in GameMessage.
        char[] name = new string(' ', 10).ToCharArray();
        /// <summary>
        /// Held between 0 and 9 by the clamps in HandleInput.
        /// </summary>
        int cursor = 0;

        SpriteBatch spriteBatch;
        Vector2 ScreenSize;
        /// <summary>
        /// Rectangle of the first slot; slot i lies i * (Width + slot_space) to its right.
        /// </summary>
        Rectangle slot;
        int slot_space;
        Rectangle slot_src;
        Rectangle slot_active_src;
        Rectangle button_a;
        Rectangle button_b;

        InputAction menuUp;
        InputAction menuDown;
        InputAction menuLeft;
        InputAction menuRight;
        InputAction menuSelect;
        InputAction menuCancel;

        protected TextInputScreen(string title, string text)
        {
            this.title = title;
            TransitionOnTime = TimeSpan.FromSeconds(0.3);
            TransitionOffTime = TimeSpan.FromSeconds(0.3);
            // Copies at most ten characters: longer text is cut off and shorter text leaves
            // trailing spaces.
            text.CopyTo(0, name, 0, Math.Min(text.Length, name.Length));

            menuUp = new InputAction(new Buttons[] { Buttons.DPadUp, Buttons.LeftThumbstickUp }, new Keys[] { Keys.Up }, true);
            menuDown = new InputAction(new Buttons[] { Buttons.DPadDown, Buttons.LeftThumbstickDown }, new Keys[] { Keys.Down }, true);
            menuLeft = new InputAction(new Buttons[] { Buttons.DPadLeft, Buttons.LeftThumbstickLeft }, new Keys[] { Keys.Left }, true);
            menuRight = new InputAction(new Buttons[] { Buttons.DPadRight, Buttons.LeftThumbstickRight }, new Keys[] { Keys.Right }, true);
            menuSelect = new InputAction(new Buttons[] { Buttons.A, Buttons.Start }, new Keys[] { Keys.Enter }, true);
            menuCancel = new InputAction(new Buttons[] { Buttons.B, Buttons.Back }, new Keys[] { Keys.Escape }, true);
        }

        public override void Activate(bool instancePreserved)
        {
            spriteBatch = ScreenManager.SpriteBatch;
            ScreenSize = SettingsManager.ScreenSize;
            slot_src = ScreenManager.MenuTexure.SourceRectangle("b1");
            slot_active_src = ScreenManager.MenuTexure.SourceRectangle("b_p");
            button_a = ScreenManager.MenuTexure1.SourceRectangle("OUYA_O");
            button_b = ScreenManager.MenuTexure1.SourceRectangle("OUYA_A");

            // Slots are sized like the keys in GameMessage: the "b" sprite scaled from the 800x480 layout.
            Rectangle b = ScreenManager.MenuTexure.SourceRectangle("b");
            // Example: a 720 px tall screen gives 6 * 720 / 480 = 9 px between slots.
            slot_space = (int)(6 * ScreenSize.Y / 480f);
            slot.Width = (int)(b.Width * ScreenSize.X / 800f);
            slot.Height = (int)(b.Height * ScreenSize.Y / 480f);
            // Centres the row, which is 10 slot widths plus 9 gaps wide. With 96 px slots and 9 px
            // gaps on a 1280 px screen, the row is 960 + 81 = 1041 px and starts at (1280 - 1041)
            // / 2 = 119.
            slot.X = ((int)ScreenSize.X - slot.Width * name.Length - slot_space * (name.Length - 1)) / 2;
            slot.Y = ((int)ScreenSize.Y - slot.Height) / 2;
            base.Activate(instancePreserved);
        }

        protected abstract void Submit(string text);

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex p;

            // Cancel is tested first, so it wins over select in the same frame, and the early
            // return stops any further editing.
            if (menuCancel.Evaluate(input, ControllingPlayer, out p))
            {
                ExitScreen();
                return;
            }
            // An all-blank buffer is not submitted. Spaces inside the text are kept. The return
            // keeps this frame's other keys from changing the text after it has been handed over,
            // since a subclass may leave the screen open.
            if (menuSelect.Evaluate(input, ControllingPlayer, out p) && new string(name).Trim() != "")
            {
                Submit(new string(name).Trim());
                return;
            }

            if (menuUp.Evaluate(input, ControllingPlayer, out p))
                name[cursor] = Letters[(Letters.IndexOf(name[cursor]) + 1) % Letters.Length];
            if (menuDown.Evaluate(input, ControllingPlayer, out p))
                name[cursor] = Letters[(Letters.IndexOf(name[cursor]) + Letters.Length - 1) % Letters.Length];
            if (menuLeft.Evaluate(input, ControllingPlayer, out p))
                cursor = Math.Max(cursor - 1, 0);
            if (menuRight.Evaluate(input, ControllingPlayer, out p))
                cursor = Math.Min(cursor + 1, name.Length - 1);

            // Keys.Space, Keys.D0..D9 and Keys.A..Z have the codes of the characters they type.
            for (Keys k = Keys.Space; k <= Keys.Z; k++)
            {
                // Key values between Space and Z whose character is not in Letters are skipped.
                // Each typed key overwrites the slot under the cursor and moves the cursor on; at
                // the last slot the cursor stays put, so further typing keeps overwriting slot 9.
                if (Letters.IndexOf((char)k) >= 0 && input.IsNewKeyPress(k, ControllingPlayer, out p))
                {
                    name[cursor] = (char)k;
                    cursor = Math.Min(cursor + 1, name.Length - 1);
                }
            }
            if (input.IsNewKeyPress(Keys.Back, ControllingPlayer, out p))
            {
                // Steps back first and then clears, so backspace erases the character before the
                // cursor; at slot 0 it clears slot 0.
                cursor = Math.Max(cursor - 1, 0);
                name[cursor] = ' ';
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Fading to 90% leaves the screen underneath faintly visible.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 0.9f);
            SpriteFont font = ScreenManager.MessageTitleFont;
            Color c = Color.White * TransitionAlpha;

            spriteBatch.Begin();
            spriteBatch.DrawString(font, title, new Vector2((ScreenSize.X - font.MeasureString(title).X) / 2, slot.Y - font.LineSpacing - 20), c);
            for (int i = 0; i < name.Length; i++)
            {
                Rectangle r = new Rectangle(slot.X + i * (slot.Width + slot_space), slot.Y, slot.Width, slot.Height);
                spriteBatch.Draw(ScreenManager.MenuTexure.Texture, r, i == cursor ? slot_active_src : slot_src, c);
                Vector2 size = font.MeasureString(name[i].ToString());
                // Each character is centred in its slot, white under the cursor and purple
                // elsewhere.
                spriteBatch.DrawString(font, name[i].ToString(), new Vector2(r.Center.X - size.X / 2, r.Center.Y - size.Y / 2),
                    (i == cursor ? Color.White : new Color(138, 0, 255)) * TransitionAlpha);
            }
            string help = "up/down: letter   left/right: move";
            spriteBatch.DrawString(ScreenManager.MessageTextFont, help, new Vector2((ScreenSize.X - ScreenManager.MessageTextFont.MeasureString(help).X) / 2, slot.Bottom + 20), c);

            // The submit hint starts 160 px left of centre and the cancel hint 40 px right of it.
            DrawHint(button_a, "submit", ScreenSize.X / 2 - 160);
            DrawHint(button_b, "cancel", ScreenSize.X / 2 + 40);
            spriteBatch.End();
        }

        // A gamepad button icon, 27 px tall like in MessageScreen, followed by its label.
        void DrawHint(Rectangle icon, string text, float x)
        {
            // Scales the icon to 27 px tall in the bottom strip; an icon 54 px tall gets scale
            // 0.5. The label starts 10 px after the scaled icon's width.
            float scale = 27f / icon.Height;
            spriteBatch.Draw(ScreenManager.MenuTexure1.Texture, new Vector2(x, ScreenSize.Y - 27), icon, Color.White * TransitionAlpha, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(ScreenManager.MainMenuTopTitle, text, new Vector2(x + icon.Width * scale + 10, ScreenSize.Y - 27), Color.White * TransitionAlpha);
        }
    }
}
