/*
 * Builds and runs the in-game pause menu. Activate fills MenuButtons with resume, restart, music
 * and sound toggles, controls and main-menu entries, then passes control to the PhoneMenuScreen
 * base, which lays them out. Each tap goes to a handler: restart and main menu first record the
 * level and elapsed time with ScoreManager, then load a new screen through LoadingScreen. Resume
 * closes the pause screen instead. Every leaving path first writes the shared ButtonsSpeed,
 * ButtonMotionDirection and TransitionX2 fields to slide the buttons out. Update stores the
 * covered flag that Draw reads when darkening the screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using MyScreens;


namespace GameStateManagementSample
{ 
    class PhonePauseScreen : PhoneMenuScreen
    {
        Rectangle music_on;
        Rectangle music_off;
        Rectangle sound_on;
        Rectangle sound_off;

        /// <summary>
        /// Base title offset; Activate adds a width-dependent amount to its Y.
        /// </summary>
        Vector2 title_start_pos = new Vector2 (0, 12);
        Vector2 title_pos;

        Rectangle fullscreen;
        /// <summary>
        /// Read from settings in Activate and reused later to compute the slide-out start position.
        /// </summary>
        Vector2 screenSize;

        public override void Activate(bool instancePreserved)
        {
            // Buttons are added only on a fresh activation, so a preserved instance never gets a
            // second set of entries in MenuButtons.
            if (instancePreserved)
                return;
            DrawBackground = false;
            DrawVerticalStripes = false;
            ShowExitButton = false;
            VertStripeAlpha = 0.5f;

            screenSize = Main.Managers.SettingsManager.ScreenSize;
            fullscreen = new Rectangle(0, 0, (int)screenSize.X, (int)screenSize.Y);
            // Maps screen width onto a factor: 480 wide gives 0 and 800 wide gives 1.
            float scale = ((float)screenSize.X - 480) / 320;

            // Centres an 800-wide title horizontally; for an 800x480 screen scale is 1, so the
            // title sits at (0, 12 + 90) = (0, 102).
            title_pos = new Vector2((fullscreen.Width-800)/2, title_start_pos.Y + scale * 90);


            Vector2 textShift = new Vector2(0, 0);
            // Shared by the four text buttons; the two toggles use their own shift of (-3, 1).
            Vector2 graphicActiveShift = new Vector2(-13, -11);


            /////// Resume
            /// 
            Rectangle idleGraphicRect = ScreenManager.MenuTexure.SourceRectangle("MenubuttonGreen");
            Rectangle pressedGraphicRect = ScreenManager.MenuTexure.SourceRectangle("MenubuttonGreen_pressed");
            Rectangle backgroundGraphicRect = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionGreen");

            ImageButton resume = new ImageButton(ScreenManager, "resume", idleGraphicRect, pressedGraphicRect, backgroundGraphicRect);
            resume.Tapped += resumeButton_Tapped;
            resume.FillColor = Color.White;
            resume.GraphicActiveShift = graphicActiveShift;
            resume.DrawText = true;
            resume.TextShift = textShift;
            MenuButtons.Add(resume);

            /////// Restart

            idleGraphicRect = ScreenManager.MenuTexure.SourceRectangle("MenubuttonGreen");
            pressedGraphicRect = ScreenManager.MenuTexure.SourceRectangle("MenubuttonGreen_pressed");
            backgroundGraphicRect = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionGreen");

            ImageButton restart = new ImageButton(ScreenManager, "restart", idleGraphicRect, pressedGraphicRect, backgroundGraphicRect);
            restart.Tapped += restartButton_Tapped;
            restart.FillColor = Color.White;
            restart.GraphicActiveShift = graphicActiveShift;
            restart.DrawText = true;
            restart.TextShift = textShift;
            MenuButtons.Add(restart);


            /////// Music

            music_on = ScreenManager.MenuTexure.SourceRectangle("sound");
            music_off = ScreenManager.MenuTexure.SourceRectangle("sound");
            sound_on = ScreenManager.MenuTexure.SourceRectangle("sound");
            sound_off = ScreenManager.MenuTexure.SourceRectangle("sound");

            Rectangle background = ScreenManager.MenuTexure.SourceRectangle("MusicButtonsSelection");

            // The toggle starts from the saved MusicOn setting, so it shows the current state when
            // the menu opens.
            BooleanImageButton music = new BooleanImageButton("music", Main.Managers.SettingsManager.MusicOn, music_on, music_off, background);
            music.Alpha = 1f;
            music.FillColor = Color.White;
            music.Tapped += music_button_tapped;
            music.DrawText = true;
            music.GraphicActiveShift = new Vector2(-3, 1);

            MenuButtons.Add(music);


            BooleanImageButton sound = new BooleanImageButton("sound", Main.Managers.SettingsManager.SoundOn, sound_on, sound_off, background);
            sound.Alpha = 1f;
            sound.FillColor = Color.White;
            sound.Tapped += sound_button_tapped;
            // Only the sound toggle sets AsPreviousRow, which pairs it with the row of the music
            // toggle added just before.
            sound.AsPreviousRow = true;
            sound.DrawText = true;
            sound.GraphicActiveShift = new Vector2(-3, 1);

            MenuButtons.Add(sound);


            /////// How to play

            Rectangle idleGraphicRect1 = ScreenManager.MenuTexure.SourceRectangle("MenubuttonRed");
            Rectangle pressedGraphicRect1 = ScreenManager.MenuTexure.SourceRectangle("MenubuttonRed_pressed");
            Rectangle backgroundGraphicRect1 = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionRed");

            ImageButton HowToPlay = new ImageButton(ScreenManager, "controls", idleGraphicRect1, pressedGraphicRect1, backgroundGraphicRect1);
            HowToPlay.Tapped += HowToPlay_Tapped;
            HowToPlay.FillColor = Color.White;
            HowToPlay.GraphicActiveShift = graphicActiveShift;
            HowToPlay.DrawText = true;
            MenuButtons.Add(HowToPlay);


            // Exit button

            idleGraphicRect = ScreenManager.MenuTexure.SourceRectangle("MenubuttonRed");
            pressedGraphicRect = ScreenManager.MenuTexure.SourceRectangle("MenubuttonRed_pressed");
            backgroundGraphicRect = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionRed");

            ImageButton exit = new ImageButton(ScreenManager, "main menu", idleGraphicRect, pressedGraphicRect, backgroundGraphicRect);
            exit.Tapped += exitButton_Tapped;
            exit.FillColor = Color.White;
            exit.GraphicActiveShift = graphicActiveShift;
            exit.DrawText = true;
            exit.TextShift = textShift;
            MenuButtons.Add(exit);



            // RowsNum and ActivateSM are set before base.Activate, which runs last so it sees
            // every button already in MenuButtons.
            RowsNum = 6;
            ActivateSM = false;

            base.Activate(instancePreserved);
        }
        /// <summary>
        /// Level number and play time handed in by the caller; they are reported to ScoreManager
        /// only when leaving by restart or main menu, not by resume.
        /// </summary>
        int elapsed_time;
        int level;


        public PhonePauseScreen(ContentManager _content, int level, int elapsed_time)
            : base("Pause")
        {
            this.level = level;
            this.elapsed_time = elapsed_time;
            // Vertical start of the button column, consumed by the base menu layout.
            StartY = 120;

            // Left inputs count as up and right inputs as down, so a horizontal stick or pad also
            // moves through the list; keyboard uses only the Up and Down arrows.
            menuUp = new InputAction(
                new Buttons[] { Buttons.DPadUp, Buttons.LeftThumbstickUp, Buttons.DPadLeft, Buttons.LeftThumbstickLeft },
                new Keys[] { Keys.Up },
                true);

            menuDown = new InputAction(
                new Buttons[] { Buttons.DPadDown, Buttons.LeftThumbstickDown, Buttons.DPadRight, Buttons.LeftThumbstickRight },
                new Keys[] { Keys.Down },
                true);
            // No cancel input is bound here.
            menuCancel = null;
        }

        void resumeButton_Tapped(object sender, EventArgs e)
        {
            // Resume reuses the cancel path, so its slide-out and ExitScreen steps stay in one
            // place.
            OnCancel();
        }

        void restartButton_Tapped(object sender, EventArgs e)
        {
            // Records the attempt before the gameplay screen is replaced.
            Main.Managers.ScoreManager.UpdatePlayed(level, elapsed_time);

            ButtonsSpeed = 0.03f;
            ButtonMotionDirection = 1;
            TransitionX2 = new float[MenuButtons.Count];
            // Only the first slot gets a start position: screen width plus MenuButtons.Count
            // button widths, e.g. 800 + 6 * ButtonWidth with the six entries added in Activate.
            // The other slots stay 0.
            TransitionX2[0] = screenSize.X + (MenuButtons.Count + 1 - 1) * ButtonWidth;

            // The replacement game is built from SettingsManager.CurrentLevel, not from the level
            // field.
            int current_level = Main.Managers.SettingsManager.CurrentLevel;
            LoadingScreen.Load(ScreenManager, true, PlayerIndex.One,
                               new GameplayScreen(current_level));
        }

        void levelsButton_Tapped(object sender, EventArgs e)
        {
        }

        void exitButton_Tapped(object sender, EventArgs e)
        {
            Main.Managers.ScoreManager.UpdatePlayed(level, elapsed_time);

            ButtonsSpeed = 0.03f;
            ButtonMotionDirection = 1;
            TransitionX2 = new float[MenuButtons.Count];
            TransitionX2[0] = screenSize.X + (MenuButtons.Count + 1 - 1) * ButtonWidth;

            // Unlike restart, this load passes false and no controlling player.
            LoadingScreen.Load(ScreenManager, false, null, new PhoneMainMenuScreen());
        }

        protected override void OnCancel()
        {
            ButtonsSpeed = 0.03f;
            ButtonMotionDirection = 1;
            TransitionX2 = new float[MenuButtons.Count];
            TransitionX2[0] = screenSize.X + (MenuButtons.Count + 1 - 1) * ButtonWidth;
            // ExitScreen runs after the slide-out values are set, so the exit transition can use
            // them. base.OnCancel follows.
            ExitScreen();

            base.OnCancel();
        }

        void music_button_tapped(object sender, EventArgs e)
        {
            // The handler expects sender to be a BooleanButton. Its Value, already toggled by the
            // tap, is written straight to the setting.
            BooleanButton button = sender as BooleanButton;
            Main.Managers.SettingsManager.MusicOn = button.Value;

            if (button.Value)
            {
                // Restarting the track passes the tutorial flag so the matching soundtrack is
                // chosen.
                Main.Managers.MusicManager.PlaySoundTrack(Main.Managers.SettingsManager.IsCurrentLevelTutorial);
            }
            else
            {
                Main.Managers.MusicManager.Stop();
            }
        }

        void sound_button_tapped(object sender, EventArgs e)
        {
            BooleanButton button = sender as BooleanButton;
            // Only stores the flag; nothing is started or stopped here.
            Main.Managers.SettingsManager.SoundOn = button.Value;
        }

        void level_tapped(object sender, EventArgs e)
        {
            ButtonsSpeed = 0.03f;
            ButtonMotionDirection = 1;
            TransitionX2 = new float[MenuButtons.Count];
            TransitionX2[0] = screenSize.X + (MenuButtons.Count + 1 - 1) * ButtonWidth;

            LevelButton levelButton = sender as LevelButton;
            if (levelButton.LevelLocked)
                levelButton.LevelLocked = false;
            else
                levelButton.LevelLocked = true;

            Main.Managers.SettingsManager.SoundOn = levelButton.LevelLocked;
        }

        void HowToPlay_Tapped(object sender, EventArgs e)
        {
            ((ImageButton)sender).IsPressed = false;
            // The pressed state is cleared first so the button is not still drawn pressed when the
            // tutorial screen closes. The tutorial screen is then pushed on top for the same
            // player.
            ScreenManager.AddScreen(new TutorialScreen(), ControllingPlayer);
        }

        bool is_coverd;
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Cached because Draw receives no covered argument.
            is_coverd = coveredByOtherScreen;
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }
        
        public override void Draw(GameTime gameTime)
        {
            // Dims what lies underneath, up to 70 percent black once fully transitioned on.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 0.7f);
            base.Draw(gameTime);

            if (((is_coverd) && (TransitionPosition > 0)) || (PauseAlpha > 0))
            {
                // Lerps from 1 - TransitionAlpha toward 1 by PauseAlpha / 1.2. For example,
                // PauseAlpha 0.6 and TransitionAlpha 1 give Lerp(0, 1, 0.5) = 0.5.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, PauseAlpha / 1.2f);

                ScreenManager.FadeBackBufferToBlack(alpha);
            }


        }
    }
}
