using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
#if __ANDROID__
using Microsoft.Xna.Framework.Input;
#endif
using GameStateManagement;
using Effects;
using Main;
using Main.Managers;
using MyScreens;

namespace GameStateManagementSample
{
    class LevelsMenuScreen : GameScreen
    {
        private string menuTitle;

        int screens_num = 1;

        public float CrossFadeSpeed = .1f;
        public float OffsetSpeed = .1f;

        protected Rectangle background_texture;

        protected Rectangle screen_indic;
        protected Rectangle screen_active_indic;
        List<BooleanImageButton> scr_inidc_bt = new List<BooleanImageButton>();

        protected Rectangle[] menu_strips;
        protected Rectangle pixel;
        protected Rectangle button_stripe;

        protected List<Button> menu_buttons = new List<Button>();

        protected int top_title_y_offset = 22;

        public bool DrawStripes = true;

        protected Microsoft.Xna.Framework.Graphics.SpriteFont menufont;
        protected Microsoft.Xna.Framework.Graphics.SpriteFont menu_button;

        Vector2 last_free_drag_pos = new Vector2(1000000);

        protected float title_font_scale = 1f;

        int DPADTYPE = 3;

        protected SpriteFont scorefont;

        private Vector2 ScreenSize;
        private float layerFactor = 0;
        private float timeFactor1 = 0;
        private float timeFactor2 = 0;
        private Vector4 layer1Offset = Vector4.Zero;
        private Vector4 layer2Offset = Vector4.Zero;

        private Vector2 layer1Offset1 = Vector2.Zero;
        private Vector2 layer2Offset1 = Vector2.Zero;
        private Vector2 position;
        private Vector2 targetPosition;
        private float weigth;

        private float button_space;

        protected string select_text = "select";
        protected string back_text = "back";
        protected string key_press_text = "difficulty";

        private int current_screen = 0;

        Effects.StarManager2 sm = null;

        private int buttons_per_row = 8;
        private int buttons_per_column = 4;

        private int rows_num = 1;
        List<float> rows_data = new List<float>();
        List<float> column_data = new List<float>();

        string exit_bt_title = "main menu";

        private string last_gesture = "";

        protected InputAction menuUp;
        protected InputAction menuDown;
        protected InputAction menuRight;
        protected InputAction menuLeft;
        protected InputAction menuSelect;
        protected InputAction menuDifficulty;
        protected InputAction menuSelectPressed;
        protected InputAction menuCancel;

        int active_button = 0;
        private int ActiveButton
        {
            get { return active_button; }
            set
            {
                if (value != active_button)
                {
                    MusicManager.PlaySoundEffect("MenuButtonChange");
                    active_button = value;

                }
            }
        }

        private Rectangle dpad;
        private Rectangle button_a;
        private Rectangle button_b;
        private Rectangle button_y;
        float dpad_scale = 1f;
        float button_scale = 1f;

        //delta vector
        Vector2 targetPosition1;

        public LevelsMenuScreen(string title)
        {

            this.menuTitle = "";

            TransitionOnTime = TimeSpan.FromSeconds(1d);
            TransitionOffTime = TimeSpan.FromSeconds(1.0);

            this.menuUp = new InputAction(new Buttons[2] { Buttons.DPadUp, Buttons.LeftThumbstickUp }, new Keys[1] { Keys.Up }, true);
            this.menuDown = new InputAction(new Buttons[2] { Buttons.DPadDown, Buttons.LeftThumbstickDown }, new Keys[1] { Keys.Down }, true);
            this.menuRight = new InputAction(new Buttons[2] { Buttons.DPadRight, Buttons.LeftThumbstickRight }, new Keys[1] { Keys.Right }, true);
            this.menuLeft = new InputAction(new Buttons[2] { Buttons.DPadLeft, Buttons.LeftThumbstickLeft }, new Keys[1] { Keys.Left }, true);
            this.menuSelect = new InputAction(new Buttons[2] { Buttons.A, Buttons.Start }, new Keys[1] { Keys.Enter }, true);
            this.menuDifficulty = new InputAction(new Buttons[1] { Buttons.Y }, new Keys[2]{ Keys.Space, Keys.D}, true);
            this.menuSelectPressed = new InputAction(new Buttons[2] { Buttons.A, Buttons.Start }, new Keys[1] { Keys.Enter }, false);
            this.menuCancel = new InputAction(new Buttons[2] { Buttons.B, Buttons.Back }, new Keys[1] { Keys.Escape }, true);

			this.EnabledGestures = GestureType.Tap | GestureType.DragComplete | GestureType.FreeDrag;

            position = Vector2.Zero;
            targetPosition = Vector2.Zero;
            weigth = 0.3f;

        }

