/*
 * Screen that hands the upgrade menu to a HomeManager, which owns the buttons and art. The screen
 * only shows those buttons while it is open, forwards input to the manager, and draws the
 * manager's four layers. Cancelling hides and releases the buttons before the screen exits.
 */
using System;
using GameStateManagement;
using GameStateManagementSample;
using Main;
using Main.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;

namespace MyScreens
{
    class UpgradeScreen : PhoneMenuScreen
    {
        Vector2 title_start_pos = new Vector2(0, 12);
        SpriteFont font1;
        SpriteFont font1_big;
        Vector2 title_pos;
        HomeManager HomeManager;

        /// <summary>
        /// Turns the manager's upgrade buttons on as soon as the screen is built, before Activate
        /// runs, so they are visible during the 0.1 s transition in.
        /// </summary>
        public UpgradeScreen(HomeManager home_manager)
            : base("")
        {
            DrawBackground = false;
            DrawStripes = false;
            HomeManager = home_manager;

            TransitionOnTime = TimeSpan.FromSeconds(0.1f);
            TransitionOffTime = TimeSpan.FromSeconds(0.1f);

            HomeManager.ShowUpgradeButtons(true);
        }

        public override void Activate(bool instancePreserved)
        {
            if (instancePreserved)
                return;

            spriteBatch = ScreenManager.SpriteBatch;
            Viewport vp = ScreenManager.GraphicsDevice.Viewport;
            font = ScreenManager.CourierFont;
            FullScreen = new Rectangle(0, 0, vp.Width, vp.Height);

            // Vertical stretch factor relative to a 480 px tall viewport. For example, 800 px
            // gives 1, so the title sits at 12 + 90 = 102, while 480 px gives 0 and the title
            // stays at y 12.
            float delta_y = (vp.Height - 480f) / 320f;

            title_pos = new Vector2((FullScreen.Width - 800 ) / 2, title_start_pos.Y + delta_y * 90);

            font1 = ScreenManager.MainMenuButtonTextFont;
            font1_big = ScreenManager.MainMenuButtonTextFont;
            base.Activate(instancePreserved);

        }

        void playButton_Tapped(object sender, EventArgs e)
        {
            OnCancel();
        }

        public override void HandleInput(GameTime gameTime,
                                         InputState input)
        {

            // Base menu input is handled first, then every input state is passed on to the
            // manager's upgrade tap logic.
            base.HandleInput(gameTime, input);

            HomeManager.HandleUpgradeTap(input);
        }

        protected override void OnCancel()
        {
            // Hides and releases the buttons before ExitScreen, so the manager does not keep
            // showing them after this screen has left.
            HomeManager.ShowUpgradeButtons(false);
            HomeManager.ReleaseUpgradeButtons();
            ExitScreen();
            base.OnCancel();
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Four separate batches keep the additive and non-premultiplied layers apart and draw
            // them in a fixed stack. Each batch uses the camera transform, so the layers follow
            // the same view as the rest of the scene.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, Camera.Transform);

            HomeManager.DrawAdditive1(spriteBatch);

            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, Camera.Transform);

            HomeManager.DrawNorm1(spriteBatch);

            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, null, Camera.Transform);

            HomeManager.DrawAdditive2(spriteBatch);

            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied, null, null, null, null, Camera.Transform);

            HomeManager.DrawNorm2(spriteBatch);

            spriteBatch.End();
        }


    }
}
