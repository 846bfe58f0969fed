/*
 * Runs the screen shown after a failed mission: a menu of image buttons under a "MissionFailed"
 * title, with a highlighted copy of the title pulsing over it. Activate fills MenuButtons, takes
 * the title regions from the menu atlas and places the title above the first button. Shortly after
 * the screen appears, Update submits statistics once and plays or stops music, then drives the
 * pulse. A navigation tap sets the buttons' outward motion, queues the next screen through
 * LoadingScreen.Load and sets direction to +1, so Update fades the pulse out instead of cycling
 * it. Draw dims the screens beneath, lets the base draw, then layers the two title images.
 */
using System;
using GameStateManagement;
using GameStateManagementSample; //To access PhoneMainMenuScreen
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Content;


namespace MyScreens
{
    class LooseScreen : PhoneMenuScreen
    {
        SpriteFont font_big;

        Vector2 title_start_pos = new Vector2(0, 50);
        /// <summary>
        /// title_pos is the title's top-left at source size; title_center is its midpoint, which
        /// Draw scales the title around.
        /// </summary>
        Vector2 title_pos;
        Vector2 title_center;
        /// <summary>
        /// Highlighted copy of the title, drawn over it with an alpha that includes shine_alpha.
        /// </summary>
        Rectangle title1;

        /// <summary>
        /// Per-update change of shine_alpha; its sign flips at each end of the 0..1 range, so a
        /// full rise from 0 to 1 takes 20 updates.
        /// </summary>
        float shine_step = 0.05f;
        /// <summary>
        /// Starts at 5, but Draw sets it to 1 after using it, so only the first Draw sizes the
        /// title five times larger and every later frame uses the source size.
        /// </summary>
        float title_scale = 5;

