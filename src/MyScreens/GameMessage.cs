/*
 * Shows a modal message panel with a title, an optional sprite and one description line, all
 * chosen by the GameMessageType given to the constructor, and a single ok button that closes it.
 * Activate fills in the texts and measures them with the message fonts. It then centres them,
 * shrinking them to fit the screen, and works out the panel's size and position, from which
 * SetBorderGraphicPos builds a nine-piece border. HandleInput and the button's Tapped event both
 * lead to OnCancel, which exits the screen. Draw fades the border, button, sprite and text
 * together by TransitionAlpha in one SpriteBatch pass.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GameStateManagement;
using GameStateManagementSample;

namespace MyScreens
{
    /// <summary>
    /// Each instance shows one kind of message, fixed at construction, and rebuilds its content and
    /// layout on every Activate.
    /// </summary>
    class GameMessage : GameScreen
    {
        
        
        /// <summary>
        /// Holds only the ok button created in Activate; HandleInput taps index 0, so Activate must
        /// run before any input is handled.
        /// </summary>
        private List<ImageButton> keyboard_buttons = new List<ImageButton>();
        SpriteBatch spriteBatch;
        /// <summary>
        /// Activate replaces this with a one-element array, and an empty first entry selects the
        /// title-only layout.
        /// </summary>
        public string[] Text;
        public string Title = "";
        /// <summary>
        /// Source rectangle in MenuTexure1; for Goal it keeps its zero size unless set from
        /// outside, so the sprite adds nothing to the layout.
        /// </summary>
        public Rectangle img_src = new Rectangle();
        public Vector2 img_pos;
        private Vector2 title_pos;
        private Vector2[] text_pos;
        private float text_scale;
        /// <summary>
        /// Static, so it is shared by every message screen and refreshed from the settings on each
        /// Activate.
        /// </summary>
        static Vector2 ScreenSize;
        
        /// <summary>
        /// Source rectangles of the nine border pieces (four corners, four edges, middle) in
        /// OUYAGAMEPADTexure, loaded by SetBorderGraphic.
        /// </summary>
        Rectangle but_rt;
        Rectangle but_rb;
        Rectangle but_lt;
        Rectangle but_lb;
        Rectangle but_m;
        Rectangle but_mt;
        Rectangle but_mb;
        Rectangle but_ml;
        Rectangle but_mr;
        /// <summary>
        /// Screen destinations for the nine border pieces, computed by SetBorderGraphicPos from
        /// position, width and height.
        /// </summary>
        Rectangle but_dest_rt;
        Rectangle but_dest_rb;
        Rectangle but_dest_lt;
        Rectangle but_dest_lb;
        Rectangle but_dest_m;
        Rectangle but_dest_mt;
        Rectangle but_dest_mb;
        Rectangle but_dest_ml;
        Rectangle but_dest_mr;
        /// <summary>
        /// Top-left corner and inner size of the panel; the border corners sit just outside this
        /// area.
        /// </summary>
        private Vector2 position = new Vector2();
        private int width = 0;
        private int height = 0;
        /// <summary>
        /// Subtracted from the stretched widths, so the right-hand border column starts at
        /// position.X + width - 5.
        /// </summary>
        private int right_offset = 5;
        int DPADTYPE = 3;
        float dpad_scale = 1f;
        float button_scale = 1f;
        protected string dpad_text = "navigate";
        protected string select_text = "submite score";
        protected string key_press_text = "press key";
        protected string back_text = "ok";
        /// <summary>
        /// Starts far beyond any screen width so the first text line's X replaces it; Activate
        /// lowers it to the leftmost text line.
        /// </summary>
        float minx = 100000f;
        /// <summary>
        /// A or Start on a gamepad, and Escape, Enter or Space on a keyboard, all close the message
        /// the same way as the ok button.
        /// </summary>
        protected InputAction menuCancel;
        
        Rectangle dpad;
        Rectangle button_a;
        Rectangle button_b;
        Rectangle button_y;
        
        Color title_color = new Color(255, 240, 0);   
        GameMessageType MsgType;
        
        protected SpriteFont menufont;
        public GameMessage(GameMessageType msg_type)
        {
            // Half-second fades in and out; Draw multiplies every colour by TransitionAlpha as it
            // ramps over these times.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            MsgType = msg_type;
            menuCancel = new InputAction(
                new Buttons[] { Buttons.A, Buttons.Start },
                new Keys[] { Keys.Escape, Keys.Enter, Keys.Space },
                true);

        }

        public override void Activate(bool instancePreserved)
        {
            // Reset first so Goal, which only sets a title, gets an empty text line and therefore
            // the title-only layout.
            Title = "";
            Text = new string[]{""};

            // Every other case sets a title, one description line and a sprite looked up by name;
            // a type not listed keeps an empty title.
            switch (MsgType)
            {
                case GameMessageType.Goal:
                    Title = "capture all the towers to win";
                    break;
                case GameMessageType.MTower:
                    Title = "E-Tower";
                    Text[0] = "generates energy much faster than any other tower";
                    img_src = ScreenManager.MenuTexure1.SourceRectangle("MTower");
                    break;
                case GameMessageType.FTower:
                    Title = "F-Tower";
                    Text[0] = "sends projectiles very fast";
                    img_src = ScreenManager.MenuTexure1.SourceRectangle("FTower");
                    break;
                case GameMessageType.DTower:
                    Title = "D-Tower";
                    Text[0] = "protects an area around itself";
                    img_src = ScreenManager.MenuTexure1.SourceRectangle("DTower");
                    break;
                case GameMessageType.GravityField:
                    Title = "Gravity field";
                    Text[0] = "slows down a projectile";
                    img_src = ScreenManager.MenuTexure1.SourceRectangle("GravityField");
                    break;
                case GameMessageType.BlackHole:
                    Title = "Black hole";
                    Text[0] = "devours energy of nearby projectiles";
                    img_src = ScreenManager.MenuTexure1.SourceRectangle("BlackHole");
                    break;
                case GameMessageType.Quasar:
                    Title = "Quasar";
                    Text[0] = "periodically throws out projectile-destroying energy rays";
                    img_src = ScreenManager.MenuTexure1.SourceRectangle("Quasar");
                    break;
                case GameMessageType.DeathStar:
                    Title = "Death Star";
                    Text[0] = "periodically throws out projectile-destroying energy particles";
                    img_src = ScreenManager.MenuTexure1.SourceRectangle("DeathStar");
                    break;
            }
            
            float button_width = 75f;
            float button_height = 75f;
            spriteBatch = ScreenManager.SpriteBatch;
            ScreenSize = Main.Managers.SettingsManager.ScreenSize;
            float screen_border_x = ScreenSize.X/2f;
            // Ratios to an 800x480 base layout; for example, a 1280x720 screen gives 1.6 and 1.5.
            float scale_x = (ScreenSize.X/800);
            float scale_y = (ScreenSize.Y/480f);
            
            Vector2 title_measure = ScreenManager.MessageTitleFont.MeasureString(Title);
            Vector2[] text_measure = new Vector2[Text.Length];
            text_pos = new Vector2[Text.Length];
            text_scale = 1f;
            float textBlockHeight = 0f;
            float maxWidth = 0f;
            for (int i = 0; i < Text.Length; i++)
            {
                text_measure[i] = ScreenManager.MessageTextFont.MeasureString(Text[i]);
                text_pos[i].X = (ScreenSize.X - text_measure[i].X) / 2f;
                textBlockHeight += text_measure[i].Y;
                // A line leaving under 50 px of margin is scaled to fit ScreenSize.X - 50; for
                // example, a 900 px line on an 800 px screen gives 750/900 ≈ 0.83. The smallest
                // such factor across lines wins.
                if ((ScreenSize.X - text_measure[i].X) < 50f)
                {
                    float tscale = (ScreenSize.X - 50f) / text_measure[i].X;
                    if (tscale < text_scale)
                    {
                        text_scale = tscale;
                    }
                }
                // Tracks the widest line at the current scale; it later sets the panel width and
                // centres the sprite and title group.
                if (maxWidth < text_measure[i].X * text_scale)
                {
                    maxWidth = text_measure[i].X * text_scale;
                }
            }
            // The text height is kept before the block is grown to the sprite height, and half the
            // difference later pushes the text down so it sits centred against the sprite.
            float oldTbH = textBlockHeight;
            textBlockHeight = Math.Max(textBlockHeight, img_src.Height);
            title_pos.X = (ScreenSize.X-title_measure.X) / 2f;
            // Centres the whole stack vertically: title, 5 px, text block, 5 px, button height.
            // For example, (480 - 40 - 5 - 64 - 5 - 60) / 2 = 153.
            title_pos.Y = (ScreenSize.Y - title_measure.Y - 5 - textBlockHeight - 5 - ScreenManager.MenuTexure.SourceRectangle("b").Height)/ 2f;
            for (int i = 0; i < Text.Length; i++)
            {
                text_pos[i].X = (ScreenSize.X - text_measure[i].X * text_scale) / 2f;
                text_pos[i].Y = title_pos.Y + title_measure.Y * text_scale + 25 + i * (text_measure[0].Y * text_scale + 5) + (textBlockHeight-oldTbH)/2f;
                if (text_pos[i].X < minx)
                {
                    minx = text_pos[i].X;
                }
            }

            // Sprite and title are placed side by side as one group centred over the widest line.
            // The title then moves to the right of the sprite and is centred on its height; for
            // example, a 64 px sprite and a 40 px title put the title 12 px lower.
            img_pos = new Vector2(minx + (maxWidth - img_src.Width - title_measure.X)/2, title_pos.Y +0);
            title_pos.X = img_pos.X + img_src.Width;
            title_pos.Y = img_pos.Y +(img_src.Height - title_measure.Y)/2;

            Vector2 shift = new Vector2(0, -3f);

            int but_width = 0, baseline = 0, buttons_area_width = 0;
            int button_space = (int)(6 * scale_y);
            int button_set_width = (int)(ScreenManager.MenuTexure.SourceRectangle("b").Height * scale_y);
            but_width = (int)(ScreenManager.MenuTexure.SourceRectangle("b").Width * scale_x);
            buttons_area_width = (but_width * 10 + button_space * 11);
            baseline = (int)ScreenSize.Y - but_width;
            float screen_border_width = ScreenSize.X;
            int start;
            
            // A title-only panel is the title width plus 20 px. Otherwise the panel is widened so
            // at least 30 px remain beyond title plus sprite; for example, 200 - 150 - 64 < 30
            // gives 244, so width is 254.
            if (Text[0] == "")
            {
                start = 90;
                
                maxWidth = title_measure.X + 20;
                width = ((int)title_measure.X + 20);
                height = (int)textBlockHeight + (int)title_measure.Y + 5 + start + 20;
            }
            else
            {
                start = 120;

                if (maxWidth - title_measure.X - img_src.Width < 30f)
                {
                    maxWidth = title_measure.X + img_src.Width + 30f;
                }
                width = ((int)maxWidth + 10);
                height = (int)textBlockHeight + (int)title_measure.Y + 5 + start;
            }

            // The panel is centred horizontally, and its top sits 20 px above the title's final Y.
            position = new Vector2(ScreenSize.X/2f - width/2, title_pos.Y - 20);
            // Source rectangles must be loaded first, because the destination rectangles use their
            // sizes.
            SetBorderGraphic();
            SetBorderGraphicPos();



            // The button is 250 px wide, centred, and placed 25 px below the text block.
            int button_start_posx = 250;
            Rectangle source = ScreenManager.MenuTexure.SourceRectangle("b1");
            Rectangle source_pressed = ScreenManager.MenuTexure.SourceRectangle("b_p");
            Rectangle small_border_with_background_src = ScreenManager.MenuTexure1.SourceRectangle("OUYA_O");
            ImageButton return_message_box_button = new ImageButton(ScreenManager, "ok",  source,
                    source, small_border_with_background_src);
            return_message_box_button.font = ScreenManager.MessageTitleFont;
            return_message_box_button.TextColor = new Color(138, 0, 255);
            return_message_box_button.TextColorPr = Color.White;
            // Tapping the button dismisses the screen through OnCancel.
            return_message_box_button.Tapped += new EventHandler<EventArgs>(ok_button_tapped);
            return_message_box_button.FillColor = Color.White;
            return_message_box_button.TextShift = shift;
            return_message_box_button.Alpha = 1f;
            return_message_box_button.Position = new Vector2((ScreenSize.X - button_start_posx) / 2f, text_pos[0].Y + textBlockHeight + 25f);
            return_message_box_button.DrawText = true;
            return_message_box_button.SetSize(button_start_posx, ScreenManager.MenuTexure.SourceRectangle("b").Height);
            keyboard_buttons.Add(return_message_box_button);
            
            button_a = ScreenManager.MenuTexure1.SourceRectangle("OUYA_O");
            button_b = ScreenManager.MenuTexure1.SourceRectangle("OUYA_O");
            button_y = ScreenManager.MenuTexure1.SourceRectangle("OUYA_Y");
            menufont = ScreenManager.MainMenuTopTitle;
            dpad_scale = (27f)/dpad.Height;
            // Button icons are scaled to draw 27 px tall; for example, a 54 px icon gives 0.5.
            button_scale = (27f)/button_a.Height;
            return_message_box_button.SetFrontImage(ScreenManager.MenuTexure.SourceRectangle("OUYA_O"));
            return_message_box_button.FrontGraphicShift = new Vector2(0, -6f);
            base.Activate(instancePreserved);
        }

        /// <summary>
        /// Looks up the nine border pieces by name in the gamepad texture.
        /// </summary>
        private void SetBorderGraphic()
        {
            but_lt = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("lt1");
            but_lb = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("lb1");
            but_rt = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("rt1");
            but_rb = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("rb1");
            but_mt = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("mt1");
            but_mb = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("mb1");
            but_m = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("m1");
            but_ml = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("ml1");
            but_mr = ScreenManager.OUYAGAMEPADTexure.SourceRectangle("mr1");             
        }
        /// <summary>
        /// Lays out a 3x3 grid whose outer corner is one corner size up and left of position.
        /// Corners keep their native size, top and bottom edges stretch to width - right_offset,
        /// and side edges and the middle stretch to height.
        /// </summary>
        private void SetBorderGraphicPos()
        {

            Vector2 position_loc = position - new Vector2(but_lt.Width, but_lt.Height);
            but_dest_lt = new Rectangle((int)position_loc.X, (int)position_loc.Y, but_lt.Width, but_lt.Height);

            but_dest_mt = new Rectangle((int)position_loc.X + but_lt.Width, (int)position_loc.Y, 
                    width - right_offset, but_mt.Height);

            but_dest_rt = new Rectangle((int)position_loc.X + but_lt.Width + width - right_offset,
                    (int)position_loc.Y, but_rt.Width, but_rt.Height);

            but_dest_ml = new Rectangle((int)position_loc.X, 
                    (int)position_loc.Y + but_lt.Height, but_ml.Width, height);

            but_dest_m = new Rectangle(
                    (int)position_loc.X + but_lt.Width,
                    (int)position_loc.Y + but_lt.Height,
                    width - right_offset, height);

            but_dest_mr = new Rectangle((int)position_loc.X + but_lt.Width + width - right_offset, (int)position_loc.Y + 
                    but_rt.Height, but_ml.Width, height);

            but_dest_lb = new Rectangle((int)position_loc.X, (int)position_loc.Y +
                    but_lt.Height + height, but_lb.Width, but_lb.Height);

            but_dest_mb = new Rectangle((int)position_loc.X + but_lb.Width, 
                    (int)position_loc.Y + but_lt.Height + height, width - right_offset, but_mb.Height);

            but_dest_rb = new Rectangle((int)position_loc.X + but_lb.Width + width - right_offset, 
                    (int)position_loc.Y + but_lt.Height + height, but_rb.Width, but_rb.Height);
        }
        /// <summary>
        /// Both handlers lead to the virtual OnCancel, so a subclass can change how the message is
        /// dismissed in one place.
        /// </summary>
        void ok_button_tapped(Object sender, EventArgs e)
        {
            OnCancel();
        }
        void cancel_button_tapped(Object sender, EventArgs e)
        {
            OnCancel();
        }
        protected virtual void OnCancel()
        {
            ExitScreen();
        }
        /// <summary>
        /// Any of the cancel inputs goes through the button's own OnTapped, the same path as
        /// tapping it.
        /// </summary>
        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex playerIndex;

            if (menuCancel.Evaluate(input, ControllingPlayer, out playerIndex))
                keyboard_buttons[0].OnTapped();
        }




        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            int alpha = (int)(255f * TransitionAlpha);
            Color beginnerbackgroundcolor = new Color(alpha, alpha, alpha, 1);
            // The border is drawn first so the button, sprite and text appear on top of it.
            spriteBatch.Begin();
            DrawBorder(spriteBatch, Color.White * TransitionAlpha);
            foreach (Button button in keyboard_buttons)
            {
                // The button's alpha is updated each frame so it fades with the screen transition.
                button.Alpha = TransitionAlpha;
                button.Draw(this);
            }
                
            spriteBatch.Draw(ScreenManager.MenuTexure1.Texture, img_pos, img_src, Color.White * TransitionAlpha);
            spriteBatch.DrawString(ScreenManager.MessageTitleFont, Title, title_pos, title_color * TransitionAlpha);
            for (int i = 0; i < Text.Length; i++)
            {
                // Every line uses the shared text_scale with a zero origin, which matches the
                // positions computed in Activate.
                spriteBatch.DrawString(ScreenManager.MessageTextFont, Text[i], text_pos[i], Color.White * TransitionAlpha, 0, Vector2.Zero, text_scale, SpriteEffects.None, 0);
            }

            
            Rectangle window_rect = new Rectangle(0, 0, (int)ScreenSize.X, (int)ScreenSize.Y);
            Vector2 measure = menufont.MeasureString(dpad_text);
            Vector2 measure2 = menufont.MeasureString(select_text);
            Vector2 measure3 = menufont.MeasureString(key_press_text);
            Vector2 measure4 = menufont.MeasureString(back_text);

            float top_buffer = 20;
            float sum_border = 10;
            // Width of a B icon at button_scale, a 10 px gap and the ok label; border_use is the
            // margin that would centre that strip across the window.
            float sum_size = button_b.Width * button_scale + sum_border + measure4.X;

            float border_use = (window_rect.Width - sum_size) / 2;
            spriteBatch.End();

        }

        /// <summary>
        /// Draws all nine pieces from one texture, tinted by border_color, which carries the
        /// transition fade.
        /// </summary>
        private void DrawBorder(SpriteBatch spriteBatch, Color border_color)
        {
            spriteBatch.Draw(ScreenManager.OUYAGAMEPADTexure.Texture, but_dest_lt, but_lt, border_color);
            spriteBatch.Draw(ScreenManager.OUYAGAMEPADTexure.Texture, but_dest_mt, but_mt, border_color);
            spriteBatch.Draw(ScreenManager.OUYAGAMEPADTexure.Texture, but_dest_rt, but_rt, border_color);
            spriteBatch.Draw(ScreenManager.OUYAGAMEPADTexure.Texture, but_dest_ml, but_ml, border_color);
            spriteBatch.Draw(ScreenManager.OUYAGAMEPADTexure.Texture, but_dest_m, but_m, border_color);
            spriteBatch.Draw(ScreenManager.OUYAGAMEPADTexure.Texture, but_dest_mr, but_mr, border_color);
            spriteBatch.Draw(ScreenManager.OUYAGAMEPADTexure.Texture, but_dest_lb, but_lb, border_color);
            spriteBatch.Draw(ScreenManager.OUYAGAMEPADTexure.Texture, but_dest_mb, but_mb, border_color);
            spriteBatch.Draw(ScreenManager.OUYAGAMEPADTexure.Texture, but_dest_rb, but_rb, border_color);
        }

    }
}