        List<MyScreens.LevelButton> LevelButtons = new List<MyScreens.LevelButton>();
        protected IList<MyScreens.LevelButton> MenuButtons { get { return LevelButtons; } }

        ImageButton exit_button;

        BooleanImageButton difficulty_bt;

        public override void Activate(bool instancePreserved)
        {

            float x = 75;
            float y = x;

            float startX = 75;
            float startY = startX;

            ScreenSize = SettingsManager.ScreenSize;

            active_button = SettingsManager.MaxLevel - 1;

            startX = (ScreenSize.X - (LevelButtons[0].Size.X * buttons_per_row) - button_space * (buttons_per_row - 1)) / 2;
            startY = (ScreenSize.Y - (LevelButtons[0].Size.Y * buttons_per_column) - button_space * (buttons_per_column - 1)) / 2;

            x = startX;
            y = startY;

            column_data.Add(x);
            rows_data.Add(y);

            for (int i = 0; i < MenuButtons.Count; i++)
            {
                LevelButton button = MenuButtons[i];

                button.Alpha = 0;

                if (button.Position == Vector2.Zero)
                {
                    button.Position = new Vector2(x, y);

                    if (x + 2 * button.Size.X + button_space + startX <= ScreenSize.X * screens_num)
                    {
                        x += button.Size.X + button_space;

                        if (column_data.Count < buttons_per_row)
                            column_data.Add(x);
                        

                    }
                    else 
                    if (i < screens_num * buttons_per_column * buttons_per_row - 1)
                    {
                        x = startX + ScreenSize.X * (screens_num - 1);
                        y += button.Size.Y + button_space;

                        if (screens_num == 1)
                        {
                            rows_num++;
                            rows_data.Add(y);
                        }
                    }
                    else if (i != MenuButtons.Count - 1)
                    {
                        x = startX + ScreenSize.X * screens_num;

                        y = startY;

                        screens_num++;
                    }
                }

            }

            float tail = y; 

            //levels screens indicators height
            y = ScreenSize.Y - 40;

            x = (ScreenSize.X - screens_num * screen_indic.Width - (screens_num - 1) * button_space) / 2;

            for (int i = 0; i < screens_num; i++)
            {
                BooleanImageButton bt = new BooleanImageButton("", false, screen_active_indic, screen_indic);
                bt.Position = new Vector2(x, y);
                bt.Alpha = 0;
                bt.FillColor = Color.White;

                scr_inidc_bt.Add(bt);

                x += screen_indic.Width + button_space;
            }

            scr_inidc_bt[current_screen].Value = true;

			pixel = ScreenManager.MenuTexure.SourceRectangle("LevelSelection");
			button_stripe = ScreenManager.MenuTexure.SourceRectangle("ButtonStripe");

            menu_button = ScreenManager.MainMenuBottomButtons;

            sm = new StarManager2(ScreenManager.MenuTexure, ScreenSize);

            sm.GenerateStars();

            button_a = ScreenManager.MenuTexure1.SourceRectangle("OUYA_O");
            button_b = ScreenManager.MenuTexure1.SourceRectangle("OUYA_A");
            button_y = ScreenManager.MenuTexure1.SourceRectangle("OUYA_Y");

            // Buttons strips scale height to match
            dpad_scale = (float)menu_strips[0].Height / (float)dpad.Height;
            button_scale =  (float)menu_strips[0].Height / (float)button_a.Height;

            Rectangle intensity_n_icon = ScreenManager.MenuTexure.SourceRectangle("difficulty_normal_active");
            Rectangle intensity_h_icon = ScreenManager.MenuTexure.SourceRectangle("difficulty_hard_active");
            Rectangle sound_icon = ScreenManager.MenuTexure.SourceRectangle("sound");

            BooleanImageButton bt1 = new BooleanImageButton("", new string []{"normal", "impossible"}, true, intensity_n_icon, intensity_h_icon, sound_icon);            
            bt1.Position = new Vector2((ScreenSize.X - intensity_n_icon.Width) / 2, tail + (ScreenSize.Y - 27 - menu_strips[1].Height + 20 - tail) / 2);
            bt1.TextPosOffset = new Vector2(0f, -3f);

            if (SettingsManager.DifficultyLevel == Difficulty.Normal)
            {
                bt1.Value = true;
            }
            else
            {
                bt1.Value = false;
            }

            bt1.FillColor = Color.White;
            bt1.TextColorOn = Color.White;
            bt1.TextColorOff = Color.White;

            bt1.DrawText = true;

            bt1.Tapped += new EventHandler<EventArgs>(music_button_tapped);

            menu_buttons.Add(bt1);
            difficulty_bt = bt1;

            base.Activate(instancePreserved);

			int progress = (int)Math.Floor((double)(SettingsManager.MaxLevel-1)/32);

			targetPosition2 = new Vector2(-ScreenSize.X * progress, 0);
			targetPosition = targetPosition2;

            isscreentouched = true;
        }