        /// <summary>
        /// 0 while the screen is idle; a navigation tap sets +1, which switches Update's shine from
        /// cycling to fading out.
        /// </summary>
        int direction = 0;
        float TransitionAlpha1;
        /// <summary>
        /// Used as 0 or 1: it latches to 1 once TransitionAlpha reaches 1 and is multiplied into
        /// the highlight colour in Draw, so the highlight stays invisible until then.
        /// </summary>
        int update_shine = 0;
        float shine_alpha = 0;
        float TransitionAlphaLim;
        /// <summary>
        /// Makes the statistics and music step in Update run only once per screen.
        /// </summary>
        bool sound_played = false;
        /// <summary>
        /// Whole milliseconds summed across updates; compared with 100 in Update.
        /// </summary>
        int elapsed_time = 0;
         //==============================================================
        public LooseScreen():base("")
        {
            // Set in the constructor so the value is in place before base.Activate runs.
            StartY = 170;
            this.menuCancel = null;
        }
        //==============================================================
        public override void Activate(bool instancePreserved)
        {
            // Base drawing extras are turned off; Draw's partial fade to black leaves the screen
            // behind partly visible instead.
            DrawBackground = false;
            DrawStripes = false;
            DrawVerticalStripes = false;
            ShowExitButton = false;


            VertStripeAlpha = 0.9f;
            // Cached for Draw, which begins and ends its own batch on it.
            spriteBatch = ScreenManager.SpriteBatch;

            //Build Main Menu
            Vector2 GraphicActiveShift = new Vector2(-13, -11);
            Rectangle MenuButtonTextureRect;
            Rectangle MenuButtonTextureRectPressed;
            Rectangle MenuButtonGraphicTextureRect;
            ImageButton temp_button;

            
            // Each button takes three regions of the menu atlas (normal, pressed, selection
            // graphic) and the shared GraphicActiveShift of (-13, -11).
            MenuButtonTextureRect = ScreenManager.MenuTexure.SourceRectangle("MenubuttonGreen");
            MenuButtonTextureRectPressed = ScreenManager.MenuTexure.SourceRectangle("MenubuttonGreen_pressed");
            MenuButtonGraphicTextureRect = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionGreen");
            temp_button = new ImageButton(ScreenManager, "restart", MenuButtonTextureRect, MenuButtonTextureRectPressed, MenuButtonGraphicTextureRect);
            temp_button.Tapped += new EventHandler<EventArgs>(restartButton_Tapped);
            temp_button.FillColor = Color.White;
            temp_button.GraphicActiveShift = GraphicActiveShift;
            temp_button.DrawText = true;
            // The first button added becomes MenuButtons[0], the one Activate places the title
            // above.
            MenuButtons.Add(temp_button);


            MenuButtonTextureRect = ScreenManager.MenuTexure.SourceRectangle("MenubuttonGreen");
            MenuButtonTextureRectPressed = ScreenManager.MenuTexure.SourceRectangle("MenubuttonGreen_pressed");
            MenuButtonGraphicTextureRect = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionGreen");
            temp_button = new ImageButton(ScreenManager, "armory", MenuButtonTextureRect, MenuButtonTextureRectPressed, MenuButtonGraphicTextureRect);
            // Armory opens the shop on top of this screen rather than leaving it.
            temp_button.Tapped += new EventHandler<EventArgs>(store_button_tapped);
            temp_button.FillColor = Color.White;
            temp_button.GraphicActiveShift = GraphicActiveShift;
            temp_button.DrawText = true;
            MenuButtons.Add(temp_button);

            MenuButtonTextureRect = ScreenManager.MenuTexure.SourceRectangle("MenubuttonYellow");
            MenuButtonTextureRectPressed = ScreenManager.MenuTexure.SourceRectangle("MenubuttonYellow_pressed");
            MenuButtonGraphicTextureRect = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionYellow");
            temp_button = new ImageButton(ScreenManager, "levels", MenuButtonTextureRect, MenuButtonTextureRectPressed, MenuButtonGraphicTextureRect);
            temp_button.Tapped += new EventHandler<EventArgs>(levelsButton_Tapped);
            temp_button.FillColor = Color.White;
            temp_button.GraphicActiveShift = GraphicActiveShift;
            temp_button.DrawText = true;

            MenuButtonTextureRect = ScreenManager.MenuTexure.SourceRectangle("MenubuttonRed");
            MenuButtonTextureRectPressed = ScreenManager.MenuTexure.SourceRectangle("MenubuttonRed_pressed");
            MenuButtonGraphicTextureRect = ScreenManager.MenuTexure.SourceRectangle("MenubuttonSelectionRed");
            temp_button = new ImageButton(ScreenManager, "main menu", MenuButtonTextureRect, MenuButtonTextureRectPressed, MenuButtonGraphicTextureRect);
            temp_button.Tapped += new EventHandler<EventArgs>(exitButton_Tapped);
            temp_button.FillColor = Color.White;
            temp_button.GraphicActiveShift = GraphicActiveShift;
            temp_button.DrawText = true;
            MenuButtons.Add(temp_button);


            // Both fonts take the same main-menu button font.
            font = ScreenManager.MainMenuButtonTextFont;
            font_big = ScreenManager.MainMenuButtonTextFont;


            //image texrures
            title = ScreenManager.MenuTexure.SourceRectangle("MissionFailed");
            // title and title1 are regions of the same MenuTexure texture, so Draw layers them
            // from one texture.
            title1 = ScreenManager.MenuTexure.SourceRectangle("MissionFailedHighlighted");

            //this should be after all buttons are on the screen and texxtes are set
            base.Activate(instancePreserved);

            // positions;

            title_pos = new Vector2((CurrScreenSize.X - title.Width) / 2, (MenuButtons[0].Position.Y - title.Height) / 2);
            // title_pos above centres the title across the screen and halfway between the top and
            // the first button's Y, so it must come after the buttons are added; with width 800, a
            // 400x60 title and a button at Y 170 it is (200, 55). Width and Height halve as
            // integers here, so a 301x81 title gives a centre offset of (150, 40).
            title_center = title_pos + new Vector2(title.Width / 2, title.Height / 2);

        }
        //==============================================================
        void restartButton_Tapped(object sender, EventArgs e)
        {

            //Set movement

            ButtonsSpeed = 0.03f;
            ButtonMotionDirection = +1;


            TransitionX2 = new float[MenuButtons.Count];
            // The size is MenuButtons.Count, so the array must be rebuilt after the button list
            // changes. With 3 buttons this is CurrScreenSize.X + 3 * ButtonWidth, which puts the first
            // button off the right edge.
            TransitionX2[0] = CurrScreenSize.X + (MenuButtons.Count + 1 - 1) * ButtonWidth;


            // Restart reloads the level the settings manager reports as current, as a new
            // GameplayScreen.
            int current_level = Main.Managers.SettingsManager.CurrentLevel;
            GameStateManagementSample.LoadingScreen.Load(ScreenManager, true, PlayerIndex.One, new GameplayScreen(current_level));


            // Switches Update from cycling the highlight to fading it out.
            direction = +1;

        }
        //==============================================================
        void store_button_tapped(object sender, EventArgs e)
        {
            ((ImageButton)sender).IsPressed = false;
            // IsPressed is cleared first so the armory button does not stay pressed; AddScreen
            // then stacks the shop over this screen.
            ShopScreen baseScreen = new ShopScreen();
            ScreenManager.AddScreen(baseScreen, ControllingPlayer);
        }

