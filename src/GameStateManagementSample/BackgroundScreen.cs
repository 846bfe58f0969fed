/*
 * Fills the viewport with a background texture behind the menu screens, scaling its brightness by
 * the transition alpha. Activate makes a ContentManager rooted at "Content" on the game's
 * services, Unload releases what it loaded, and Update hides coverage from the base class so menus
 * stacked above don't move this screen.
 */
#region Using Statements
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Main;
using Main.Managers;
using GameStateManagement;
#endregion

namespace GameStateManagementSample
{
    /// <summary>
    /// The background screen sits behind all the other menu screens.
    /// It draws a background image that remains fixed in place regardless
    /// of whatever transitions the screens on top of it may be doing.
    /// </summary>
    class BackgroundScreen : GameScreen
    {
        ContentManager content;
        Texture2D backgroundTexture;
        MusicManager music;
        public BackgroundScreen(MusicManager music)
        {
            this.music = music;
            TransitionOnTime = TimeSpan.FromSeconds(.5);
            TransitionOffTime = TimeSpan.FromSeconds(.5);
        }
        public override void Activate(bool instancePreserved)
        {
            if (!instancePreserved)
            {
                // The null check keeps a repeated Activate from replacing a ContentManager that
                // already exists.
                if (content == null)
                    content = new ContentManager(ScreenManager.Game.Services, "Content");
            }
        }

        public override void Unload()
        {
            content.Unload();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Passing false for coveredByOtherScreen keeps the base class from treating this
            // screen as covered, so it does not transition off while menus sit above it.
            base.Update(gameTime, otherScreenHasFocus, false);


        }

        public override void Draw(GameTime gameTime)
        {
            if (backgroundTexture != null)
            {
                // Draw the background rectangle.
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);
                float fade = TransitionAlpha;

                spriteBatch.Begin();
                // The fade goes into the RGB channels with full alpha, so the image darkens toward
                // black rather than turning see-through: at TransitionAlpha 0.5 each channel is
                // halved.
                spriteBatch.Draw(backgroundTexture, fullscreen, new Color(fade, fade, fade));
                spriteBatch.End();
            }
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            base.HandleInput(gameTime, input);
        }

    }
}
