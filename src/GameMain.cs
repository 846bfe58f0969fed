using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;
using GameStateManagementSample;
using Main.Managers;
using MyMath;
using Main;

namespace TowerWars
{
	/// <summary>
	/// The game itself: sets up the managers the screens rely on and opens the main menu.
	/// </summary>
	public class GameMain : Game
	{
		GraphicsDeviceManager graphics;
		ScreenManager screenManager;

		public ScreenManager ScreenManager {
			get { return screenManager; }
		}

		public GameMain ()
		{
			Content.RootDirectory = "Content";

			// The layout of every screen is tuned to 1280x720 (SettingsManager.StretchSpeed).
			graphics = new GraphicsDeviceManager (this);
			graphics.PreferredBackBufferWidth = 1280;
			graphics.PreferredBackBufferHeight = 720;
			graphics.IsFullScreen = false;

			screenManager = new ScreenManager (this);
			Components.Add (screenManager);
			Services.AddService (typeof(IScreenFactory), new ScreenFactory ());
			screenManager.CurrentActivity = new Android.App.Activity ();

			PhoneMainMenuScreen.SetGameMain (this);
		}

		protected override void Initialize ()
		{
			RandomMath.Init ();
			SettingsManager.Initialize (this);
			ScoreManager.Initialize (this);
			MusicManager.Initialize (this);
			Camera.Initialize (this);

			base.Initialize ();

			// Added after base.Initialize, once ScreenManager.LoadContent has set ScreenSize.
			screenManager.AddScreen (new PhoneMainMenuScreen (), null);
		}

		protected override void Draw (GameTime gameTime)
		{
			GraphicsDevice.Clear (Color.Black);
			base.Draw (gameTime);
		}
	}
}