        //==============================================================
        void levelsButton_Tapped(object sender, EventArgs e)
        {
            //Set movement

            ButtonsSpeed = 0.03f;
            // Same button motion setup as the restart handler.
            ButtonMotionDirection = +1;


            TransitionX2 = new float[MenuButtons.Count];
            TransitionX2[0] = CurrScreenSize.X + (MenuButtons.Count + 1 - 1) * ButtonWidth;


            ContentManager contentManager = new ContentManager(ScreenManager.Game.Services, "Content");


            // Queues SelectLevelScreen the same way restart queues gameplay.
            LoadingScreen.Load(ScreenManager, true, PlayerIndex.One, new SelectLevelScreen());


            direction = +1;

        }
        //==============================================================
        void exitButton_Tapped(object sender, EventArgs e)
        {
            //Set movement

            ButtonsSpeed = 0.03f;
            ButtonMotionDirection = +1;


            TransitionX2 = new float[MenuButtons.Count];
            TransitionX2[0] = CurrScreenSize.X + (MenuButtons.Count + 1 - 1) * ButtonWidth;


            // Main menu passes false and no controlling player, while restart and levels pass true
            // and PlayerIndex.One.
            LoadingScreen.Load(ScreenManager, false, null, new PhoneMainMenuScreen());


            direction = +1;


        }

        //==============================================================

        protected override void OnCancel()
        {


        }
        //==============================================================
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // The cast truncates each frame's time: at about 16.7 ms per frame 16 is added, so the
            // 100 ms test below first passes on the seventh update (112).
            elapsed_time += (int)gameTime.ElapsedGameTime.TotalMilliseconds;

            if (elapsed_time > 100 && !sound_played)
            {
                // Statistics are submitted once, just after the screen appears.
                Main.Managers.ScoreManager.SubmiteStatistic();

                // With sound off, Stop silences the current music instead of playing the lose
                // tune.
                if (Main.Managers.SettingsManager.SoundOn)
                {
                    Main.Managers.MusicManager.PlayLose(); 
                }
                else
                {
                    Main.Managers.MusicManager.Stop();
                }
                sound_played = true;
            }

            // Runs before the reads below, so TransitionAlpha reflects this frame's transition
            // step.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (direction == 0)
            {
                TransitionAlpha1 = TransitionAlpha;
                TransitionAlphaLim = TransitionAlpha;
            }
            else
            { 
               TransitionAlpha1 = TransitionAlphaLim + (TransitionAlphaLim - TransitionAlpha);

            }

            // update_shine is never reset to 0 in this class, so once TransitionAlpha has hit 1
            // the pulse keeps updating.
            if (TransitionAlpha == 1)
                update_shine = 1;            

            if (update_shine == 1)
            {
                if (direction == 0)
                {
                    // Ping-pong example: 0.95 + 0.05 reaches 1, is clamped and the step becomes
                    // -0.05, so later updates count down to 0, where the step flips again.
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
                    // After a tap the pulse only fades: Math.Abs keeps the decrease positive
                    // whatever sign shine_step had, reaching 0 within 20 updates from full.
                    shine_alpha -= Math.Abs(shine_step);
                    if (shine_alpha <= 0)
                    {
                        shine_alpha = 0;
                    }
                }
            }

        }
        //==============================================================
        public override void Draw(GameTime gameTime)
        {
            // Dims the screens beneath to at most 85% black, scaled by the transition so the
            // dimming fades in and out with this screen.
            ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 0.85f);

            // The title is drawn after base.Draw, so it lies above whatever the base draws.
            base.Draw(gameTime);

            spriteBatch.Begin();
            Vector2 title_size;
            // Half the scaled size, so position = title_center - title_size keeps the title
            // centred at any scale: a 200x50 title at scale 1 gives (100, 25) and a 200x50
            // rectangle starting at title_center minus (100, 25).
            title_size = new Vector2(title.Width * title_scale / 2, title.Height * title_scale / 2);

            Vector2 position;

            position = title_center - title_size;

            //--------------------------
            title_scale = 1;
            // Both layers share one rectangle; the plain title fades with TransitionAlpha, and the
            // highlight also multiplies in update_shine * shine_alpha, so it is 0 before the latch
            // and pulses after.
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, new Rectangle((int)position.X, (int)position.Y, (int)title_size.X* 2, (int)title_size.Y* 2), title, Color.White * TransitionAlpha);
            spriteBatch.Draw(ScreenManager.MenuTexure.Texture, new Rectangle((int)position.X, (int)position.Y, (int)title_size.X * 2, (int)title_size.Y * 2), title1, Color.White * TransitionAlpha * update_shine * shine_alpha);
            
            spriteBatch.End();

        }
        //==============================================================
    }
}
