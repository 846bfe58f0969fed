/*
 * Shows a modal message: a title and lines of text centred on a darkened screen, with a button
 * icon and an "ok" label centred at the bottom. Activate measures the strings once and stores
 * their positions, and Draw reuses them every frame, fading the text with TransitionAlpha. Any of
 * the menuCancel inputs calls OnCancel, which exits the screen. Subclasses can override OnCancel
 * to act before closing.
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
    class MessageScreen : GameScreen
    {
        //---------------------------
        SpriteBatch spriteBatch ;

        public string Title = "";
        /// <summary>
        /// Read as given: a null array makes Activate throw at Text.Length, while an empty one
        /// leaves just the title and the hint.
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
        /// <summary>
        /// Set in Activate so the bottom icon is drawn 27 pixels tall.
        /// </summary>
        float button_scale = 1;

        /// <summary>
        /// Draw measures all four labels but draws only back_text beside the icon.
        /// </summary>
        protected string dpad_text = "navigate";
        protected string select_text = "submite score";
        protected string key_press_text = "press key";
        protected string back_text = "ok";

        protected SpriteFont menufont;

        protected InputAction menuCancel;
        //---- keyboard ---
        List<ImageButton> keyboard_buttons = new List<ImageButton>();

        Vector2 ScreenSize;

        bool exit_called = false;
        //---------------------------
        public MessageScreen(string title, string[] text)
        {
            Title = title;
            Text = text;
            TransitionOnTime = TimeSpan.FromSeconds(0.3);
            TransitionOffTime = TimeSpan.FromSeconds(0.3);


            // Cancel fires on gamepad A, B or Back, or on Escape, Enter or Space; in
            // GameStateManagement's InputAction the final true counts only new presses, so a held
            // key does not fire every frame.
            this.menuCancel
                = new InputAction(new Buttons[3] { Buttons.A, Buttons.B, Buttons.Back }, new Keys[3] { Keys.Escape , Keys.Enter, Keys.Space }, true);

            // Tap is enabled as a gesture, though HandleInput here evaluates only menuCancel.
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

            // Scale factors relative to an 800x480 layout.
            float ScaleX = ScreenSize.X / (float)800;
            float ScaleY = ScreenSize.Y / (float)480;

            //find text posiiton
            Vector2 title_size = ScreenManager.MessageTitleFont.MeasureString(Title);

            Vector2[] text_size = new Vector2[Text.Length];

            text_pos = new Vector2[Text.Length];

            float text_height = 0;

            // First pass: measure each line and sum the heights for the vertical centring below; X
            // is centred here and set again in the second loop.
            for (int i = 0; i < Text.Length; i++)
            {
                text_size[i] = ScreenManager.MessageTextFont.MeasureString(Text[i]);
                text_pos[i].X = (ScreenSize.X - text_size[i].X) / 2;
                text_height += text_size[i].Y;
            }

            title_pos.X = (ScreenSize.X - title_size.X) / 2;
            // Centres the whole block vertically: title, 5 px gap, text, 5 px gap and the height
            // of the "b" region. With screen 480, title 40, two 30 px lines (60) and "b" height 50
            // this gives (480-40-5-60-5-50)/2 = 160.
            title_pos.Y = (ScreenSize.Y - title_size.Y - 5 - text_height - 5 - ScreenManager.MenuTexure.SourceRectangle("b").Height) / 2;

            for (int i = 0; i < Text.Length; i++)
            {
                text_pos[i].X = (ScreenSize.X - text_size[i].X) / 2;
                text_pos[i].Y = title_pos.Y + title_size.Y + 5 + i * (text_size[0].Y + 5);
            }

            //----------------------------




            Vector2  dpad_pos = new Vector2(0, -3);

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
            // Scale that makes the icon 27 pixels tall: a region 54 px high gives 0.5.
            button_scale = 27 / (float)button_a.Height;


            // Runs last, after all positions and fonts are set.
            base.Activate(instancePreserved);

        }
        //---------------------------
        void ok_button_tapped(object sender, EventArgs e)
        {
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
            // Every dismissal path ends here; an override that still wants the screen to close
            // must call ExitScreen or base.OnCancel.
            ExitScreen();
        }
        //---------------------------
        public override void HandleInput(GameTime gameTime, InputState input)
        {

            // exit_called stops OnCancel from being called again while the screen transitions off.
            PlayerIndex player;
            // Evaluate checks input from ControllingPlayer and reports the matching player through
            // player.
            if (menuCancel.Evaluate(input, ControllingPlayer, out player))
                if (!exit_called)
                {
                    OnCancel();
                    exit_called = true;
                }

        }

        //---------------------------
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            int sub = (int)(255 * TransitionAlpha);

            Color bg = new Color(sub, sub, sub, 1);

            // Darkens the screens beneath up to 90%, in step with the transition.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 0.9f);


            spriteBatch.Begin();
            // Code buttons
            foreach (ImageButton bt in keyboard_buttons)
            {
                // Each keyboard button takes the screen's TransitionAlpha so it fades with the
                // screen.
                bt.Alpha = TransitionAlpha;
                bt.Draw(this);
            }
            // Texts
            spriteBatch.DrawString(ScreenManager.MessageTitleFont, Title, title_pos, Color.White * TransitionAlpha);

            for (int i = 0; i < Text.Length; i++)
            {
                spriteBatch.DrawString(ScreenManager.MessageTextFont, Text[i], text_pos[i], Color.White * TransitionAlpha);
            }

            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;

            Rectangle titleSafeArea = new Rectangle(0, 0, viewport.Width, viewport.Height);

            Vector2 dpad_text_size = menufont.MeasureString(dpad_text);

            Vector2 select_text_size = menufont.MeasureString(select_text);
            Vector2 key_press_text_size = menufont.MeasureString(key_press_text);
            Vector2 back_text_size = menufont.MeasureString(back_text);

            float space = 10;

            float layerx = 20;

            // Hint width is the scaled icon, a 10 px gap and the label. With an icon 54 wide at
            // 0.5 (27), the gap and a 30 px label, x is 67; on an 800-wide viewport
            // back_center_pos is 366.5, the icon starts there and the label at 366.5+67-30 =
            // 403.5.
            float x_b = button_b.Width * button_scale + space + back_text_size.X;
            float width = back_text_size.X;
            float x = x_b ;

            float back_center_pos = (titleSafeArea.Width - (x)) / 2;


            // Placed 27 px above the bottom so the 27 px icon sits on the lower edge; the hint
            // uses plain White and does not fade with TransitionAlpha.
            spriteBatch.Draw(ScreenManager.MenuTexure1.Texture, new Vector2(back_center_pos + x - x_b, titleSafeArea.Height - 27), button_b, Color.White, 0, Vector2.Zero, button_scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(menufont, back_text, new Vector2(back_center_pos + x - width, titleSafeArea.Height - 27), Color.White);
                      
            
            //---------------------------
            spriteBatch.End();
        }
    }
}
