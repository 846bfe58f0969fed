using System;
using System.IO;
using Microsoft.Xna.Framework;
using GameStateManagement;
using TowerWars;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TowerWars.Tests
{
	/// <summary>
	/// One GameMain for the whole run (SDL and OpenAL are opened once per process), with its saved
	/// data in a temporary HOME so a player's progress is neither read nor clobbered.
	/// </summary>
	public sealed class GameFixture : IDisposable
	{
		public static readonly string Home = Path.Combine(Path.GetTempPath(), "towerwars-tests-" + Guid.NewGuid().ToString("N"));

		public GameMain Game { get; private set; }
		public ScreenManager Screens { get { return Game.ScreenManager; } }

		public GameFixture()
		{
			Directory.CreateDirectory(Home);
			Environment.SetEnvironmentVariable("HOME", Home);
			Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Home, ".local", "share"));
			if (Environment.GetEnvironmentVariable("ALSOFT_DRIVERS") == null)
				Environment.SetEnvironmentVariable("ALSOFT_DRIVERS", "null");
			Game = new GameMain();
			Frames(3);
		}

		/// <summary>Runs n whole frames (update and draw) of the real game loop.</summary>
		public void Frames(int n)
		{
			for (int i = 0; i < n; i++)
				Game.RunOneFrame();
		}

		/// <summary>The topmost screen, the one ScreenManager hands input to first.</summary>
		public GameScreen Top
		{
			get { GameScreen[] s = Screens.GetScreens(); return s[s.Length - 1]; }
		}

		public void Dispose()
		{
			Game.Dispose();
		}
	}

	[CollectionDefinition("Game")]
	public class GameCollection : ICollectionFixture<GameFixture> { }
}
