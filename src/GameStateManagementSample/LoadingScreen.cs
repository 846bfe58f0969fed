/*
 * Switches screens through a loading stage: Load tells every current screen to exit and adds a
 * LoadingScreen holding the target screens. Draw notices when the loading screen is active and the
 * only one left, and the next Update removes it, adds each non-null target screen and resets the
 * game clock so the load time is not counted as a frame. Setting the flag in Draw means the
 * loading image is drawn at least once before the heavy load starts.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;
using Main.Managers;

namespace GameStateManagementSample
{
    internal class LoadingScreen : GameScreen
    {
        bool loadingIsSlow;
        bool otherScreensAreGone;
        GameScreen[] screensToLoad;
        int elapsed_time = 0;
        float elapsed_time1 = 0f;
        string LoadingText = "loading";

        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
                              GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
        }

        public static void Load(ScreenManager screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer,
                                params GameScreen[] screensToLoad)
        {
            foreach (GameScreen screen in screenManager.GetScreens())
            {
                screen.ExitScreen();
            }

            LoadingScreen loadingScreen = new LoadingScreen(screenManager, loadingIsSlow, screensToLoad);

            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                    bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (otherScreensAreGone)
            {
                ScreenManager.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen, ControllingPlayer);
                    }
                }
                ScreenManager.Game.ResetElapsedTime();        
            }
        }

        public override void Draw(GameTime gameTime)
        {
            if ((ScreenState == ScreenState.Active) &&
                (ScreenManager.GetScreens().Length == 1))
            {
                otherScreensAreGone = true;
            }

            // Without slow loading nothing is drawn while waiting.
            if (loadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                Texture2D loading_texture = ScreenManager.LoadingTexture;
                
                #region Position Counting
                Vector2 ScreenSize = SettingsManager.ScreenSize;
                Vector2 size = new Vector2(loading_texture.Width, loading_texture.Height);
                // Centers the image: an 800x480 screen and a 200x100 texture give (300, 190).
                Vector2 position = (ScreenSize - size) / 2;
                #endregion

                Color color = Color.White;
                // Half the transition alpha: fully on, 255 * 0.5 = 127.5 becomes 127.
                color.A = (byte)(255 * (TransitionAlpha / 2));

                #region Draw Loading Screen

                spriteBatch.Begin();

                spriteBatch.Draw(loading_texture, position, color);

                spriteBatch.End();

                #endregion
            }
        }
    }
}
