/*
 * After two frames the top screen must be the main menu, and its private hiscore text must equal
 * "total score: " followed by ScoreManager.TotalScore().
 */
using System.Reflection;
using GameStateManagementSample;
using Main.Managers;
using Xunit;

namespace TowerWars.Tests
{
	[Collection("Game")]
	public class StartTests
	{
		readonly GameFixture game;

		public StartTests(GameFixture game) { this.game = game; }

		[Fact]
		public void GameOpensTheMainMenuShowingTheTotalScore()
		{
			game.Frames(2);

			PhoneMainMenuScreen menu = Assert.IsType<PhoneMainMenuScreen>(game.Top);
			string shown = (string)typeof(PhoneMainMenuScreen).GetField("hiscore", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
			Assert.Equal("total score: " + ScoreManager.TotalScore(), shown);
		}
	}
}
