/*
 * Shows a rating prompt laid out like MessageScreen: a title and lines of text centred on a
 * darkened screen, with a bottom icon and an "ok" label. Activate computes the text positions once
 * and Draw reuses them each frame. HandleInput is empty, so keys, pads and gestures do not close
 * this screen; it closes through OnCancel, which the tap handlers call. The "never" handler also
 * turns off ShowRateMsg in settings before closing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using GameStateManagement;
using GameStateManagementSample;

namespace MyScreens
{
    class RateUsMessageScreen : GameScreen
    {
        //---------------------------
        SpriteBatch spriteBatch;

        public string Title = "";
        /// <summary>
        /// A null array makes Activate throw at Text.Length; an empty one shows only the title and
        /// the hint.
        /// </summary>
        public string[] Text;
        Vector2 title_pos;
        Vector2[] text_pos;
        int DPADTYPE = 3;

        Rectangle dpad;
        Rectangle button_a;
        Rectangle button_b;
        Rectangle button_y;

        float dpad_scale = 1;
        float button_scale = 1;

        protected string dpad_text = "navigate";
        protected string select_text = "submite score";
        protected string key_press_text = "press key";
        protected string back_text = "ok";

        protected SpriteFont menufont;

        protected InputAction menuCancel;
        //---- keyboard ---
        List<ImageButton> keyboard_buttons = new List<ImageButton>();

        Vector2 ScreenSize;
        //---------------------------
        public RateUsMessageScreen(string title, string[] text)
        {
            Title = title;
            Text = text;
            TransitionOnTime = TimeSpan.FromSeconds(0.3);
            TransitionOffTime = TimeSpan.FromSeconds(0.3);


            // Cancel inputs are gamepad A, B or Back and Escape, Enter or Space; with HandleInput
            // empty, this screen does not evaluate them.
            this.menuCancel
                = new InputAction(new Buttons[3] { Buttons.A, Buttons.B, Buttons.Back }, new Keys[3] { Keys.Escape, Keys.Enter, Keys.Space }, true);

            this.EnabledGestures = GestureType.Tap;
        }
        //---------------------------
        public override void Activate(bool instancePreserved)
        {
            //fake

            float SensorSizeX = 75;
            float SensorSizeY = 75;
            //fake
            ScreenSize = Main.Managers.SettingsManager.ScreenSize;

            spriteBatch = ScreenManager.SpriteBatch;
            float ScreenSizeCenterXAtZeroY = ScreenSize.X / 2;

            // Scale factors against an 800x480 layout.
            float ScaleX = ScreenSize.X / (float)800;
            float ScaleY = ScreenSize.Y / (float)480;




            //find text posiiton
            Vector2 title_size = ScreenManager.MessageTitleFont.MeasureString(Title);

            Vector2[] text_size = new Vector2[Text.Length];

            text_pos = new Vector2[Text.Length];

            float text_height = 0;

            // Measures each line, centres it across the screen and sums the heights for the block
            // centring below.
            for (int i = 0; i < Text.Length; i++)
            {
                text_size[i] = ScreenManager.MessageTextFont.MeasureString(Text[i]);
                text_pos[i].X = (ScreenSize.X - text_size[i].X) / 2;
                text_height += text_size[i].Y;
            }

            title_pos.X = (ScreenSize.X - title_size.X) / 2;
            // The block of title, 5 px gap, text, 5 px gap and "b" region height is centred
            // vertically: screen 480, title 40, text 60 and "b" 50 give a title Y of 160.
            title_pos.Y = (ScreenSize.Y - title_size.Y - 5 - text_height - 5 - ScreenManager.MenuTexure.SourceRectangle("b").Height) / 2;

            for (int i = 0; i < Text.Length; i++)
            {
                text_pos[i].X = (ScreenSize.X - text_size[i].X) / 2;
                // Each line sits below the title by the first line's height plus 5 per step, so in
                // the example lines land at 205 and 240; an empty Text never reads text_size[0].
                text_pos[i].Y = title_pos.Y + title_size.Y + 5 + i * (text_size[0].Y + 5);
            }

            //----------------------------




            Vector2 dpad_pos = new Vector2(0, -3);
            int xspace;
            int yspace = (int)(6 * ScaleY);

            int button_width;
            int button_height = (int)(ScreenManager.MenuTexure.SourceRectangle("b").Height * ScaleY);
            button_width = (int)(ScreenManager.MenuTexure.SourceRectangle("b").Width * ScaleX);

            int button_additional_width = ((int)ScreenSize.X - button_width * 10 - yspace * 11) / 2;

            button_a = ScreenManager.MenuTexure1.SourceRectangle("OUYA_O");
            button_b = ScreenManager.MenuTexure1.SourceRectangle("OUYA_O");

            button_y = ScreenManager.MenuTexure1.SourceRectangle("OUYA_Y");
            menufont = ScreenManager.MainMenuTopTitle;


            dpad_scale = (27) / (float)dpad.Height;
            // Sizes the icon to 27 pixels tall, e.g. 0.5 for a region 54 px high.
            button_scale = 27 / (float)button_a.Height;


            // Called after the layout is stored, so the base sees a fully set up screen.
            base.Activate(instancePreserved);

        }
        //---------------------------
        void now_button_tapped(object sender, EventArgs e)
        {
            OnCancel();
        }
        //---------------------------
        void later_button_tapped(object sender, EventArgs e)
        {
            OnCancel();
        }
        //---------------------------
        void never_button_tapped(object sender, EventArgs e)
        {

            // Clears ShowRateMsg first, then closes the screen like the other answers.
            Main.Managers.SettingsManager.ShowRateMsg = false;
            OnCancel();
        }
        //---------------------------
        void cancel_button_tapped(object sender, EventArgs e)
        {
            OnCancel();
        }
        //---------------------------
        protected virtual void OnCancel()
        {
            // All answer handlers close through here; an override must still exit the screen for
            // the prompt to disappear.
            ExitScreen();
        }
        //---------------------------
        public override void HandleInput(GameTime gameTime, InputState input)
        {
        }

        //---------------------------
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            int sub = (int)(255 * TransitionAlpha);

            
            var bg = new Color(sub, sub, sub, 1);

            // Darkens the screens beneath up to 90% as the screen transitions.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 0.9f);


            spriteBatch.Begin();
            // Code buttons
            foreach (ImageButton bt in keyboard_buttons)
            {
                // Keyboard buttons fade with the screen's TransitionAlpha.
                bt.Alpha = TransitionAlpha;
                bt.Draw(this);
            }
            // Texts
            spriteBatch.DrawString(ScreenManager.MessageTitleFont, Title, title_pos, Color.White * TransitionAlpha);

            for (int i = 0; i < Text.Length; i++)
            {
                spriteBatch.DrawString(ScreenManager.MessageTextFont, Text[i], text_pos[i], Color.White * TransitionAlpha);
            }

            // The hint is centred on the settings screen size, the same size Activate used for the
            // text, rather than on the viewport as in MessageScreen.
            var titleSafeArea = new Rectangle(0, 0, (int)ScreenSize.X, (int)ScreenSize.Y);

            Vector2 dpad_text_size = menufont.MeasureString(dpad_text);

            Vector2 select_text_size = menufont.MeasureString(select_text);
            Vector2 key_press_text_size = menufont.MeasureString(key_press_text);
            Vector2 back_text_size = menufont.MeasureString(back_text);

            float space = 10;

            float layerx = 20;

            // Icon width after scaling, a 10 px gap and the label width; with a 27 px icon and a
            // 30 px label, x is 67 and back_center_pos on an 800-wide screen is 366.5.
            float x_b = button_b.Width * button_scale + space + back_text_size.X;
            float width = back_text_size.X;
            float x = x_b;

            float back_center_pos = (titleSafeArea.Width - (x)) / 2;


            // The icon starts at back_center_pos, and the label follows at back_center_pos + x -
            // width, just past the icon and gap; neither fades with TransitionAlpha.
            spriteBatch.Draw(ScreenManager.MenuTexure1.Texture, new Vector2(back_center_pos + x - x_b, titleSafeArea.Height - 27), button_b, Color.White, 0, Vector2.Zero, button_scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(menufont, back_text, new Vector2(back_center_pos + x - width, titleSafeArea.Height - 27), Color.White);


            //---------------------------
            spriteBatch.End();
        }
    }
}
