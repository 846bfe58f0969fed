/*
 * Runs one level as a screen: Activate builds a Level from a level file and wires tutorial data
 * into its home_manager, Update advances the level while the screen is active and turns its
 * returned state into win or loss screens, and Draw renders the level in alternating blend-state
 * sprite batches. The score is a countdown, the time budget MaxTime minus elapsed milliseconds,
 * shown in whole seconds, and each used super attack cuts that budget. Pausing, from input or a
 * tap handler, pushes a pause screen carrying the elapsed seconds. Activate must run before Update
 * or Draw, which read GameLevel and tutorial_info.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using GameStateManagement;
using Main;
using Main.Managers;

namespace GameStateManagementSample
{
    internal class GameplayScreen : GameScreen
    {
        ContentManager content;
        GraphicsDevice graphic;
        SpriteBatch spriteBatch;
        SpriteFont font;
        Level GameLevel;  
        ButtonManager button_manager;

        List<Button> menuButtons = new List<Button>();

        /// <summary>
        /// Time budget in milliseconds that elapsed play time is subtracted from to get the score;
        /// Hard difficulty raises it to 999000 in the constructors, and super attacks lower it in
        /// Update.
        /// </summary>
        int MaxTime = 499000;
        int FileIndex;
        int Level;
        int score;
        TimeSpan elapsedTime = TimeSpan.Zero;
        /// <summary>
        /// Play time in milliseconds, advanced only while the level updates; passed as seconds with
        /// integer division, so 2999 ms becomes 2.
        /// </summary>
        int elapsed_time = 0;
        /// <summary>
        /// Milliseconds since the level reported a win or loss; the result screen waits until this
        /// passes 1500.
        /// </summary>
        int elapsed_time_end_game = 0;
        /// <summary>
        /// Dimming amount from 0 to 1, stepped by 1/32 per update toward 1 while covered and toward
        /// 0 otherwise, so a full fade takes 32 updates.
        /// </summary>
        float pauseAlpha;

        Info info;
        TutorialInfo tutorial_info;

        InputAction pauseAction;
        float k = 1f;

        /// <summary>
        /// Draw calls counted over each second; Update copies frameCounter into frameRate once a
        /// second has passed.
        /// </summary>
        int frameRate = 0;
        int frameCounter = 0;

        bool pause_was_pressed = false;

        Point ScreenSize;

        bool coveredByOtherScreen;
        bool coveredByOtherScreen_old;
        /// <summary>
        /// Milliseconds the screen has been covered, restarted at zero on the update where coverage
        /// begins.
        /// </summary>
        int coveredByOtherScreen_timer;
        bool update_tutorial_screen;

        public GameplayScreen(int level)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // Start, Back, B, BigButton or Escape pauses; the final true makes it fire on a fresh
            // press rather than on every frame the button is held.
            pauseAction = new InputAction(
                new Buttons[] { Buttons.Start, Buttons.Back, Buttons.B, Buttons.BigButton },
                new Keys[] { Keys.Escape },
                true);

            EnabledGestures = GestureType.Tap | GestureType.DragComplete;

            Level = level;
            // Level number and level file index are the same here; the second constructor lets
            // them differ.
            FileIndex = level;
            if (SettingsManager.DifficultyLevel == Difficulty.Hard)
                MaxTime += 500000;
        }

        public GameplayScreen(int level, int file_to_load)
        {
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            pauseAction = new InputAction(
                new Buttons[] { Buttons.Start, Buttons.Back, Buttons.B, Buttons.BigButton },
                new Keys[] { Keys.Escape },
                true);

            EnabledGestures = GestureType.Tap | GestureType.DragComplete;

            Level = level;
            // Loads file_to_load while Level stays the number used for intros, tutorial circles
            // and saved scores.
            FileIndex = file_to_load;
            if (SettingsManager.DifficultyLevel == Difficulty.Hard)
                MaxTime += 500000;
        }

        void pausebt_tapped(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new PhonePauseScreen(content, Level, elapsed_time / 1000), ControllingPlayer);
        }
        void upgradebt_tapped(object sender, EventArgs e)
        {
            ScreenManager.AddScreen(new MyScreens.UpgradeScreen(GameLevel.home_manager), ControllingPlayer);
        }

        public override void Activate(bool instancePreserved)
        {
            // Setup runs only for a fresh instance; a preserved instance keeps its loaded level
            // and timers.
            if (!instancePreserved)
            {
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services, "Content");

                graphic = ScreenManager.GraphicsDevice;
                spriteBatch = ScreenManager.SpriteBatch;
                font = ScreenManager.CourierFont;

                ScreenSize = new Point((int)SettingsManager.ScreenSize.X, (int)SettingsManager.ScreenSize.Y);
                // Scale factor from screen width: 480 wide gives 0, 800 wide gives 1.
                k = (ScreenSize.X - 480f) / 320f;

                this.elapsed_time = 0;

                TutorialInfo.LoadContent(content, ScreenManager.OUYAGAMEPADTexure, SettingsManager.ScreenSize);

                GameLevel = new Level(content, graphic, ScreenManager._contentManagerSpriteSheet, this.ScreenManager);
                this.button_manager = GameLevel.GetButtonManager();
                // Load must come before the tutorial circles below, which read Towers positions
                // from the loaded level.
                GameLevel.Load(FileIndex, Level);

                tutorial_info = new TutorialInfo(Level);
                GameLevel.home_manager.TutorialInfo = tutorial_info;
                GameLevel.home_manager.SetGamepadParams(Level);

                PelroVio.PrimitiveUtil.EnsureInitialization(this.graphic);

                // Resets the game clock after loading so the load time does not arrive as one huge
                // frame delta in the next Update.
                ScreenManager.Game.ResetElapsedTime();   

                #region Adding Circles
                // Tutorial glow positions per level; level 2 indexes Towers[0] to Towers[3], so
                // its level file needs at least four towers.
                if (Level == 1)
                {
                    GameLevel.home_manager.TutorialInfo.glow_pos.Add(GameLevel.home_manager.Towers[0].Position + new Vector2(5, 35));
                    GameLevel.home_manager.TutorialInfo.glow_pos.Add(GameLevel.home_manager.Towers[1].Position + new Vector2(5, 35));
                }
                else if (Level == 2)
                {
                    GameLevel.home_manager.TutorialInfo.glow_pos.Add(GameLevel.home_manager.Towers[0].Position + new Vector2(5, 35));
                    GameLevel.home_manager.TutorialInfo.glow_pos.Add(GameLevel.home_manager.Towers[3].Center);
                    GameLevel.home_manager.TutorialInfo.glow_pos.Add(GameLevel.home_manager.Towers[1].Center);
                    GameLevel.home_manager.TutorialInfo.glow_pos.Add(GameLevel.home_manager.Towers[2].Position + new Vector2(5, 35));
                }
                else if (Level == 3)
                {
                    // Level 3 marks a screen point 150 pixels below the center instead of a tower.
                    GameLevel.home_manager.TutorialInfo.glow_pos.Add(new Vector2(ScreenSize.X / 2, ScreenSize.Y / 2 + 150));
                }
                #endregion

                MusicManager.PlaySoundTrack(SettingsManager.IsCurrentLevelTutorial);
            }
        }

        public override void Deactivate()
        {       
            base.Deactivate();
        }

        public override void Unload()
        {
            // Releases the assets loaded through this screen's own ContentManager.
            content.Unload();
        }

        /// <summary>
        /// Set true at the end of the first Update, so intro messages are tried only once and
        /// tutorial updates start from the second Update.
        /// </summary>
        bool IntroWasShowen;

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                           bool coveredByOtherScreen)
        {
            // The field keeps the coverage for Draw; the parameter itself is cleared later in this
            // method.
            this.coveredByOtherScreen = coveredByOtherScreen;
            if (coveredByOtherScreen && !coveredByOtherScreen_old)
                coveredByOtherScreen_timer = 0;
            if (coveredByOtherScreen)
                coveredByOtherScreen_timer += (int)gameTime.ElapsedGameTime.TotalMilliseconds;

            // Passes false for coverage so the base transition logic treats this screen as
            // uncovered; dimming is handled with pauseAlpha instead.
            base.Update(gameTime, otherScreenHasFocus, false);

            // Levels below 1 are treated as level 1.
            Level = Math.Max(Level, 1);

            if (!coveredByOtherScreen && IntroWasShowen)
                this.tutorial_info.Update(gameTime);

            #region Showing Intro Messages
            // Only levels 1, 2, 3, 8, 17, 25, 33 and 41 get an intro message, pushed on top of
            // this screen.
            if (Level == 1 && !IntroWasShowen)
            {
                IntroWasShowen = true;
                ScreenManager.AddScreen(new MyScreens.GameMessage(MyScreens.GameMessageType.Goal), ControllingPlayer);
            }
            else if (Level == 2 && !IntroWasShowen)
            {
                IntroWasShowen = true;
                ScreenManager.AddScreen(new MyScreens.GameMessage(MyScreens.GameMessageType.MTower), ControllingPlayer);
            }
            else if (Level == 3 && !IntroWasShowen)
            {
                IntroWasShowen = true;
                ScreenManager.AddScreen(new MyScreens.GameMessage(MyScreens.GameMessageType.FTower), ControllingPlayer);
            }

            else if (Level == 8 && !IntroWasShowen)
            {
                IntroWasShowen = true;
                ScreenManager.AddScreen(new MyScreens.GameMessage(MyScreens.GameMessageType.DTower), ControllingPlayer);
            }

            else if (Level == 17 && !IntroWasShowen)
            {
                IntroWasShowen = true;
                ScreenManager.AddScreen(new MyScreens.GameMessage(MyScreens.GameMessageType.GravityField), ControllingPlayer);
            }
            else if (Level == 25 && !IntroWasShowen)
            {
                IntroWasShowen = true;
                ScreenManager.AddScreen(new MyScreens.GameMessage(MyScreens.GameMessageType.BlackHole), ControllingPlayer);
            }
            else if (Level == 33 && !IntroWasShowen)
            {
                IntroWasShowen = true;
                ScreenManager.AddScreen(new MyScreens.GameMessage(MyScreens.GameMessageType.Quasar), ControllingPlayer);
            }
            else if (Level == 41 && !IntroWasShowen)
            {
                IntroWasShowen = true;
                ScreenManager.AddScreen(new MyScreens.GameMessage(MyScreens.GameMessageType.DeathStar), ControllingPlayer);
            }

            #endregion

            #region Dimming
            if (coveredByOtherScreen)
                this.pauseAlpha = Math.Min(this.pauseAlpha + 1f / 32, 1);
            else
                this.pauseAlpha = Math.Max(this.pauseAlpha - 1f / 32, 0);
            #endregion

            elapsedTime += gameTime.ElapsedGameTime;

            // Once more than a second has accumulated, the draw count becomes the shown frame rate
            // and one second is subtracted, keeping the remainder.
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                elapsedTime -= TimeSpan.FromSeconds(1);
                this.frameRate = this.frameCounter;
                this.frameCounter = 0;
            }

            // Consumes one super attack per frame, each cutting 100000 ms: with MaxTime 499000 and
            // two used, it drops to 399000 then 299000; at 100000 or less the budget goes to 0 and
            // the remaining count is cleared.
            if (GameLevel.home_manager.UsedSuperAttacks > 0)
            {
                if (MaxTime > 100000)
                {
                    GameLevel.home_manager.UsedSuperAttacks--;
                    MaxTime -= 100000;
                }
                else
                {
                    GameLevel.home_manager.UsedSuperAttacks = 0;
                    MaxTime = 0;
                }
            }

            // continue_update keeps the level running while the screen is not active, with the
            // score frozen at its last value.
            if (IsActive || continue_update)
            {
                if(!continue_update)
                    score = (int)Math.Floor(Math.Max(0f, (float)(MaxTime - elapsed_time)) / 1000);

                TimeSpan elapsed = gameTime.ElapsedGameTime;
                TimeSpan total = gameTime.TotalGameTime;

                GameTime new_game_time = new GameTime(total, elapsed);

                elapsed_time += (int)new_game_time.ElapsedGameTime.TotalMilliseconds;
                int game_state = 0;

                // The result drives HandleGameState: 0 keeps playing, 1 is a win and 2 is a loss.
                game_state = GameLevel.Update(new_game_time, gameTime);

                HandleGameState(game_state, gameTime);
            }

            // The info popup updates even when the screen is not active and is dropped once it is
            // no longer Active.
            if (info != null)
            {
                info.Update(gameTime);
                if (!info.Active)
                    info = null;
            }

            // Remembers coverage so the timer restarts only on the change from uncovered to
            // covered.
            coveredByOtherScreen_old = coveredByOtherScreen;
            coveredByOtherScreen = false;

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            IntroWasShowen = true;
        }

        bool continue_update = false;

        /// <summary>
        /// Turns the level state into an end screen after a 1500 ms delay, saving scores first.
        /// </summary>
        private void HandleGameState(int game_state, GameTime gameTime)
        {
            if (game_state == 0)
                return;
            else if (game_state == 1)
            {
                elapsed_time_end_game += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (elapsed_time_end_game > 1500)
                {
                    // Finishing the last level shows the final screen whether or not
                    // continue_update is set.
                    if (Level == SettingsManager.TotalLevelsNumber)
                    {
                        bool newscore = false;

                        // UpdateScore's result tells the end screen whether a new score was set;
                        // the score and whole seconds are saved before the screen opens.
                        if (ScoreManager.UpdateScore(Level, score, elapsed_time / 1000))
                            newscore = true;

                        ScoreManager.Save();
                        ScreenManager.AddScreen(new MyScreens.FinalScreen(newscore), ControllingPlayer);
                    }
                    else if (!continue_update)
                    {                  
                        bool newscore = false;
                        if (ScoreManager.UpdateScore(Level, score, elapsed_time / 1000))
                            newscore = true;
                        ScoreManager.Save();
                        ScreenManager.AddScreen(new MyScreens.WinScreen(Level, newscore, this.GameLevel.UsedSuperAttacks), ControllingPlayer);
                    }
                }
            }
            else if (game_state == 2)
            {
                elapsed_time_end_game += (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (elapsed_time_end_game > 1500 && !continue_update)
                {
                    // A loss records only the level and elapsed seconds.
                    ScoreManager.UpdateLost(Level, elapsed_time / 1000);
                    ScoreManager.Save();
                    ScreenManager.AddScreen(new MyScreens.LooseScreen(), ControllingPlayer);
                }
            }
        }

        /// <summary>
        /// Counts a frame for the rate in Update, then draws back to front: background and
        /// tutorial, two rounds of additive then non-premultiplied layers under Camera.Transform,
        /// the HUD in the last batch, tutorial overlays, and the info popup.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            frameCounter++;

            string fps = string.Format("fps:{0:00} {1}x{2}", frameRate, ScreenSize.X, ScreenSize.Y, GameLevel.home_manager.TimeD1.TotalMilliseconds, GameLevel.weapon_manager.MaxProjectileNumber, GameLevel.weapon_manager.particle_manager.MaxParticlesNum);

            #region Draw Game

            #region BackGround             
            GameLevel.DrawBackground(graphic, spriteBatch, coveredByOtherScreen);

            
            tutorial_info.Draw(spriteBatch, TransitionAlpha);
       
            #endregion

            // Additive and non-premultiplied layers alternate, each in its own batch because a
            // batch uses one blend state.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, Camera.Transform);
            GameLevel.DrawAdditive1(graphic, spriteBatch);
            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, Camera.Transform);
            GameLevel.DrawNorm1(graphic, spriteBatch);
            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, Camera.Transform);
            GameLevel.DrawAdditive2(graphic, spriteBatch);
            spriteBatch.End();
          
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, Camera.Transform); 
            GameLevel.DrawNorm2(graphic, spriteBatch);
           
            #region Score

            // The HUD shares the last camera batch, so Camera.Transform applies to it too.
            GameLevel.DrawPanel(graphic, spriteBatch);
            GameLevel.DrawScore(spriteBatch, score);
            GameLevel.DrawLevel(spriteBatch, Level);

            foreach (var button in menuButtons)
                button.Draw(spriteBatch, GameLevel.SpriteSheetNormal2);

            GameLevel.DrawEnergy(graphic, spriteBatch);
            #endregion

            spriteBatch.End();
            
            #endregion

            tutorial_info.DrawTop(spriteBatch, TransitionAlpha);

            #region Draw Costs
            if (info != null) 
            {
                // No transform is given here, so the info popup is drawn in screen coordinates.
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);
                info.Draw(spriteBatch);
                spriteBatch.End();
            }
            #endregion
        }

        /// <summary>
        /// Draws data as vertical bars from the baseline StartPos.Y, stepping gr_width per bar,
        /// each gr_width1 wide: a value of 3 at StartPos (10,100) gives a 4-pixel bar from y 97 to
        /// 100; negative values hang below the baseline, and the +1 keeps zero visible as a 1-pixel
        /// bar.
        /// </summary>
        void DrawGrpahic(SpriteBatch spriteBatch, Vector2 StartPos, List<float> data, Rectangle pixel, Texture2D texture, Color cl, int gr_width, int gr_width1)
        {
            for (int i = 0; i < data.Count; i++)
            {
                Vector2 crr = new Vector2(i * gr_width, -(float)data[i]);
                Rectangle texture_frame;
                
                if (data[i] >= 0f) 
                    texture_frame = new Rectangle((int)StartPos.X + i * gr_width, (int)StartPos.Y - (int)data[i], gr_width1, (int)data[i] + 1);
                else
                    texture_frame = new Rectangle((int)StartPos.X + i * gr_width, (int)StartPos.Y, gr_width1, (int)Math.Abs(data[i]) + 1);
                
                spriteBatch.Draw(texture, texture_frame, pixel, cl);
            }
        }

        /// <summary>
        /// Stretches texture_source from point1 to point2: the origin at the source's left middle
        /// is the pivot, x scale stretches it to the segment length and y scale sets the thickness;
        /// (0,0) to (3,4) gives length 5 at about 0.93 rad.
        /// </summary>
        void DrawLine(SpriteBatch batch, Rectangle texture_source, Texture2D texture, float width, Color color, Vector2 point1, Vector2 point2)
        {
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            float length = Vector2.Distance(point1, point2);

            batch.Draw(texture, point1, texture_source, color,
                       angle, new Vector2(0, texture_source.Height / 2f), new Vector2(length / texture_source.Width, width / texture_source.Height),
                       SpriteEffects.None, 0);
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex player;
            if (pauseAction.Evaluate(input, ControllingPlayer, out player))
            {
                ScreenManager.AddScreen(new PhonePauseScreen(content, Level, elapsed_time / 1000), ControllingPlayer);
            }
            // The level still receives input on the frame the pause screen is added.
            GameLevel.InputHandling(gameTime, input, ControllingPlayer);   
        }
    }
}
