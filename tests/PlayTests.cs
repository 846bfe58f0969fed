using System;
using System.Linq;
using System.Reflection;
using GameStateManagement;
using GameStateManagementSample;
using Main;
using Main.Managers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MyScreens;
using Xunit;
using Xunit.Abstractions;

namespace TowerWars.Tests
{
	[Collection("Game")]
	public class PlayTests : IDisposable
	{
		readonly GameFixture game;
		readonly ITestOutputHelper log;
		readonly InputState pad = new InputState();

		public PlayTests(GameFixture game, ITestOutputHelper log)
		{
			this.game = game;
			this.log = log;
			pad.GamePadWasConnected[0] = true;
		}

		public void Dispose()
		{
		}

		void Hold(GamePadState state, int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				pad.LastGamePadStates[0] = pad.CurrentGamePadStates[0];
				pad.CurrentGamePadStates[0] = state;
				game.Top.HandleInput(new GameTime(), pad);
				game.Frames(1);
			}
		}

		static Level LevelOf(GameplayScreen screen)
		{
			return (Level)typeof(GameplayScreen).GetField("GameLevel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(screen);
		}

		[Fact]
		public void Explore()
		{
			var gp = new GameplayScreen(1);
			game.Screens.AddScreen(gp, PlayerIndex.One);
			var sw0 = System.Diagnostics.Stopwatch.StartNew(); game.Frames(3); log.WriteLine("start " + sw0.ElapsedMilliseconds);
			log.WriteLine(string.Join(",", game.Screens.GetScreens().Select(s => s.GetType().Name)));
			Hold(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.A), 1);
			Hold(new GamePadState(), 40);
			log.WriteLine(string.Join(",", game.Screens.GetScreens().Select(s => s.GetType().Name)));
			var hm = LevelOf(gp).home_manager;
			Action dump = () => log.WriteLine(string.Join(" | ", hm.Towers.Select(t => t.Team + ":" + t.Health)));
			dump();
			var swu = System.Diagnostics.Stopwatch.StartNew();
			for (int i = 0; i < 10; i++) gp.Update(new GameTime(TimeSpan.FromSeconds(100), TimeSpan.FromMilliseconds(16)), false, false);
			log.WriteLine("10 updates " + swu.ElapsedMilliseconds); swu.Restart();
			for (int i = 0; i < 10; i++) gp.Draw(new GameTime(TimeSpan.FromSeconds(100), TimeSpan.FromMilliseconds(16)));
			log.WriteLine("10 draws " + swu.ElapsedMilliseconds); swu.Restart();
			for (int i = 0; i < 10; i++) game.Game.GraphicsDevice.Present();
			log.WriteLine("10 present " + swu.ElapsedMilliseconds); swu.Restart();
			var rt = new GamePadState(new Vector2(1, 0), Vector2.Zero, 0f, 1f, new Buttons[0]);
			log.WriteLine("RT down? " + rt.IsButtonDown(Buttons.RightTrigger));
			Hold(rt, 30);
			Hold(new GamePadState(Vector2.Zero, Vector2.Zero, 0f, 1f, new Buttons[0]), 3);
			Hold(new GamePadState(Vector2.Zero, Vector2.Zero, 0, 1, Buttons.Y), 1);
			Hold(new GamePadState(), 1);
			for (int i = 0; i < 20; i++) { dump(); var sw = System.Diagnostics.Stopwatch.StartNew(); Hold(new GamePadState(), 15); log.WriteLine(sw.ElapsedMilliseconds + "ms"); }
			log.WriteLine(string.Join(",", game.Screens.GetScreens().Select(s => s.GetType().Name)));
		}
	}
}
