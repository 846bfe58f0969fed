/*
 * Loads levels the way the game builds them and checks their towers, teams, enemy upgrade
 * intervals and background objects. Each test gets a fresh ContentManager rooted at "Content",
 * together with the screen manager's sprite sheet content manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Main;
using Main.BackgroundObjects;
using Main.Towers;
using Xunit;

namespace TowerWars.Tests
{
	[Collection("Game")]
	public class LevelDataTests
	{
		readonly GameFixture game;
		readonly ContentManager content;

		public LevelDataTests(GameFixture game)
		{
			this.game = game;
			content = new ContentManager(game.Game.Services, "Content");
		}

		Level Load(int n)
		{
			Level level = new Level(content, game.Game.GraphicsDevice, game.Screens._contentManagerSpriteSheet, game.Screens);
			level.Load(n, n);
			return level;
		}

		[Fact]
		public void Level25LoadsItsBasesTeamsAndBlackHole()
		{
			Level level = Load(25);

			// Indexed by team number, so slot 0 counts team 0; level 25 has three towers in team 0
			// and two in each of teams 1 to 4.
			int[] per_team = new int[5];
			foreach (Tower t in level.home_manager.Towers)
				per_team[t.Team]++;
			Assert.Equal(new[] { 3, 2, 2, 2, 2 }, per_team);
			Assert.Equal(3000, level.enemy_manager.GetTime(3));
			BackgroundObject hole = Assert.Single(level.bkgobj_manager.objects);
			Assert.IsType<BlackHole>(hole);
			Assert.Equal(640, hole.Position.X);
		}

		[Fact]
		public void AnEnemyTeamUpgradesOncePerItsInterval()
		{
			Level level = Load(25);
			Tower tower = level.home_manager.Towers.First(t => t.Team == 3);
			// Elapsed time equal to one whole upgrade interval of team 3 (3000 ms); frame is one
			// sixtieth of a second.
			GameTime interval = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(level.enemy_manager.GetTime(3)));
			GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));
			int start = tower.Level;
			// The upgrade is paid from Health, so 200 must drop by exactly UpgradePrice.
			tower.Health = 200;
			tower.PossibleLevelUpdate = true;
			level.home_manager.UpgradeEnemies4(interval, 3);
			Assert.Equal(200 - tower.UpgradePrice, tower.Health);

			// Up to 2000 frames, about 33 seconds of game time, for the level to rise.
			for (int i = 0; i < 2000 && tower.Level == start; i++)
				tower.Update(frame);
			Assert.Equal(start + 1, tower.Level);
			tower.Health = 200;
			// One frame is far short of the interval, so no upgrade is charged; a full interval
			// after that charges again.
			level.home_manager.UpgradeEnemies4(frame, 3);
			Assert.Equal(200, tower.Health);
			level.home_manager.UpgradeEnemies4(interval, 3);
			Assert.Equal(200 - tower.UpgradePrice, tower.Health);
		}

		[Fact]
		public void EveryLevelLoadsAndEachIntroLevelHoldsWhatItsMessageIntroduces()
		{
			var intro = new Dictionary<int, string> { { 2, "MoneyMaker" }, { 3, "FastShooter" }, { 8, "Defender" },
				{ 17, "GravityField" }, { 25, "BlackHole" }, { 33, "Quasar" }, { 41, "DeathStar" } };
			var types = new HashSet<string>();
			for (int n = 1; n <= 41; n++)
			{
				Level level = Load(n);
				var here = level.home_manager.Towers.Select(t => t.Type.ToString())
					.Concat(level.bkgobj_manager.objects.Select(o => o.BkgObjType.ToString())).ToList();
				types.UnionWith(here);
				Assert.Contains(level.home_manager.Towers, t => t.Team == 1);
				// Every level needs the player's team 1 and at least one enemy team with a
				// positive upgrade interval.
				Assert.Contains(level.home_manager.Towers, t => t.Team > 1 && level.enemy_manager.GetTime(t.Team) > 0);
				// Levels 1 and 2 must hold a Hint at the fourth background object.
				if (n <= 2)
					Assert.IsType<Hint>(level.bkgobj_manager.objects[3]);
				if (intro.ContainsKey(n))
					Assert.Contains(intro[n], here);
			}
			// All tower and background object types seen across the 41 levels, in sorted order.
			Assert.Equal(new[] { "BlackHole", "DeathStar", "Defender", "FastShooter", "Fence", "GravityField", "Hint", "MoneyMaker", "Normal", "Quasar" },
				types.OrderBy(s => s));
		}
	}
}