        void music_button_tapped(object sender, EventArgs e)
        {
            BooleanButton bt = sender as BooleanButton;

            if (bt.Value == true)
            {
                SettingsManager.DifficultyLevel = Difficulty.Normal;
            }
            else
            {
                SettingsManager.DifficultyLevel = Difficulty.Hard;
            }

        }

        Vector2 delta;

        bool isscreentouched;

        float touch_move_count = 0f;       
        float last_touch_move_count = 0f;

        Vector2 targetPosition2 = Vector2.Zero;

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            if (sm != null) sm.Update(gameTime);

            //Fade Buttons
            foreach (Button bt in LevelButtons)
            {
                bt.Alpha = TransitionAlpha;
            }

            foreach (BooleanImageButton bt in scr_inidc_bt)
            {
                bt.Alpha = TransitionAlpha;
            }

            foreach (Button bt in menu_buttons)
            {
                if (bt != exit_button)
                    bt.Alpha = TransitionAlpha;
            }

            if (!isscreentouched && position != targetPosition2)
            {

                int screen_index1 = (int)(position.X / ScreenSize.X);

                if (screen_index1 > 0)screen_index1 = 0;

                if (-screen_index1 > screens_num - 1) screen_index1 = -(screens_num - 1);

                if (last_touch_move_count < -119f)
                {
                    if (-screen_index1 + 1 < screens_num)
                        targetPosition2 = new Vector2((screen_index1 - 1) * ScreenSize.X, 0);
                    else  targetPosition2 = new Vector2((screen_index1) * ScreenSize.X, 0);
                }
                else
                    if (last_touch_move_count > 119f)
                    {
                        if (screen_index1 + 1 < 0)
                            targetPosition2 = new Vector2((screen_index1 + 1) * ScreenSize.X, 0);
                        else targetPosition2 = new Vector2((screen_index1) * ScreenSize.X, 0);
                    }
                    else
                {
                    targetPosition2 = new Vector2(screen_index1 * ScreenSize.X, 0);
                }



                if (Vector2.Distance(position, targetPosition2) < 5)
                {
                    targetPosition.X = targetPosition2.X - position.X;
                }
                else
                {
                    double delta_ = (Vector2.Lerp(position, targetPosition2, weigth) - position).X;

                    targetPosition.X = (float)Math.Floor(delta_);
                }
            }

            int screen_number = (int)(targetPosition2.X / ScreenSize.X);

            current_screen = -screen_number;
            
            foreach (BooleanButton b in scr_inidc_bt) 
            {
                b.Value = false;
            }

            scr_inidc_bt[current_screen].Value = true;

            position += targetPosition;

            if (targetPosition.X != 0)
            {
                targetPosition1 = targetPosition;
            }           

            foreach (Button b in LevelButtons)
            {
                b.Position += targetPosition;
            }

            targetPosition = Vector2.Zero;

            coveredByOtherScreen = false;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

        }

        public void UpdateLayers(TimeSpan elapsedTime)
        {

            timeFactor1 += (float)elapsedTime.TotalSeconds;
            timeFactor2 += ((float)elapsedTime.TotalSeconds * 2);
            this.layerFactor = (float)((Math.Sin((double)((timeFactor2 * this.CrossFadeSpeed))) * .5) + .5);
            this.layer1Offset.X = (float)((100d / (double)(ScreenSize.X + 200)) * .3 * (Math.Sin((timeFactor1 * this.OffsetSpeed) / 2d) + 1));
            this.layer1Offset.Y = (float)((100d / (double)(ScreenSize.Y + 200)) * (Math.Cos((timeFactor1 * this.OffsetSpeed) / 1.4) + 1));
            this.layer2Offset.X = (float)((100d / (double)(ScreenSize.X + 200)) * (Math.Sin((double)((timeFactor1 * this.OffsetSpeed))) + 1));
            this.layer2Offset.Y = (float)((100d / (double)(ScreenSize.Y + 200)) * .7 * (Math.Cos((timeFactor1 * this.OffsetSpeed) / 1.3) + 1));
            layer1Offset1.X = (layer1Offset.X * ScreenSize.X) - 200;
            layer1Offset1.Y = (layer1Offset.Y * ScreenSize.Y) - 200;
            layer2Offset1.X = (layer2Offset.X * ScreenSize.X) - 200;
            layer2Offset1.Y = (layer2Offset.Y * ScreenSize.Y) - 200;
        }

