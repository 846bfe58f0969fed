/*
 * Runs the leaderboard screens of the shared game against an in-process score server on a free
 * loopback port. The constructor starts that server and points ScoreManager.ServerAddress at it.
 * Dispose removes the screens a test added, waits until no statistic is pending, then restores the
 * address and stops the server. Tests put scores on the board with form posts, drive screens with
 * made-up button and key presses, and run frames with Until while the answers come back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using Main.Managers;
using MyScreens;
using Xunit;

namespace TowerWars.Tests
{
	[Collection("Game")]
	public class LeaderboardTests : IDisposable
	{
		readonly GameFixture game;
		/// <summary>
		/// Screens present before the test; Dispose removes only the ones added after this.
		/// </summary>
		readonly GameScreen[] before;
		readonly string address = ScoreManager.ServerAddress;
		readonly ScoreServer.Server server;

		public LeaderboardTests(GameFixture game)
		{
			this.game = game;
			before = game.Screens.GetScreens();
			// Binding to port 0 makes the OS pick a free port; the listener is stopped so the
			// score server can bind that port itself.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			server = ScoreServer.Server.Start(port);
			ScoreManager.ServerAddress = "http://127.0.0.1:" + port + "/";
		}

		public void Dispose()
		{
			foreach (GameScreen s in game.Screens.GetScreens().Except(before))
				game.Screens.RemoveScreen(s);
			// A statistics upload still under way when its server goes would end the process.
			Until(() => PendingStatistic() == "");
			ScoreManager.ServerAddress = address;
			server.Dispose();
		}

		// What the next statistics upload would send; "" once every level is marked submitted.
		static string PendingStatistic()
		{
			return (string)typeof(ScoreManager).GetMethod("GetStatistic", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
		}

		// Runs frames until the answer has come back (the requests finish off the game thread).
		void Until(Func<bool> done)
		{
			// Gives up after 10 seconds without failing, so the caller's next assertion is what
			// reports an answer that never came.
			for (Stopwatch t = Stopwatch.StartNew(); t.ElapsedMilliseconds < 10000 && !done(); )
			{
				game.Frames(1);
				Thread.Sleep(20);
			}
		}

		// One new gamepad press or key press, handed to the screen as ScreenManager does.
		static void Press(GameScreen screen, Buttons button, Keys key = Keys.None)
		{
			InputState input = new InputState();
			input.Update();
			// The states are set after Update so that Update cannot overwrite them before the
			// screen reads them.
			input.CurrentGamePadStates[0] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, button);
			input.CurrentKeyboardStates[0] = new KeyboardState(key);
			screen.HandleInput(new GameTime(), input);
		}

		void AddScore(string id, string name, int score)
		{
			using (HttpClient http = new HttpClient())
				http.PostAsync(ScoreManager.ServerAddress + "addscore.php", new FormUrlEncodedContent(new Dictionary<string, string> {
					{ "id", id }, { "name", name }, { "plarform", "O" }, { "score", score.ToString() } })).Wait();
		}

		[Fact]
		public void LeaderboardShowsTheServersBoardAndThePlayersRank()
		{
			// With scores 100, 500 and 900 the server's best-first board reads ALICE, ME, BOB, so
			// the player's id comes second.
			AddScore("someone", "BOB", 100);
			AddScore(SettingsManager.GUID, "ME", 500);
			AddScore("someone-else", "ALICE", 900);
			HiScoreScreen board = new HiScoreScreen();
			game.Screens.AddScreen(board, null);

			Until(() => board.player_data.Count == 3);
			game.Frames(1);
			Assert.Equal(new[] { "ALICE", "ME", "BOB" }, board.player_data.Select(p => p.Name));
			// Reads the private GamerLeadewrbaordState by reflection and expects 2, the player's
			// place on that board.
			Assert.Equal(2, typeof(HiScoreScreen).GetField("GamerLeadewrbaordState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(board));
		}

		[Fact]
		public void SubmittedNameAndScoreGoOnTheBoard()
		{
			// Starts from an empty name; pressing A on the board must then put LeaderboardInput on
			// top.
			SettingsManager.Name = "";
			ScoreManager.UpdateScore(1, 250, 30);
			HiScoreScreen board = new HiScoreScreen();
			game.Screens.AddScreen(board, null);
			Press(board, Buttons.A);
			LeaderboardInput entry = Assert.IsType<LeaderboardInput>(game.Top);
			// The test expects these to spell ABZ: one Up for A, Right, two Ups for B, Right, then
			// the Z key, and Enter submits.
			Press(entry, Buttons.DPadUp);
			Press(entry, Buttons.DPadRight);
			Press(entry, Buttons.DPadUp);
			Press(entry, Buttons.DPadUp);
			Press(entry, Buttons.DPadRight);
			Press(entry, 0, Keys.Z);
			Press(entry, 0, Keys.Enter);

			Assert.True(entry.IsExiting);
			Assert.Equal("ABZ", SettingsManager.Name);
			Until(() => board.player_data.Count == 1);
			PlayerData row = Assert.Single(board.player_data);
			// The single row must hold the player's id, the new name and the total from
			// ScoreManager.TotalScore.
			Assert.Equal(new object[] { SettingsManager.GUID, "ABZ", ScoreManager.TotalScore() }, new object[] { row.UniqueUserName, row.Name, row.Score });
		}

		[Fact]
		public void LevelEndUploadsItsStatisticsOnce()
		{
			ScoreManager.UpdateScore(2, 300, 40);
			// Taken before the upload so it can be compared with what the server stored.
			string stat = PendingStatistic();
			ScoreManager.SubmiteStatistic();

			Until(() => PendingStatistic() == "");
			Assert.Equal("", PendingStatistic());
			// Assert.Single checks that the server received exactly one upload.
			Assert.Equal(stat, Assert.Single(server.Stats));
		}
	}
}
