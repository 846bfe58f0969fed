/*
 * Drives the shared fixture's ScreenManager frame by frame with ProbeScreen, which counts the
 * input and unload calls it receives, and checks screen state, transitions and which screen gets
 * input. InputAction is tested against InputState objects built by hand, whose keyboard and
 * gamepad arrays are written directly. ImageButton is drawn into a small render target and its
 * pixels are read back.
 */
using System;
using System.Linq;
using GameStateManagement;
using GameStateManagementSample;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace TowerWars.Tests
{
	/// <summary>
	/// The rules of the screen framework, through the game's own ScreenManager. Each test removes
	/// the screens it added, so the main menu is on top again afterwards.
	/// </summary>
	[Collection("Game")]
	public class ScreenFrameworkTests
	{
		readonly GameFixture game;

		public ScreenFrameworkTests(GameFixture game)
		{
			this.game = game;
		}

		/// <summary>
		/// A minimal screen that counts its HandleInput and Unload calls and uses a chosen
		/// transition-off time.
		/// </summary>
		class ProbeScreen : GameScreen
		{
			public int Inputs, Unloads;

			public ProbeScreen(double offSeconds)
			{
				TransitionOffTime = TimeSpan.FromSeconds(offSeconds);
			}

			public override void HandleInput(GameTime gameTime, InputState input) { Inputs++; }
			public override void Unload() { Unloads++; }
		}

		/// <summary>
		/// Removes only the screens still in the manager, so cleanup is harmless after a screen has
		/// already left by itself.
		/// </summary>
		void Remove(params GameScreen[] screens)
		{
			foreach (GameScreen s in screens.Where(s => game.Screens.GetScreens().Contains(s)))
				game.Screens.RemoveScreen(s);
		}

		[Fact]
		public void ExitingScreenIsRemovedOnceItsTransitionEnds()
		{
			// A one-second off transition, long enough to be seen partway through.
			var screen = new ProbeScreen(1);
			game.Screens.AddScreen(screen, null);
			try
			{
				game.Frames(1);
				screen.ExitScreen();
				// One frame runs at most half a second of game time: the screen is still fading.
				game.Frames(1);
				Assert.Equal(ScreenState.TransitionOff, screen.ScreenState);
				Assert.Contains(screen, game.Screens.GetScreens());

				// Up to 120 more frames, stopping as soon as the screen is gone.
				for (int i = 0; i < 120 && game.Screens.GetScreens().Contains(screen); i++)
					game.Frames(1);
				Assert.DoesNotContain(screen, game.Screens.GetScreens());
				// A TransitionPosition of 1 means the screen is fully off.
				Assert.Equal(1f, screen.TransitionPosition);
				Assert.Equal(1, screen.Unloads);
			}
			finally
			{
				Remove(screen);
			}
		}

		[Fact]
		public void OnlyTheTopmostScreenGetsInputAndACoveredScreenHides()
		{
			// Zero transition times let state changes show up within two frames.
			var below = new ProbeScreen(0);
			var top = new ProbeScreen(0);
			game.Screens.AddScreen(below, null);
			game.Screens.AddScreen(top, null);
			try
			{
				game.Frames(2);
				Assert.True(top.Inputs > 0);
				Assert.Equal(0, below.Inputs);
				Assert.Equal(ScreenState.Hidden, below.ScreenState);

				// Once the top screen leaves, the one below comes back and takes the input.
				top.ExitScreen();
				game.Frames(2);
				Assert.Equal(ScreenState.Active, below.ScreenState);
				Assert.True(below.Inputs > 0);
			}
			finally
			{
				Remove(top, below);
			}
		}

		/// <summary>
		/// Moves the current state into the last state and then sets the new one, which stands for
		/// one frame for player index 0; passing no keys means every key is released.
		/// </summary>
		static void Keyboard(InputState input, params Keys[] down)
		{
			input.LastKeyboardStates[0] = input.CurrentKeyboardStates[0];
			input.CurrentKeyboardStates[0] = new KeyboardState(down);
		}

		[Fact]
		public void NewPressActionFiresOncePerPressAndHeldActionWhileHeld()
		{
			var input = new InputState();
			var press = new InputAction(new[] { Buttons.A }, new[] { Keys.Enter }, true);
			var held = new InputAction(new[] { Buttons.A }, new[] { Keys.Enter }, false);
			PlayerIndex p;

			// Enter is held for three frames: a new-press action fires only on the first, where
			// the last state lacked Enter, while a held action fires on all three.
			for (int frame = 0; frame < 3; frame++)
			{
				Keyboard(input, Keys.Enter);
				Assert.Equal(frame == 0, press.Evaluate(input, PlayerIndex.One, out p));
				Assert.True(held.Evaluate(input, PlayerIndex.One, out p));
			}
			Keyboard(input);
			Assert.False(held.Evaluate(input, PlayerIndex.One, out p));
			// After a frame with Enter released, pressing it again counts as a new press.
			Keyboard(input, Keys.Enter);
			Assert.True(press.Evaluate(input, PlayerIndex.One, out p));
		}

		[Fact]
		public void ActiveButtonDrawsTheActiveTextureItWasGiven()
		{
			GraphicsDevice device = game.Game.GraphicsDevice;
			Texture2D plain = new Texture2D(device, 4, 4), active = new Texture2D(device, 4, 4);
			plain.SetData(Enumerable.Repeat(Color.Black, 16).ToArray());
			active.SetData(Enumerable.Repeat(Color.Red, 16).ToArray());
			// The plain texture is black and the active one red, with a white fill and full alpha,
			// so a drawn red means the active texture was used and left untinted.
			var button = new ImageButton(game.Screens, "", plain, plain, active) { FillColor = Color.White, Alpha = 1, IsActive = true };
			button.Position = Vector2.Zero;

			using (var target = new RenderTarget2D(device, 4, 4))
			{
				device.SetRenderTarget(target);
				game.Screens.SpriteBatch.Begin();
				button.Draw(game.Top);
				game.Screens.SpriteBatch.End();
				device.SetRenderTarget(null);
				Color[] pixels = new Color[16];
				target.GetData(pixels);
				// Every one of the 16 pixels must be red.
				Assert.All(pixels, c => Assert.Equal(Color.Red, c));
			}
		}

		[Fact]
		public void NullPlayerMeansAnyOfTheFourPads()
		{
			var input = new InputState();
			var press = new InputAction(new[] { Buttons.A }, new Keys[0], true);
			// Index 3 is the fourth pad.
			input.CurrentGamePadStates[3] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.A);
			PlayerIndex p;

			// With no player given, every pad is checked and the out parameter reports the one
			// that pressed.
			Assert.True(press.Evaluate(input, null, out p));
			Assert.Equal(PlayerIndex.Four, p);
			// Restricting the check to player One ignores the press on pad four.
			Assert.False(press.Evaluate(input, PlayerIndex.One, out p));
		}
	}
}
