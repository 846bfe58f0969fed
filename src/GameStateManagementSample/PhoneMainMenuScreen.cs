/*
 * Builds the game's main menu, then animates a tiled title graphic above it. Activate runs once
 * per fresh instance. It creates six image buttons whose tap handlers push other screens or load
 * level selection. It also cuts the title region of the menu atlas into 16x16 source tiles, each
 * scaled to span the screen. Each tile owns one entry in a set of parallel lists that always share
 * one index. Update advances per-tile timers and the global fade-in timer, and Draw renders the
 * score line, the tiles and a contour overlay. Backing out does not close the game; it sends the
 * device to its home screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;
using System.Diagnostics;
using Android.Content;
using MyScreens;


namespace GameStateManagementSample
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class PhoneMainMenuScreen : PhoneMenuScreen
    {
        /// <summary>
        /// Stored by SetGameMain, which ignores null so an earlier value is kept.
        /// </summary>
        static TowerWars.GameMain game;

        Rectangle main_title_texture;
        Rectangle main_title_contour_texture;

        /// <summary>
        /// Tile size in source pixels; the last column and last row of the title may be narrower
        /// than this.
        /// </summary>
        static int xstep = 16;
        static int ystep = 16;
        string hiscore;
        string hiscorenumber;
        /// <summary>
        /// X positions that right-align the score text with a 10-pixel margin; right_shift is
        /// computed in Activate.
        /// </summary>
        int right_shift, right_shift_number;

        float title_scale;
        int total_dest_height1;
        int total_dest_width1;
        Vector2 title_start_pos;

        /// <summary>
        /// Set on the first Update that sees SettingsManager.FirstTime, so that flag is cleared
        /// only once per screen.
        /// </summary>
        bool input_selector_was_shown = false;

        float trial_version_text_offset;

        string trial_version_text = "trial version";

        /// <summary>
        /// From here to animation_alg, each list holds one entry per title tile, appended together
        /// in Activate, so index i means the same tile in every list.
        /// </summary>
        List<Rectangle> title_source;
        List<Rectangle> title_dest;
        /// <summary>
        /// Unanimated destination of each tile, used as the bounds and the reset value for the
        /// width-squeeze animation.
        /// </summary>
        List<Rectangle> title_dest_orig;
        List<SpriteEffects> title_sprite_effect;

        List<Texture2D> title_textures;
        List<int> title_textures_color;
        List<int> elapsed_color_time;
        List<float> elapsed_color_limit;
        List<int> elapsed_color_step;
        List<int> rotation_state;
        List<int> animation_alg;

        Random generator;

        RenderTarget2D render_target;
        Rectangle title_rect;
        float title_alpha;
        float title_alpha1;
        float timer;

        /// <summary>
        /// Keeps the current value when passed null.
        /// </summary>
        public static void SetGameMain(TowerWars.GameMain _game)
        {
            if (_game != null)
                game = _game;
        }


        /// <summary>
        /// Constructor sets up the menu's appearance.
        /// </summary>
        public PhoneMainMenuScreen()
            : base("main menu")
        {
            DrawBackground = true;

            DrawButtonStripes = true;

            ShowExitButton = false;
        }

        public override void Activate(bool instancePreserved)
        {
            // A preserved instance already holds its buttons and tile lists, so rebuilding would
            // duplicate them.
            if (instancePreserved)
                return;

            base.Activate(instancePreserved);

            SetScreenSize();

            spriteBatch = ScreenManager.SpriteBatch;

            // Vertical offset factor for the title. A screen 800 high gives 1, so the title starts
            // at y 110, and 480 gives 0 and y 55.
            float multiplier = (CurrScreenSize.Y - 480) / 320;

            Vector2 TextShift = new Vector2(0, -3);
            Vector2 graphic_shift = new Vector2(-9 - 4, -10 - 1);

            // Each button takes normal, pressed and selection source rectangles from the menu
            // atlas; buttons come in green, yellow and red pairs.
            Rectangle ss = ScreenManager.MenuTexure.SourceRectangle("MenubuttonGreen");
            Rectangle ps = ScreenManager.MenuTexure.SourceRectangle("MenubuttonGreen_pressed");
            Rectangle gs = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionGreen");

            ImageButton btn;
            btn = new ImageButton(ScreenManager, "play", ss, ps, gs);
            btn.Tapped += new EventHandler<EventArgs>(playButton_Tapped);
            btn.FillColor = Color.White;
            btn.TextShift = TextShift;
            btn.GraphicActiveShift = graphic_shift;
            btn.DrawText = true;
            MenuButtons.Add(btn);
            

            ss = ScreenManager.MenuTexure.SourceRectangle("MenubuttonGreen");
            ps = ScreenManager.MenuTexure.SourceRectangle("MenubuttonGreen_pressed");
            gs = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionGreen");

            btn = new ImageButton(ScreenManager, "armory", ss, ps, gs);
            btn.Tapped += new EventHandler<EventArgs>(store_button_tapped);
            btn.FillColor = Color.White;
            btn.TextShift = TextShift;
            btn.GraphicActiveShift = graphic_shift;
            btn.DrawText = true;
            MenuButtons.Add(btn);

            ss = ScreenManager.MenuTexure.SourceRectangle("MenubuttonYellow");
            ps = ScreenManager.MenuTexure.SourceRectangle("MenubuttonYellow_pressed");
            gs = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionYellow");

            btn = new ImageButton(ScreenManager, "Settings", ss, ps, gs);
            btn.Tapped += new EventHandler<EventArgs>(SettingsButton_Tapped);
            btn.FillColor = Color.White;
            btn.TextShift = TextShift;
            btn.GraphicActiveShift = graphic_shift;
            btn.DrawText = true;
            MenuButtons.Add(btn);

            ss = ScreenManager.MenuTexure.SourceRectangle("MenubuttonYellow");
            ps = ScreenManager.MenuTexure.SourceRectangle("MenubuttonYellow_pressed");
            gs = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionYellow");

            btn = new ImageButton(ScreenManager, "Leaderboard", ss, ps, gs);
            btn.Tapped += new EventHandler<EventArgs>(SubmitHightScore_Tapped);
            btn.FillColor = Color.White;
            btn.TextShift = TextShift;
            btn.GraphicActiveShift = graphic_shift;
            btn.DrawText = true;
            MenuButtons.Add(btn);


            ss = ScreenManager.MenuTexure.SourceRectangle("MenubuttonRed");
            ps = ScreenManager.MenuTexure.SourceRectangle("MenubuttonRed_pressed");
            gs = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionRed");

            btn = new ImageButton(ScreenManager, "Controls", ss, ps, gs);
            btn.Tapped += new EventHandler<EventArgs>(HowToPly_Tapped);
            btn.FillColor = Color.White;
            btn.TextShift = TextShift;
            btn.GraphicActiveShift = graphic_shift;
            btn.DrawText = true;
            MenuButtons.Add(btn);

            ss = ScreenManager.MenuTexure.SourceRectangle("MenubuttonRed");
            ps = ScreenManager.MenuTexure.SourceRectangle("MenubuttonRed_pressed");
            gs = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionRed");

            btn = new ImageButton(ScreenManager, "Contact us", ss, ps, gs);
            btn.Tapped += new EventHandler<EventArgs>(AboutButton_Tapped);
            btn.FillColor = Color.White;
            btn.TextShift = TextShift;
            btn.GraphicActiveShift = graphic_shift;
            btn.DrawText = true;
            MenuButtons.Add(btn);

            main_title_texture = ScreenManager.MenuTexure.SourceRectangle("TowerInvadersInside");
            main_title_contour_texture = ScreenManager.MenuTexure.SourceRectangle("TowerInvadersContour");

            base.Activate(instancePreserved);

            // The total score is read only here, so a change while this screen stays active is not
            // shown until it is activated again.
            hiscore = "total score: " + Main.Managers.ScoreManager.TotalScore();
            
            right_shift = (int)CurrScreenSize.X - 10 - (int)menu_title.MeasureString(hiscore).X;
            generator = new Random();
            title_textures = new List<Texture2D>();
            title_textures_color = new List<int>();
            elapsed_color_time = new List<int>();
            elapsed_color_limit = new List<float>();
            elapsed_color_step = new List<int>();

            // Scale that stretches the title region to the full screen width, e.g. 480 wide over a
            // 240-wide region gives 2.
            title_scale = CurrScreenSize.X / (float)main_title_texture.Width;
            title_start_pos = new Vector2((CurrScreenSize.X - main_title_texture.Width * title_scale) / 2, multiplier * 55 + 55);

            int x, y;
            x = 0; y = (int)title_start_pos.Y;
            int tx, ty;
            tx = xstep; ty = ystep;
            int dx;
            int dy;
            dx = (int)(xstep * title_scale);
            dy = (int)(ystep * title_scale);

            title_source = new List<Rectangle>();
            title_dest = new List<Rectangle>();
            title_dest_orig = new List<Rectangle>();
            title_sprite_effect = new List<SpriteEffects>();

            total_dest_width1 = 0;

            // Sums the truncated scaled width of every column. With scale 1.3 and a 100-wide
            // region, six 16 columns give 20 each and the last 4 gives 5, so 125 instead of 130.
            // The next line centres on this real total.
            for (int xi = 0; xi < main_title_texture.Width; xi += xstep)
            {
                tx = xstep;

                if ((main_title_texture.Width - xi) < xstep)
                {
                    tx = main_title_texture.Width - xi;
                }

                dx = (int)(tx * title_scale);
                total_dest_width1 += dx;
            }

            title_start_pos = new Vector2((CurrScreenSize.X - total_dest_width1) / 2, multiplier * 55 + 55);
            x = 0; y = (int)title_start_pos.Y;
            tx = xstep; ty = ystep;
            dx = (int)(xstep * title_scale);
            dy = (int)(ystep * title_scale);

            rotation_state = new List<int>();
            animation_alg = new List<int>();

            total_dest_height1 = 0;

            // Builds the tiles row by row. The local x accumulates the source y offset and y the
            // destination y; dy changes only for a shorter last row.
            for (int yi = 0; yi < main_title_texture.Height; yi += ystep)
            {
                ty = ystep;

                if ((main_title_texture.Height - yi) < ystep)
                {
                    ty = main_title_texture.Height - yi;
                    dy = (int)(ty * title_scale);
                }

                total_dest_width1 = 0;

                for (int xi = 0; xi < main_title_texture.Width; xi += xstep)
                {
                    int x1, x2, y1, y2;

                    // Each row's first tile starts at source x 0 and the centred start position.
                    // Later tiles begin at the right edge of the previous tile in both lists, so
                    // destinations stay contiguous despite truncated widths.
                    if (xi == 0)
                    {
                        x1 = 0;
                        x2 = (int)title_start_pos.X;
                    }
                    else
                    {
                        x1 = title_source[title_source.Count - 1].X + title_source[title_source.Count - 1].Width;

                        x2 = title_dest[title_dest.Count - 1].X + title_dest[title_source.Count - 1].Width;
                    }

                    y1 = x;
                    y2 = y;

                    tx = xstep;

                    if ((main_title_texture.Width - xi) < xstep)
                    {
                        tx = main_title_texture.Width - xi;
                    }

                    dx = (int)(tx * title_scale);

                    // Source rectangles are relative to the title region; Draw adds the region
                    // origin.
                    Rectangle srs = new Rectangle(x1, y1, tx, ty);
                    Rectangle dst = new Rectangle(x2, y2, dx, dy);
                    title_source.Add(srs);
                    title_dest.Add(dst);
                    title_dest_orig.Add(dst);


                    // Starting alpha 1–24, interval 100–4999 ms and step 1–74. Random.Next(0, 1)
                    // returns 0, so each tile starts on the alpha path.
                    title_textures_color.Add(generator.Next(1, 25));
                    elapsed_color_time.Add(0);
                    elapsed_color_limit.Add(generator.Next(100, 5000));
                    elapsed_color_step.Add(generator.Next(1, 75));
                    rotation_state.Add(-1);
                    animation_alg.Add(generator.Next(0, 1));


                    title_sprite_effect.Add(SpriteEffects.None);

                    total_dest_width1 += dx;
                }

                x += ty;
                y += dy;

                total_dest_height1 += dy;
            }

            // Bounds of all tiles, with the width taken from the last row's sum; the contour
            // overlay is drawn into it.
            title_rect = new Rectangle((int)title_start_pos.X, (int)title_start_pos.Y, total_dest_width1, total_dest_height1);

            // Left offset that centres the trial text across the full screen.
            trial_version_text_offset = (FullScreen.Width - menu_title.MeasureString(trial_version_text).X) / 2;
        }

        void playButton_Tapped(object sender, EventArgs e)
        {
            // The button-motion fields are set before the loading screen replaces this menu.
            // TransitionX2 gets one slot per button, and the first is placed button count times
            // button width past the right edge, e.g. 480 + 6 × 100 = 1080.
            ButtonsSpeed = 0.03f;
            ButtonMotionDirection = 1;
            TransitionX2 = new float[MenuButtons.Count];
            TransitionX2[0] = CurrScreenSize.X + (((MenuButtons.Count + 1 - 1) * ButtonWidth));

            LoadingScreen.Load(ScreenManager, false, PlayerIndex.One, new SelectLevelScreen());
        }

        /// <summary>
        /// Each of the overlay handlers clears the button's pressed state before pushing its
        /// screen, so the button is not left pressed when the menu is shown again.
        /// </summary>
        void store_button_tapped(object sender, EventArgs e)
        {
            ((ImageButton)sender).IsPressed = false;
            ShopScreen shop = new ShopScreen();
            ScreenManager.AddScreen(shop, ControllingPlayer);
        }

        void SettingsButton_Tapped(object sender, EventArgs e)
        {
            ((ImageButton)sender).IsPressed = false;
            SettingsScreen set = new SettingsScreen();
            ScreenManager.AddScreen(set, ControllingPlayer);
        }

        void AboutButton_Tapped(object sender, EventArgs e)
        {
            ((ImageButton)sender).IsPressed = false;
            AboutScreen about = new AboutScreen();
            ScreenManager.AddScreen(about, ControllingPlayer);
        }

        void HowToPly_Tapped(object sender, EventArgs e)
        {
            ((ImageButton)sender).IsPressed = false;
            TutorialScreen tutorial = new TutorialScreen();
            ScreenManager.AddScreen(tutorial, ControllingPlayer);
        }

        void SubmitHightScore_Tapped(object sender, EventArgs e)
        {
            ((ImageButton)sender).IsPressed = false;
            HiScoreScreen highscore = new HiScoreScreen();
            ScreenManager.AddScreen(highscore, ControllingPlayer);
        }

        /// <summary>
        /// Starts or stops the intro music to match the toggle, then saves the setting.
        /// </summary>
        void musicButton_Tapped(object sender, EventArgs e)
        {
            BooleanButton tmp = sender as BooleanButton;
            if (tmp.Value)
            {
                Main.Managers.MusicManager.PlayIntro();
            }
            else
            {
                Main.Managers.MusicManager.Stop();
            }
            Main.Managers.SettingsManager.MusicOn = tmp.Value;
            Main.Managers.SettingsManager.Save();
        }

        void exitButton_Tapped(object sender, EventArgs e)
        {
            OnCancel();
        }

        protected override void OnCancel()
        {
            // Backing out launches the home-screen intent rather than exiting, which moves the app
            // to the background.
            Android.Content.Intent startMain = new Android.Content.Intent(Android.Content.Intent.ActionMain);
            startMain.AddCategory(Android.Content.Intent.CategoryHome);
            Microsoft.Xna.Framework.Game.Activity.StartActivity(startMain);
        }

        /// <summary>
        /// Milliseconds since this screen started updating; used only to delay the intro music.
        /// </summary>
        int elapsed_time = 0;
        bool music_played = false;
        /// <summary>
        /// Updates the menu.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            elapsed_time += (int)gameTime.ElapsedGameTime.TotalMilliseconds;

            // The intro music starts once, on the first update after 100 ms.
            if ((elapsed_time > 100) && (!music_played))
            {
                Main.Managers.MusicManager.PlayIntro();
                music_played = true;
            }

            if (!input_selector_was_shown && Main.Managers.SettingsManager.FirstTime)
            {
                input_selector_was_shown = true;
                Main.Managers.SettingsManager.FirstTime = false;
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            // Adds a fifth of a second's worth per second, so the title fade reaches 1 after about
            // five seconds. At 2.5 s the timer is 0.5, giving title_alpha 0.125 and title_alpha1
            // 0.03125.
            timer += gameTime.ElapsedGameTime.Milliseconds / 5000.0f;

            title_alpha = Math.Min((float)Math.Pow(timer, 3), 1.0f);
            title_alpha1 = Math.Min((float)Math.Pow(timer, 5), 1.0f);


            for (int i = 0; i < title_textures_color.Count; i++)
            {
                elapsed_color_time[i] += (int)gameTime.ElapsedGameTime.TotalMilliseconds;

                // A tile animates once its elapsed time passes three times its limit. The limit is
                // then halved, e.g. 1000 ms fires after 3000 ms, then the next step needs 1500.
                if (elapsed_color_time[i] > elapsed_color_limit[i] * 3)
                {
                    elapsed_color_limit[i] /= 2;
                    if (animation_alg[i] == 0)
                        UpdateAlphaAnimation(i);
                    else
                        UpdateRotationAnimation(i);
                }
            }

            // Every frame also shrinks every limit by 1%, so tile animation keeps speeding up over
            // time.
            for (int i = 0; i < elapsed_color_limit.Count; i++)
            {
                elapsed_color_limit[i] /= 1.01f;
            }
        }

        /// <summary>
        /// Brightens a tile by its step and holds it at 255 once there. If the result is still
        /// below 30, e.g. alpha 10 plus step 5 gives 15, the tile gets new parameters but keeps its
        /// alpha.
        /// </summary>
        private void UpdateAlphaAnimation(int i)
        {
            elapsed_color_time[i] = 0;
            title_textures_color[i] += elapsed_color_step[i];
            if (title_textures_color[i] >= 255)
            {
                title_textures_color[i] = 255;
            }
            else if (title_textures_color[i] < 30)
            {
                GenerateNewAnimationParams(i);
            }

        }

        /// <summary>
        /// Narrows the tile by the step on each side, with X moving right. Once X reaches the
        /// original centre the step is negated and the tile widens again; back at or before the
        /// original X it is restored exactly and re-randomised. Width 24 with step 1 reaches width
        /// 0 after 12 ticks.
        /// </summary>
        private void UpdateRotationAnimation(int i)
        {
            elapsed_color_time[i] = 0;
            title_textures_color[i] += elapsed_color_step[i];
            title_dest[i] = new Rectangle(title_dest[i].X + elapsed_color_step[i], title_dest[i].Y, title_dest[i].Width - 2 * elapsed_color_step[i], title_dest[i].Height);

            if (title_dest[i].X >= title_dest_orig[i].X + title_dest_orig[i].Width / 2)
                elapsed_color_step[i] *= -1;
            else if (title_dest[i].X <= title_dest_orig[i].X)
            {
                title_dest[i] = title_dest_orig[i];
                GenerateNewAnimationParams(i);
            }
        }

        /// <summary>
        /// Alpha path: limit 30–90 in tens and step 5–20 in fives. Rotation path: limit 10–49, the
        /// tile fully opaque and step 1.
        /// </summary>
        private void GenerateNewAnimationParams(int i)
        {
            animation_alg[i] = generator.Next(0, 1);

            if (animation_alg[i] == 0)
            {
                elapsed_color_limit[i] = generator.Next(3, 10) * 10;
                elapsed_color_step[i] = generator.Next(1, 5) * 5;
                rotation_state[i] = -1;
            }
            else
            {
                elapsed_color_limit[i] = generator.Next(10, 50);
                title_textures_color[i] = 255;
                elapsed_color_step[i] = 1;
                rotation_state[i] = -1;
            }
        }

        /// <summary>
        /// Alternate pulse over caller-supplied lists, with the same index rule. It compares each
        /// elapsed time with that entry's step rather than its limit, and negates the step at 255
        /// so alpha bounces back down. Below 10 it picks a new alpha of 20–49 and a step of 5–14.
        /// </summary>
        protected void UpdateAnimation1(ref List<int> title_textures_color, ref List<int> title_textures_elapsed_time, ref List<int> title_textures_elapsed_time_limit, ref List<int> title_textures_time_step, GameTime game_time)
        {
            for (int i = 0; i < title_textures_color.Count; i++)
            {
                title_textures_elapsed_time[i] += (int)game_time.ElapsedGameTime.TotalMilliseconds;

                if (title_textures_elapsed_time[i] > title_textures_time_step[i])
                {
                    title_textures_elapsed_time[i] = 0;
                    title_textures_color[i] += title_textures_time_step[i];

                    if (title_textures_color[i] >= 255)
                    {
                        title_textures_time_step[i] *= -1;
                    }
                    else if (title_textures_color[i] < 10)
                    {
                        title_textures_elapsed_time_limit[i] = generator.Next(3, 8) * 10;
                        title_textures_color[i] = generator.Next(20, 50);
                        title_textures_time_step[i] = generator.Next(5, 15);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the background screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);            
            
            // Brightness follows the screen transition, from 0 when hidden to 255 when fully on.
            int alpha = (int)(255.0f * TransitionAlpha);
            Color color = new Color(alpha, alpha, alpha, 1);
            spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            // The score line slides down with the transition, from y = -TopTitleYOffset when
            // hidden to 28 pixels lower when fully on.
            spriteBatch.DrawString(menu_title, hiscore, new Vector2(right_shift, 28 * TransitionAlpha - TopTitleYOffset), Color.White, 0, Vector2.Zero, title_font_scale, 0, 0);

            for (int i = 0; i < title_source.Count; i++)
            {
                Rectangle sss = title_source[i];
                // Shift the region-relative tile source into atlas coordinates.
                sss.X += main_title_texture.X;
                sss.Y += main_title_texture.Y;
                // Each tile is drawn white, with its own alpha treated as non-premultiplied.
                spriteBatch.Draw(ScreenManager.MenuTexure.Texture, title_dest[i], sss, Color.FromNonPremultiplied(255,255,255,title_textures_color[i]), 0, 
                    Vector2.Zero, title_sprite_effect[i], 0);
            }

            Color tt = new Color(title_alpha * 255, title_alpha * 255, title_alpha * 255, title_alpha * 255);

            // The contour is drawn last, over the tiles, and fades in with title_alpha.
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, title_rect, main_title_contour_texture, color * title_alpha);
            spriteBatch.End();

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0 || PauseAlpha > 0)
            {
                // At full pause the darkening is 1 − TransitionAlpha moved 1/1.2 of the way toward
                // 1. With no pause it is just 1 − TransitionAlpha.
                float alpha1 = MathHelper.Lerp(1f - TransitionAlpha, 1f, PauseAlpha / 1.2f);

                ScreenManager.FadeBackBufferToBlack(alpha1);
            }
        }
    }
}
