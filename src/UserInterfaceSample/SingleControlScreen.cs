/*
 * Hosts one control tree as a game screen, handing drawing, updating and input to RootControl.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using UserInterfaceSample.Controls;

namespace UserInterfaceSample
{
    public class SingleControlScreen : GameScreen
    {
        protected Control RootControl;

        public override void Draw(GameTime gameTime)
        {
            // Only Draw checks for null; Update and HandleInput call RootControl directly, so a
            // subclass must set it before the screen updates.
            if (RootControl != null)
            {
                Control.BatchDraw(RootControl, ScreenManager.GraphicsDevice, ScreenManager.SpriteBatch, Vector2.Zero, gameTime);
            }

            base.Draw(gameTime);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            RootControl.Update(gameTime);
            
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void HandleInput(GameTime gameTime, InputState input)
        {
            PlayerIndex unused;
            // Passing null for the player accepts Back from any controller. The screen starts
            // exiting but still forwards this frame's input to the control tree.
            if (input.IsNewButtonPress(Buttons.Back, null, out unused))
            {
                ExitScreen();
            }
            RootControl.HandleInput(input);
            
            base.HandleInput(gameTime, input);
        }
    }
}
