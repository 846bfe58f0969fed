using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using GameStateManagement;
using GameStateManagementSample;
using Main;
using Main.Managers;
using Main.Towers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MyScreens;
using Xunit;

namespace TowerWars.Tests
{
	/// <summary>
	/// Playing a level with the gamepad, pausing it, winning and losing it, as a player does. Every
	/// test puts back the saved settings and scores and leaves the main menu on top.
	/// </summary>
	[Collection("Game")]
	public class PlayTests : IDisposable
	{
		readonly GameFixture game;
		readonly GameScreen[] before;
		readonly Dictionary<string, byte[]> saved = new Dictionary<string, byte[]>();
		// In-level control needs a connected pad (Level.InputHandling).
		readonly InputState pad = new InputState();

		public PlayTests(GameFixture game)
		{
			this.game = game;
			before = game.Screens.GetScreens();
			pad.GamePadWasConnected[0] = true;
			foreach (string name in new[] { "settings.ti", "scores.xml" })
				if (Store.FileExists(name))
					using (Stream s = Store.OpenFile(name, FileMode.Open))
					using (MemoryStream copy = new MemoryStream())
					{
						s.CopyTo(copy);
						saved[name] = copy.ToArray();
					}
			SettingsManager.DifficultyLevel = Difficulty.Normal;
		}

		public void Dispose()
		{
			foreach (string name in new[] { "settings.ti", "scores.xml" })
				if (saved.ContainsKey(name))
					using (Stream s = Store.OpenFile(name, FileMode.Create)) s.Write(saved[name], 0, saved[name].Length);
				else if (Store.FileExists(name))
					Store.DeleteFile(name);
			SettingsManager.Load();
			new ScoreManager(game.Game);	// its constructor rereads the saved scores

			foreach (GameScreen s in game.Screens.GetScreens())
				if (!before.Contains(s) || s.IsExiting)
					game.Screens.RemoveScreen(s);
			if (game.Screens.GetScreens().Length == 0)
				game.Screens.AddScreen(new PhoneMainMenuScreen(), null);
		}

		static IsolatedStorageFile Store { get { return IsolatedStorageFile.GetUserStoreForApplication(); } }

		// The pad held this way for n frames: each frame the top screen gets it as ScreenManager
		// hands it over, then the frame runs.
		void Hold(int frames, float rightTrigger, Vector2 leftStick, params Buttons[] buttons)
		{
			for (int i = 0; i < frames; i++)
			{
				pad.LastGamePadStates[0] = pad.CurrentGamePadStates[0];
				pad.CurrentGamePadStates[0] = new GamePadState(leftStick, Vector2.Zero, 0f, rightTrigger, buttons);
				game.Top.HandleInput(new GameTime(), pad);
				game.Frames(1);
			}
		}

		void Press(Buttons button)
		{
			Hold(1, 0f, Vector2.Zero, button);
			Hold(1, 0f, Vector2.Zero);
		}

		// Moves a menu's highlight to the button and selects it.
		void Choose(int button)
		{
			for (int i = 0; i < 8 && Field<int>(game.Top, "active_button") != button; i++)
				Press(Buttons.DPadDown);
			Press(Buttons.A);
		}

		// Runs frames until the condition holds, for at most that many seconds of game time.
		void Until(Func<bool> done, double seconds = 10)
		{
			Stopwatch clock = Stopwatch.StartNew();
			while (!done() && clock.Elapsed.TotalSeconds < seconds)
				game.Frames(1);
			Assert.True(done());
		}

		static T Field<T>(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (f != null)
					return (T)f.GetValue(o);
			}
			throw new MissingFieldException(o.GetType().Name, name);
		}

		// Starts the level as the level select does, over the main menu.
		GameplayScreen Start(int level)
		{
			GameplayScreen screen = new GameplayScreen(level);
			game.Screens.AddScreen(screen, PlayerIndex.One);
			game.Frames(1);
			return screen;
		}

		static List<Tower> Towers(GameplayScreen screen)
		{
			return Field<Level>(screen, "GameLevel").home_manager.Towers;
		}

		// Every tower changes hands through its own Team, as a capture does; the level's end shows
		// after GameplayScreen's 1.5 s.
		T End<T>(GameplayScreen screen, int team) where T : GameScreen
		{
			foreach (Tower tower in Towers(screen))
				tower.Team = team;
			Until(() => game.Screens.GetScreens().OfType<T>().Any());
			return game.Screens.GetScreens().OfType<T>().Single();
		}

		static int Saved(int level, string what)
		{
			if (!Store.FileExists("scores.xml"))
				return 0;
			using (Stream s = Store.OpenFile("scores.xml", FileMode.Open))
				return XDocument.Load(s).Descendants("Level").Where(e => (int)e.Attribute("Num") == level).Select(e => (int)e.Attribute(what)).SingleOrDefault();
		}

