/*
 * Shows the results after a level is completed. The constructor settles rewards and progress in
 * SettingsManager: coins for a new high score, unlocking the next level, and detecting the end of
 * the trial. It also picks the text lines to show. Activate builds the menu buttons and places the
 * title relative to the first button. Update plays the win music once, opens the trial prompt
 * once, pulses the highlighted title and counts the score across in steps of 15. Draw renders the
 * title, the score row and the coin reward. Any navigation button sets direction to 1, which
 * changes the shine from pulsing to fading and fades out the Info panel.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using GameStateManagementSample;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Content;
using Main;
using Main.Managers;

namespace MyScreens
{
    class WinScreen : PhoneMenuScreen
    {
        Rectangle title1;
        Rectangle coins_icon;
        Rectangle time_icon;
        Vector2 title_start_pos = new Vector2(0, 12);
        SpriteFont font1, font1_big;
        Vector2 title_pos;
        Vector2 title_center;
        Vector2 score_pos;
        Info info;
        int coins;
        string text_hiscore = "";

        bool new_high_score;
        string score_text;
        string score_text1;
        string score_text2;
        Vector2 text_score_size, text_score_size1;
        bool demo;
        int used_super_attacks_num;
        bool hard;
        int direction;

        /// <summary>
        /// Coins awarded for a new high score: 3 on normal difficulty, 5 on hard.
        /// </summary>
        int GEM_PRISE = 3;
        int GEM_PRISE_HARD = 5;

        static Random
            rnd = new Random();

        /// <summary>
        /// One of these lines is picked at random when no high score was set.
        /// </summary>
        static string[] text_hiscore_jokes = {
           "no high score no eneregy disks",
           "no money no honey"
        };

        public WinScreen(int LevelComplited, bool new_high_score, int used_super_attacks_num)
            : base("")
        {
            _tittle = "win";
            this.new_high_score = new_high_score;
            this.used_super_attacks_num = used_super_attacks_num;

            if (SettingsManager.DifficultyLevel == Difficulty.Hard) hard = true;
            StartY = 200;

            // Stays 0 unless a high score or a level unlock happened. Only a positive value looks
            // up an unlock message.
            int new_maxlevel = 0;
            if (new_high_score)
            {
                if (SettingsManager.DifficultyLevel == Difficulty.Hard)
                {
                    coins = GEM_PRISE_HARD;
                }
                else
                {
                    coins = GEM_PRISE;
                }

                SettingsManager.Coins += coins;
                new_maxlevel = SettingsManager.MaxLevel;
            }

            // Finishing the last demo level while the level pack is locked marks trial mode. Trial
            // mode hides Continue and shows the purchase prompt. Otherwise, finishing the current
            // highest level raises MaxLevel by one, but never past TotalLevelsNumber.
            if (LevelComplited == SettingsManager.TotalDemoLevelsNumber && SettingsManager.LevelPackLocked == true)
            {
                demo = true;
            }
            else if (LevelComplited == (SettingsManager.MaxLevel) && SettingsManager.MaxLevel < SettingsManager.TotalLevelsNumber)
            {
                SettingsManager.MaxLevel++;
                new_maxlevel = SettingsManager.MaxLevel;
            }


            if (new_maxlevel > 0)
            {

                string[] messages = SettingsManager.LevelUnlockMessage(new_maxlevel);


                // The Info panel is created only when the message array exists and its first line
                // is non-empty. Otherwise info stays null, and every later use checks for that.
                if (messages != null)
                    if (messages[0] != null)
                        if (messages[0].Length > 0)
                        {
                            info = new Info(messages);
                        }
            }
            score_text = "SCORE ";

            // score_text1 starts as the full score and score_text2 as zero. Update then moves
            // points from the first to the second.
            score_text1 = ScoreManager.LastUpdatedScore.ToString("000");
            score_text2 = "000";

            // Remaining points still to count. A score of 0 means the count never runs.
            time_left = ScoreManager.LastUpdatedScore;

            if (new_high_score == true)
            {
                text_hiscore = "You have gained";
            }
            else
                text_hiscore = text_hiscore_jokes[rnd.Next(0, text_hiscore_jokes.Length)];

            // Clearing menuCancel, together with the empty OnCancel, stops the back action from
            // leaving this screen.
            menuCancel = null; // cant back on win screen
        }

        public override void Activate(bool instancePreserved)
        {
            if (instancePreserved)
                return;

            DrawBackground = false;
            DrawStripes = false;
            DrawVerticalStripes = false;
            ShowExitButton = false;
            this.VertStripeAlpha = 0.9f;
            spriteBatch = ScreenManager.SpriteBatch;
            
            ScreenSize = SettingsManager.ScreenSize;
            font = ScreenManager.CourierFont;

            Vector2 ImageButtonTextShift = new Vector2(00, -3);
            Vector2 ImageButtonShift = new Vector2(-13, -11);

            Rectangle
                menuButtonGreen = ScreenManager.MenuTexure.SourceRectangle("MenubuttonGreen"),
                menuButtonGreenPressed = ScreenManager.MenuTexure.SourceRectangle("MenubuttonGreen_pressed"),
                menuButtonSelectionGreen = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionGreen");
            ImageButton
                playButton = new ImageButton(ScreenManager, "Continue", menuButtonGreen, menuButtonGreenPressed, menuButtonSelectionGreen);
            playButton.TextShift = ImageButtonTextShift;
            playButton.Tapped += new EventHandler<EventArgs>(nextButton_Tapped);
            playButton.FillColor = Color.White;
            playButton.GraphicActiveShift = ImageButtonShift;
            playButton.DrawText = true;

            // In trial mode Continue is not added, so Restart becomes MenuButtons[0]. The title
            // layout below then depends on Restart's position.
            if (!demo)
            {
                MenuButtons.Add(playButton);
            }


            menuButtonGreen = ScreenManager.MenuTexure.SourceRectangle("MenubuttonGreen");
            menuButtonGreenPressed = ScreenManager.MenuTexure.SourceRectangle("MenubuttonGreen_pressed");
            menuButtonSelectionGreen = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionGreen");
            playButton = new ImageButton(ScreenManager, "Restart", menuButtonGreen, menuButtonGreenPressed, menuButtonSelectionGreen);
            playButton.TextShift = ImageButtonTextShift;
            playButton.Tapped += new EventHandler<EventArgs>(restartButton_Tapped);
            playButton.FillColor = Color.White;
            playButton.GraphicActiveShift = ImageButtonShift;
            playButton.DrawText = true;
            MenuButtons.Add(playButton);


            Rectangle
                menuButtonPurple = ScreenManager.MenuTexure.SourceRectangle("MenubuttonYellow"),
                menuButtonYellowPressed = ScreenManager.MenuTexure.SourceRectangle("MenubuttonYellow_pressed"),
                menuButtonSelectionYellow = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionYellow");

            playButton = new ImageButton(ScreenManager, "share score", menuButtonPurple, menuButtonYellowPressed, menuButtonSelectionYellow);
            playButton.Tapped += new EventHandler<EventArgs>(share_button_tapped);
            playButton.FillColor = Color.White;
            playButton.TextShift = ImageButtonTextShift;
            playButton.GraphicActiveShift = ImageButtonShift;
            playButton.DrawText = true;

            menuButtonPurple = ScreenManager.MenuTexure.SourceRectangle("MenubuttonYellow");
            menuButtonYellowPressed = ScreenManager.MenuTexure.SourceRectangle("MenubuttonYellow_pressed");
            menuButtonSelectionYellow = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionYellow");

            playButton = new ImageButton(ScreenManager, "armory", menuButtonPurple, menuButtonYellowPressed, menuButtonSelectionYellow);
            playButton.Tapped += new EventHandler<EventArgs>(store_button_tapped);
            playButton.FillColor = Color.White;
            playButton.TextShift = ImageButtonTextShift;
            playButton.GraphicActiveShift = ImageButtonShift;
            playButton.DrawText = true;
            MenuButtons.Add(playButton);


            menuButtonGreen = ScreenManager.MenuTexure.SourceRectangle("MenubuttonRed");
            menuButtonGreenPressed = ScreenManager.MenuTexure.SourceRectangle("MenubuttonRed_pressed");
            menuButtonSelectionGreen = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionRed");
            playButton = new ImageButton(ScreenManager, "Levels", menuButtonGreen, menuButtonGreenPressed, menuButtonSelectionGreen);
            playButton.TextShift = ImageButtonTextShift;
            playButton.Tapped += new EventHandler<EventArgs>(levelsButton_Tapped);
            playButton.FillColor = Color.White;
            playButton.GraphicActiveShift = ImageButtonShift;
            playButton.DrawText = true;

            menuButtonGreen = ScreenManager.MenuTexure.SourceRectangle("MenubuttonRed");
            menuButtonGreenPressed = ScreenManager.MenuTexure.SourceRectangle("MenubuttonRed_pressed");
            menuButtonSelectionGreen = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionRed");
            playButton = new ImageButton(ScreenManager, "main menu", menuButtonGreen, menuButtonGreenPressed, menuButtonSelectionGreen);
            playButton.TextShift = ImageButtonTextShift;
            playButton.Tapped += new EventHandler<EventArgs>(exitButton_Tapped);
            playButton.FillColor = Color.White;
            playButton.GraphicActiveShift = ImageButtonShift;
            playButton.DrawText = true;
            MenuButtons.Add(playButton);
            

            font1 = ScreenManager.WinScreenTextFont;
            font1_big = ScreenManager.MainMenuButtonTextFont;

            title = ScreenManager.MenuTexure.SourceRectangle("MissionComplete");
            title1 = ScreenManager.MenuTexure.SourceRectangle("MissionCompleteHighlighted");

            time_icon = ScreenManager.MenuTexure.SourceRectangle("Time36");
            coins_icon = ScreenManager.MenuTexure.SourceRectangle("Coins");

            // title_pos is computed after base.Activate and uses MenuButtons[0].Position. The
            // title is centred horizontally, and its top sits halfway down the gap above the first
            // button minus 40 px. Example: button Y 300 and title height 100 give (300 − 100 − 40)
            // / 2 = 80.
            base.Activate(instancePreserved);

            title_pos = new Vector2((ScreenSize.X - title.Width) / 2, (MenuButtons[0].Position.Y - title.Height - 40) / 2);
            title_center = title_pos + new Vector2(title.Width / 2, title.Height / 2);

            // Width of a three-digit number, used as the fixed slot width for both score counters
            // in Draw.
            text_score_size1 = font1.MeasureString("000");

            StartY = title_pos.Y;

            Vector2 t_title_size = new Vector2(title.Width / 2f, title.Height / 2f);
            title_pos2 = title_center - t_title_size - new Vector2(0, 0);
        }

        /// <summary>
        /// Every navigation handler starts the button slide-out the same way. The first entry of
        /// TransitionX2 is the screen width plus one ButtonWidth per button. Example: width 800
        /// with 4 buttons of 200 gives 1600. The next level is CurrentLevel + 1.
        /// </summary>
        void nextButton_Tapped(object sender, EventArgs e)
        {
            ButtonsSpeed = 0.03f;
            ButtonMotionDirection = 1;
            TransitionX2 = new float[MenuButtons.Count];
            TransitionX2[0] = ScreenSize.X + (MenuButtons.Count + 1 - 1) * ButtonWidth;

            int level = SettingsManager.CurrentLevel;
            level = level + 1;

            LoadingScreen.Load(ScreenManager, true, PlayerIndex.One, new GameplayScreen(level));

            // direction = 1 switches Update from pulsing the shine to fading it out, and freezes
            // TransitionAlphaLim.
            direction = 1;

            if (info != null) info.StartFadeOut();
        }

        /// <summary>
        /// Reloads the same level through the loading screen, using the same slide-out and fade as
        /// Continue.
        /// </summary>
        void restartButton_Tapped(object sender, EventArgs e)
        {
            ButtonsSpeed = 0.03f;
            ButtonMotionDirection = 1;
            TransitionX2 = new float[MenuButtons.Count];
            TransitionX2[0] = ScreenSize.X + (MenuButtons.Count + 1 - 1) * ButtonWidth;

            int level = SettingsManager.CurrentLevel;

            LoadingScreen.Load(ScreenManager, true, PlayerIndex.One, new GameplayScreen(level));

            direction = 1;

            if(info!=null)
                info.StartFadeOut();
        }

        void share_button_tapped(object sender, EventArgs e)
        {
            ((ImageButton)sender).IsPressed = false;
        }

        /// <summary>
        /// Clears the pressed state by hand and pushes the shop on top, keeping this screen
        /// underneath.
        /// </summary>
        void store_button_tapped(object sender, EventArgs e)
        {
            ((ImageButton)sender).IsPressed = false;
            ShopScreen shop = new ShopScreen();
            ScreenManager.AddScreen(shop, ControllingPlayer);
        }

        void levelsButton_Tapped(object sender, EventArgs e)
        {
            ButtonsSpeed = 0.03f;

            ButtonMotionDirection = 1;
            TransitionX2 = new float[MenuButtons.Count];
            TransitionX2[0] = ScreenSize.X + (MenuButtons.Count + 1 - 1) * ButtonWidth;


            ContentManager content = new ContentManager(ScreenManager.Game.Services, "Content");

            LoadingScreen.Load(ScreenManager, true, PlayerIndex.One, new SelectLevelScreen());

            direction = 1;
            if(info!=null)
                info.StartFadeOut();
        }

        void exitButton_Tapped(object sender, EventArgs e)
        {
            ButtonsSpeed = 0.03f;

            ButtonMotionDirection = 1;
            TransitionX2 = new float[MenuButtons.Count];
            TransitionX2[0] = ScreenSize.X + (MenuButtons.Count + 1 - 1) * ButtonWidth;

            // Passes false and no controlling player, unlike the level and restart handlers.
            LoadingScreen.Load(ScreenManager, false, null, new PhoneMainMenuScreen());

            direction = 1;
            if(info!=null)
                info.StartFadeOut();
        }

        protected override void OnCancel()
        {
        }
        float TransitionAlpha1;
        Vector2 title_pos2;
        Vector2 ScreenSize;
        int update_shine;
        float shine_alpha;
        float shine_step = 0.05f;
        float TransitionAlphaLim;
        bool message_shown = false;
        bool show_rate_msg;
        bool show_rate_msg_was_shown = false;
        bool sound_played = false;
        int elapsed_time;
        int time_left;
        int current_score;
        int score_step = 15;
        float title_scale = 5;
        /// <summary>
        /// Runs the one-time side effects first, then the base transition, then the animations,
        /// which read TransitionAlpha after base.Update has changed it.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Milliseconds are accumulated. After more than 100 ms, statistics are submitted once
            // and the win music starts or all music stops. The sound_played flag keeps this to a
            // single time.
            elapsed_time += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (elapsed_time > 100 && !sound_played)
            {
                ScoreManager.SubmiteStatistic();

                if (SettingsManager.SoundOn)
                {
                    MusicManager.PlayWin();
                }
                else
                {
                    MusicManager.Stop();
                }
                sound_played = true;
            }

            // The trial prompt is added once. The message_shown flag stops a new screen being
            // pushed every frame.
            if (demo && !message_shown)
            {
                ScreenManager.AddScreen(new MessageScreen("You've just completed trial version", new string[] { "please purchase full game in armory to continue" }), ControllingPlayer);
                message_shown = true;
            }
            if (show_rate_msg && !show_rate_msg_was_shown)
            {
                ScreenManager.AddScreen(new RateUsMessageScreen("It seems like you enjoy playing", new string[] { "please rate the game" }), ControllingPlayer);
                show_rate_msg_was_shown = true;
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);


            // While no button has been tapped, TransitionAlpha1 follows TransitionAlpha and
            // TransitionAlphaLim records it. After a tap the limit is frozen, and TransitionAlpha1
            // mirrors later changes around it. Example: limit 1 and alpha 0.7 give 1.3.
            if (direction == 0)
            {
                TransitionAlpha1 = TransitionAlpha;
                TransitionAlphaLim = TransitionAlpha;
            }
            else
            {
                TransitionAlpha1 = TransitionAlphaLim + (TransitionAlphaLim - TransitionAlpha);
            }

            // update_shine turns on the first time the screen is fully transitioned in and is
            // never reset. It gates the shine, the score count and the visibility of the score
            // row.
            if (TransitionAlpha == 1)
                update_shine = 1;

            if (update_shine == 1)
            {
                // Before a tap, shine_alpha bounces between 0 and 1 in steps of 0.05, which is 20
                // updates each way, by flipping the step's sign at each end. After a tap it only
                // decreases by the step's size until it reaches 0.
                if (direction == 0)
                {
                    shine_alpha += shine_step;
                    if (shine_alpha >= 1)
                    {
                        shine_alpha = 1;
                        shine_step *= -1;
                    }

                    if (shine_alpha <= 0)
                    {
                        shine_alpha = 0;
                        shine_step *= -1;
                    }
                }
                else
                {
                    shine_alpha -= Math.Abs(shine_step);
                    if (shine_alpha <= 0)
                    {
                        shine_alpha = 0;
                    }
                }
            }

            if (info != null)
            {

                info.Update(gameTime);
                // The Info panel is dropped once it reports itself inactive, so it stops being
                // updated and drawn.
                if (info.Active == false)
                {
                    info = null;
                }
            }


            // Moves 15 points per update from the remaining count to the shown score. Example with
            // score 40: 15/25, then 30/10, then 45 overshoots, so current is set to 40 and
            // remaining to 0. The count then stops.
            if (time_left != 0 && update_shine == 1)
            {

                current_score += score_step;
                time_left = ScoreManager.LastUpdatedScore - current_score;

                if (time_left < 0)
                {
                    current_score -= score_step;
                    current_score = ScoreManager.LastUpdatedScore;
                    time_left = 0;
                }

                score_text1 = time_left.ToString("000");
                score_text2 = current_score.ToString("000");

            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Darkens what is behind to at most 85 % black, scaled by the transition.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 0.85f);

            base.Draw(gameTime);

            spriteBatch.Begin();



            Vector2 position, sz;




            int minus = 0;

            // title_scale is 5 only for the first Draw and is set to 1 afterwards. The first frame
            // draws the title five times larger around the same centre, and every later frame
            // draws it at its normal size.
            sz = new Vector2(title.Width * title_scale / 2, title.Height * title_scale / 2);
            position = title_center - sz - new Vector2(0, minus);
            title_pos = position;
            title_scale = 1;

            spriteBatch.Draw(ScreenManager.MenuTexure.Texture,
               new Rectangle((int)position.X, (int)position.Y, (int)sz.X * 2, (int)sz.Y * 2),
               title,
                Color.White * TransitionAlpha

                 );

            // The highlighted title is drawn over the plain one at the same rectangle. Its opacity
            // is the pulsing shine_alpha, so it stays hidden until update_shine is 1.
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture,
               new Rectangle((int)position.X, (int)position.Y, (int)sz.X * 2, (int)sz.Y * 2),
                title1,
                Color.White * TransitionAlpha * update_shine * shine_alpha
                );


            string text;
            Color color;
            color = Color.White;

            text = coins.ToString();

            Vector2 r;
               // Horizontal start of the score row. The formula subtracts the icon, both number
               // slots, the label, the coin icon and fixed gaps from the screen width and halves
               // the result. Vertically, the time icon is centred on the bottom edge of the title.
               r = new Vector2((ScreenSize.X - time_icon.Width - 5 - text_score_size1.X - 30 - text_score_size.X - 5 - text_score_size1.X - 30 - 28 - 10 - 15) / 2, title_pos2.Y + title.Height + (-1 * time_icon.Height / 2));
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture,
             r + new Vector2(0, 2),
            time_icon,
            Color.White * TransitionAlpha * update_shine
             );

            int delta_y = 24;
            
            // The score row runs left to right: time icon, remaining count, label, counted score,
            // coin icon, and awarded coins. Each item's x is the previous item's x plus its
            // measured width and a gap.
            score_pos = new Vector2(r.X + time_icon.Width + 5, title_pos2.Y + title.Height - delta_y);


            spriteBatch.DrawString(font1, score_text1, score_pos,
                 color * TransitionAlpha * update_shine);



            color = Color.White;
            // A new high score changes the label to "HIGH SCORE" and turns both the label and the
            // counted score red.
            if (new_high_score == true)
            {
                score_text = "HIGH SCORE";
                color = Color.Red;
            }
            text_score_size = font1.MeasureString(score_text);

            score_pos = new Vector2(score_pos.X + text_score_size1.X + 30, title_pos2.Y + title.Height - delta_y);
            spriteBatch.DrawString(font1, score_text, score_pos,
                color * TransitionAlpha * update_shine);


            score_pos = new Vector2(score_pos.X + text_score_size.X + 6, title_pos2.Y + title.Height - delta_y);
            spriteBatch.DrawString(font1, score_text2, score_pos,
                color * TransitionAlpha * update_shine);
          

            color = new Color(79, 244, 255, 255);
            Vector2 text_hiscore_size = font1.MeasureString(text_hiscore);
            text_hiscore_size = font1.MeasureString("000");

            // The coin icon's position uses the width of "000" as the slot, not the measured width
            // of text_hiscore. The icon is shifted down 12 px and drawn at a fixed 28×28.
            score_pos = new Vector2(score_pos.X + text_hiscore_size.X + 30, title_pos2.Y + title.Height - delta_y + 12);
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture,
                new Rectangle((int)score_pos.X, (int)score_pos.Y, 28, 28),
            coins_icon,
            Color.White * TransitionAlpha * update_shine
            );

            // The coins text starts after the coin icon's width scaled to the time icon's height,
            // plus 10 px.
            score_pos = new Vector2((score_pos.X + coins_icon.Width * (float)time_icon.Height / coins_icon.Height) + 10, title_pos2.Y + title.Height - delta_y);

            color = new Color(79, 244, 255, 255);
            spriteBatch.DrawString(font1, text, score_pos,
                color * TransitionAlpha * update_shine);

            if (info != null)
            {
                info.Draw(spriteBatch);
            }

            spriteBatch.End();
        }
    }
}