        protected virtual void OnCancel()
        {
            MusicManager.PlaySoundEffect("MenuExit");
        }

        private void ExitButtonTapped(object sender, EventArgs e)
        {
            OnCancel();

        }

        public void Scroll(Vector2 ammount)
        {
            targetPosition += ammount;
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {

            PlayerIndex r;

            if (menuCancel.Evaluate(input, ControllingPlayer, out r))
            {
                OnCancel();
            }

            int move = 0;
            int scroll_dist = -120;

            if (menuUp.Evaluate(input, ControllingPlayer, out r))
            {
                if (ActiveButton - buttons_per_row >= 0)
                {
                    ActiveButton -= buttons_per_row;

                    if (current_screen > 0)
                    {
                        if (ActiveButton + 1 <= rows_num * buttons_per_row * (current_screen))
                        {
                            move = -scroll_dist;
                        }
                    }
                }
            }
            if (menuDown.Evaluate(input, ControllingPlayer, out r))
            {
             
               if (ActiveButton + buttons_per_row < SettingsManager.MaxLevel)
                {
                    ActiveButton += buttons_per_row;

                    if (current_screen < screens_num - 1)
                    {
                        if (ActiveButton + 1 > rows_num * buttons_per_row * (current_screen + 1))
                        {
                            move = scroll_dist;
                        }
                    }
                }
            }
            
            if (menuLeft.Evaluate(input, ControllingPlayer, out r))
            {
                if (ActiveButton - 1 >= 0)
                {
                    ActiveButton -= 1;

                    if (current_screen > 0)
                    {
                        if (ActiveButton + 1 <= rows_num * buttons_per_row * (current_screen))
                        {
                            move = -scroll_dist;
                        }
                    }
                }            
            }

            if (menuRight.Evaluate(input, ControllingPlayer, out r))
            {

                if (ActiveButton + 1 < SettingsManager.MaxLevel)
                {
                    ActiveButton += 1;

                    if (current_screen < screens_num - 1)
                    {
                        if (ActiveButton + 1 > rows_num * buttons_per_row * (current_screen + 1))
                        {
                            move = scroll_dist;
                        }
                    }
                }            
            }

            if (menuSelect.Evaluate(input, ControllingPlayer, out r))
            {
                LevelButtons[ActiveButton].OnTapped();
            }

            if (menuDifficulty.Evaluate(input, ControllingPlayer, out r))
            {
                difficulty_bt.OnTapped();
            }

            foreach (MyScreens.LevelButton bt in LevelButtons)
            {
                bt.IsPressed = false;
            }

            if (menuSelectPressed.Evaluate(input, ControllingPlayer, out r) && ActiveButton > -1 && LevelButtons.Count > 0)
            {
                LevelButtons[ActiveButton].IsPressed = true;
            }

            if (move != 0)
            {
                isscreentouched = true;

                delta = new Vector2(move);
                delta.Y = 0;

                Scroll(delta);

                touch_move_count += delta.X;

            }
            else
            {
                if (touch_move_count != 0) last_touch_move_count = touch_move_count;

                touch_move_count = 0;
                isscreentouched = false;
            }

            base.HandleInput(gameTime, input);

        }

        public override void Draw(GameTime gameTime)
        {

			GraphicsDevice graphics = ScreenManager.GraphicsDevice;
			SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
			SpriteFont font = ScreenManager.Font;
			Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
			Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

			spriteBatch.Draw(ScreenManager.MenuTexure1.Texture, fullscreen, background_texture,
                new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));

            if (sm != null)
            {
                sm.Draw(spriteBatch, TransitionAlpha);
            }

            spriteBatch.End();

            //Draw buttons stripes
            spriteBatch.Begin();

            for (int i = 0; i < rows_data.Count; i++)
            {
                Rectangle rect = new Rectangle();

                rect.X = 0;
                rect.Y = (int)rows_data[i] + 21;

                rect.Width = fullscreen.Width;
                rect.Height = button_stripe.Height;

                spriteBatch.Draw(ScreenManager.MenuTexure.Texture, rect, button_stripe, Color.White * TransitionAlpha);
            }

            for (int i = 0; i < column_data.Count; i++)
            {
                Rectangle rect = new Rectangle();

                rect.X = (int)column_data[i] + button_stripe.Height + 21;
                rect.Y = 0;

                rect.Width = fullscreen.Height;
                rect.Height = button_stripe.Height;

                spriteBatch.Draw(ScreenManager.MenuTexure.Texture, rect, button_stripe, Color.White * TransitionAlpha, (float)(Math.PI / 2), Vector2.Zero, SpriteEffects.None, 0f);
            }

            //Draw Stripes
            if (DrawStripes)
            {
                spriteBatch.Draw(ScreenManager.MenuTexure.Texture,
                            new Rectangle(0, (int)(27 * TransitionAlpha - 20), fullscreen.Width, menu_strips[0].Height), menu_strips[0],
                            Color.White);

				Vector2 select_size = menufont.MeasureString(select_text);
				Vector2 keypress_size = menufont.MeasureString(key_press_text);
				Vector2 back_size = menufont.MeasureString(back_text);

				//Buttons layout
				float d1 = 10;
				float d2 = 20;

				float button1W = button_a.Width * button_scale + d1 + select_size.X + d2;
				float button1widthAdd = select_size.X + d2;

				float button2W = button_y.Width * button_scale + d1 + keypress_size.X + d2;
				float button2widthAdd = keypress_size.X + d2;

				float button3W = button_b.Width * button_scale + d1 + back_size.X;
				float button3widthAdd = back_size.X;

				float total_width = button1W + button2W + button3W;
				float start_position = (fullscreen.Width - total_width) / 2;

                float y = (float)Math.Round(fullscreen.Height - 27 * TransitionAlpha);

                spriteBatch.Draw(ScreenManager.MenuTexure.Texture,
                            new Rectangle(0, (int)y, fullscreen.Width, menu_strips[1].Height), menu_strips[1],
                            Color.White);

				spriteBatch.Draw(ScreenManager.MenuTexure1.Texture,
					new Vector2(start_position, y), button_a, Color.White, 0f,
					Vector2.Zero, button_scale, SpriteEffects.None, 0f);

				spriteBatch.DrawString(menufont, select_text,
					new Vector2(start_position + button1W - button1widthAdd, y), Color.White);

				spriteBatch.Draw(ScreenManager.MenuTexure1.Texture,
					new Vector2(start_position + button1W, y), button_y, Color.White, 0f,
					Vector2.Zero, button_scale, SpriteEffects.None, 0f);

				spriteBatch.DrawString(menufont, key_press_text,
					new Vector2(start_position + button1W + button2W - button2widthAdd, y), Color.White);

				spriteBatch.Draw(ScreenManager.MenuTexure1.Texture,
					new Vector2(start_position + total_width - button3W, y), button_b, Color.White, 0f,
					Vector2.Zero, button_scale, SpriteEffects.None, 0f);

				spriteBatch.DrawString(menufont, back_text,
					new Vector2(start_position + total_width - button3widthAdd, y), Color.White);

            }
           

            spriteBatch.DrawString(menufont, "Levels",
                        new Vector2(10, 28f * TransitionAlpha - top_title_y_offset), Color.White, 0, Vector2.Zero,
                        title_font_scale, SpriteEffects.None, 0f);

            for (int i = 0; i < LevelButtons.Count; i++)
            {
                LevelButtons[i].Draw(this);

                if (ActiveButton == i)
                {
                    Rectangle border_pos = LevelButtons[i].BorderPos;
                    border_pos.X -= 2;
                    border_pos.Y -= 2;
                    border_pos.Width += 4;
                    border_pos.Height += 4;

                    if (LevelButtons[i].IsPressed)
                    {
                        border_pos.Y += 3;
                    }

                    spriteBatch.Draw(ScreenManager.MenuTexure.Texture, border_pos, pixel, Color.White * TransitionAlpha);
                }

            }

            if (screens_num > 1)
                foreach (Button bt in scr_inidc_bt)
                {
                    bt.Draw(this);
                }

            foreach (Button bt in menu_buttons)
            {
                bt.Draw(this);
            }

            if (menuTitle != "")
            {
			    float transitionOffset = (float)Math.Pow((double)this.TransitionPosition, 2.0);
			    Vector2 titlePosition = new Vector2((float)(graphics.Viewport.Width / 2), 70f);
			    Vector2 titleOrigin = font.MeasureString(menuTitle) / 2f;
			    Color titleColor = new Color(192, 192, 192) * TransitionAlpha;
			    float titleScale = 1.25f;
                titlePosition.Y -= (transitionOffset * 100f);

                //Draw Menu title
                spriteBatch.DrawString(font, menuTitle, titlePosition, titleColor, 0f, titleOrigin,
                titleScale, SpriteEffects.None, 0f);

            }

            spriteBatch.End();

            base.Draw(gameTime);
        }

    }
}