		[Fact]
		public void IntroClosesOnceThenStickAndAttackCaptureATowerAndAnUnlockedStormFalls()
		{
			SettingsManager.UnlockSuperAttacks(3);	// fire asteroid and fire storm, as winning levels 2 and 3 gives
			int storms = SettingsManager.AsteroidAttack;
			GameplayScreen level = Start(1);
			Assert.True(Field<int>(Field<TutorialInfo>(level, "tutorial_info"), "glow_size") > 0);	// the tutorial's glow is drawn this size
			Until(() => game.Top is GameMessage);
			Press(Buttons.A);
			Until(() => game.Top == level);
			game.Frames(5);
			Assert.Empty(game.Screens.GetScreens().OfType<GameMessage>());

			Press(Buttons.DPadLeft);	// from the fire asteroid to the fire storm
			Press(Buttons.X);
			Assert.Equal(storms - 1, SettingsManager.AsteroidAttack);
			Assert.True(Field<int>(level, "score") < 400);	// a super attack costs 100 of the 499 points

			Hold(30, 1f, Vector2.UnitX);	// R2 held, stick right: the pointer runs to the enemy tower
			Hold(1, 1f, Vector2.Zero);	// stick let go: it settles on that tower
			Hold(1, 1f, Vector2.Zero, Buttons.A);	// O: half of the tower's energy at it
			Hold(1, 0f, Vector2.Zero);
			Until(() => Towers(level)[1].Team == Utils.MyTeam, 30);	// 10 beats it only after the storm's 10
		}

		[Fact]
		public void PauseTogglesMusicAndSoundShowsControlsResumesRestartsAndLeaves()
		{
			bool music = SettingsManager.MusicOn, sound = SettingsManager.SoundOn;
			GameplayScreen level = Start(4);
			Press(Buttons.Start);
			PhonePauseScreen pause = Assert.IsType<PhonePauseScreen>(game.Top);
			Choose(2);
			Choose(3);
			Assert.Equal(new[] { !music, !sound }, new[] { SettingsManager.MusicOn, SettingsManager.SoundOn });
			Choose(4);
			TutorialScreen controls = Assert.IsType<TutorialScreen>(game.Top);
			Press(Buttons.DPadRight);
			Until(() => Field<int>(controls, "CurrentScreen") == 2);
			Press(Buttons.B);
			Until(() => game.Top == pause);
			Choose(0);
			Until(() => game.Top == level && level.IsActive);

			int played = Saved(4, "TimesPlayed");
			Press(Buttons.B);
			Choose(1);
			Until(() => game.Top is GameplayScreen && game.Top != level);
			Assert.Equal(played + 1, Saved(4, "TimesPlayed"));
			Press(Buttons.Back);
			Choose(5);
			Until(() => game.Top is PhoneMainMenuScreen);
			Assert.Equal(played + 2, Saved(4, "TimesPlayed"));
		}

		[Fact]
		public void WinGivesGemsForANewBestUnlocksAndSavesThenArmoryRestartAndContinue()
		{
			SettingsManager.MaxLevel = 4;
			int gems = SettingsManager.Coins;
			GameplayScreen level = Start(4);
			WinScreen win = End<WinScreen>(level, Utils.MyTeam);
			SettingsManager.Load();
			Assert.Equal(new[] { gems + 3, 5 }, new[] { SettingsManager.Coins, SettingsManager.MaxLevel });
			Assert.True(SettingsManager.FreezeAttackCanUse);	// level 5 brings the ice asteroid
			Assert.True(Saved(4, "Score") > 0);

			Choose(2);
			Until(() => game.Top is ShopScreen);
			Press(Buttons.B);
			Until(() => game.Top == win);
			Choose(1);
			Until(() => game.Top is GameplayScreen && game.Top != level);
			End<WinScreen>((GameplayScreen)game.Top, Utils.MyTeam);
			Choose(0);
			Until(() => game.Top is GameplayScreen && Field<int>(game.Top, "Level") == 5);
		}

		[Fact]
		public void WinningTheLastTrialLevelWithThePackLockedEndsTheTrial()
		{
			SettingsManager.LevelPackLocked = true;
			int last = SettingsManager.TotalDemoLevelsNumber;
			SettingsManager.MaxLevel = last;
			WinScreen win = End<WinScreen>(Start(last), Utils.MyTeam);
			MessageScreen message = null;
			Until(() => (message = game.Top as MessageScreen) != null);
			Assert.Equal("You've just completed trial version", message.Title);
			Assert.Equal(last, SettingsManager.MaxLevel);
			Assert.Equal(3, Field<List<Button>>(win, "menuButtons").Count);	// no Continue
			Press(Buttons.A);
			Until(() => game.Top == win);
			Choose(2);
			Until(() => game.Top is PhoneMainMenuScreen);
		}

		[Fact]
		public void WinningTheLastLevelShowsTheFinalScreenWhichLeavesToTheMenu()
		{
			int gems = SettingsManager.Coins;
			GameplayScreen level = Start(SettingsManager.TotalLevelsNumber);
			Until(() => game.Top is GameMessage);
			Press(Buttons.A);
			Until(() => game.Top == level);
			End<FinalScreen>(level, Utils.MyTeam);
			Assert.Equal(gems + 1, SettingsManager.Coins);
			Until(() => { Press(Buttons.B); return !(game.Top is FinalScreen); });
			Until(() => game.Top is PhoneMainMenuScreen);
		}

		[Fact]
		public void LossIsCountedThenArmoryRestartAndMainMenu()
		{
			int lost = Saved(6, "TimesLost");
			GameplayScreen level = Start(6);
			LooseScreen loss = End<LooseScreen>(level, 2);
			Assert.Equal(lost + 1, Saved(6, "TimesLost"));

			Choose(1);
			Until(() => game.Top is ShopScreen);
			Press(Buttons.B);
			Until(() => game.Top == loss);
			Choose(0);
			Until(() => game.Top is GameplayScreen && game.Top != level);
			End<LooseScreen>((GameplayScreen)game.Top, 2);
			Choose(2);
			Until(() => game.Top is PhoneMainMenuScreen);
		}
	}
}
