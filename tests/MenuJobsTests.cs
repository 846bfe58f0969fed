/*
 * Drives the main menu's jobs with made-up gamepad presses on the shared game and checks the
 * screens and saved state they leave. The constructor records the screen stack and the raw bytes
 * of the two save files. Dispose writes those bytes back, or deletes a file that did not exist,
 * and reloads settings and scores. It then removes the screens a test added, or every screen plus
 * a new main menu if an original screen left. Tests feed input only through Press, Choose and
 * Until, and Field reads private state by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using GameStateManagementSample;
using Main.Managers;
using MyScreens;
using Xunit;

namespace TowerWars.Tests
{
	/// <summary>
	/// The menu jobs as a player reaches them from the main menu. Every test puts back the saved
	/// settings and scores and leaves a main menu on top.
	/// </summary>
	[Collection("Game")]
	public class MenuJobsTests : IDisposable
	{
		readonly GameFixture game;
		/// <summary>
		/// Screens present at the start; Dispose uses them to find added screens and to notice a
		/// main menu that exited.
		/// </summary>
		readonly GameScreen[] before;
		/// <summary>
		/// Maps a file name to its bytes, or to null when the file was absent, so Dispose deletes
		/// it rather than writing it.
		/// </summary>
		readonly Dictionary<string, byte[]> saved = new Dictionary<string, byte[]>();

		public MenuJobsTests(GameFixture game)
		{
			this.game = game;
			before = game.Screens.GetScreens();
			foreach (string name in new[] { "settings.ti", "scores.xml" })
				saved[name] = Read(name);
		}

		public void Dispose()
		{
			IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
			foreach (KeyValuePair<string, byte[]> file in saved)
				if (file.Value == null) store.DeleteFile(file.Key);
				else using (Stream s = store.OpenFile(file.Key, FileMode.Create)) s.Write(file.Value, 0, file.Value.Length);
			SettingsManager.Load();
			new ScoreManager(game.Game);	// its constructor rereads the saved scores

			// Iterating the array GetScreens returns lets RemoveScreen run inside the loop.
			bool menuLeft = before.Any(s => s.IsExiting || !game.Screens.GetScreens().Contains(s));
			foreach (GameScreen s in game.Screens.GetScreens())
				if (menuLeft || !before.Contains(s))
					game.Screens.RemoveScreen(s);
			if (menuLeft)
				game.Screens.AddScreen(new PhoneMainMenuScreen(), null);
		}

		static byte[] Read(string name)
		{
			IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication();
			if (!store.FileExists(name))
				return null;
			using (Stream s = store.OpenFile(name, FileMode.Open))
			using (MemoryStream m = new MemoryStream())
			{
				s.CopyTo(m);
				return m.ToArray();
			}
		}

		// One new gamepad press, handed to the top screen as ScreenManager does, then one frame.
		void Press(Buttons button)
		{
			InputState input = new InputState();
			input.Update();
			input.CurrentGamePadStates[0] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, button);
			game.Top.HandleInput(new GameTime(), input);
			game.Frames(1);
		}

		// Moves the main menu's highlight down to the button and selects it.
		void Choose(int button)
		{
			PhoneMainMenuScreen menu = Assert.IsType<PhoneMainMenuScreen>(game.Top);
			// Capped at six presses, and A is pressed even if the target was never reached, so a
			// wrong menu shows up in later asserts; from button 0, Choose(2) presses down twice.
			for (int i = 0; i < 6 && Field<int>(menu, "active_button") != button; i++)
				Press(Buttons.DPadDown);
			Press(Buttons.A);
		}

		// Runs frames until the condition holds, for at most ten seconds of game time.
		void Until(Func<bool> done)
		{
			for (int i = 0; i < 600 && !done(); i++)
				game.Frames(1);
			// Fails the test if the condition still does not hold after the last frame.
			Assert.True(done());
		}

		static T Field<T>(object o, string name)
		{
			// DeclaredOnly finds fields of one exact type, so the walk up BaseType reaches private
			// fields that base classes declare.
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (f != null)
					return (T)f.GetValue(o);
			}
			throw new MissingFieldException(o.GetType().Name, name);
		}

		[Fact]
		public void PlayOpensLevelSelectThenLevelOneThroughItsStory()
		{
			// MaxLevel 3 unlocks the first three buttons, and the saved 123 for level 2 appears on
			// the second button while unplayed levels show -1.
			SettingsManager.MaxLevel = 3;
			ScoreManager.UpdateScore(2, 123, 60);
			Difficulty difficulty = SettingsManager.DifficultyLevel;

			Choose(0);
			Until(() => game.Top is SelectLevelScreen);
			List<LevelButton> levels = Field<List<LevelButton>>(game.Top, "LevelButtons");
			Assert.Equal(SettingsManager.TotalLevelsNumber, levels.Count);
			Assert.Equal(new[] { false, false, false, true }, levels.Take(4).Select(b => b.LevelLocked));
			Assert.Equal(new[] { -1, 123, -1 }, levels.Take(3).Select(b => b.score));

			Press(Buttons.Y);
			// Reloading from storage shows the difficulty change was saved, not only held in
			// memory.
			SettingsManager.Load();
			Assert.NotEqual(difficulty, SettingsManager.DifficultyLevel);

			Press(Buttons.DPadLeft);
			Press(Buttons.DPadLeft);
			// The level this starts is checked below to be level 1.
			Press(Buttons.A);
			Until(() => game.Top is IntroScreen);
			// Presses B on every frame while an intro is on top, because more than one intro page
			// may need skipping.
			Until(() => { if (game.Top is IntroScreen) Press(Buttons.B); return !(game.Top is IntroScreen); });
			// The gameplay screen need not be on top, so the whole stack is searched.
			Until(() => game.Screens.GetScreens().OfType<GameplayScreen>().Any());
			Assert.Equal(1, Field<int>(game.Screens.GetScreens().OfType<GameplayScreen>().Single(), "Level"));
		}

		[Fact]
		public void ControlsPagesTurnLeftAndRightAndBackLeaves()
		{
			Choose(4);
			TutorialScreen tutorial = Assert.IsType<TutorialScreen>(game.Top);
			int first = Field<int>(tutorial, "CurrentScreen");
			Press(Buttons.DPadRight);
			Until(() => Field<int>(tutorial, "CurrentScreen") == first + 1);
			Press(Buttons.DPadLeft);
			// Two presses back from the second page land one page before the first, which the next
			// check confirms.
			Press(Buttons.DPadLeft);
			Until(() => Field<int>(tutorial, "CurrentScreen") == first - 1);

			Press(Buttons.B);
			Until(() => game.Top is PhoneMainMenuScreen);
		}

		[Fact]
		public void SettingsTogglesMusicAndSoundAndSavesThem()
		{
			bool music = SettingsManager.MusicOn, sound = SettingsManager.SoundOn;
			Choose(2);
			Assert.IsType<SettingsScreen>(game.Top);
			// A toggles the highlighted music entry, and after one step down the next A toggles
			// sound.
			Press(Buttons.A);
			Press(Buttons.DPadDown);
			Press(Buttons.A);

			SettingsManager.Load();
			Assert.Equal(!music, SettingsManager.MusicOn);
			Assert.Equal(!sound, SettingsManager.SoundOn);
			Press(Buttons.B);
			Until(() => game.Top is PhoneMainMenuScreen);
		}

		[Fact]
		public void BackOnTheMainMenuGoesToTheHomeScreen()
		{
			Assert.IsType<PhoneMainMenuScreen>(game.Top);
			Press(Buttons.B);

			Android.Content.Intent home = game.Screens.CurrentActivity.LastIntent;
			Assert.Equal(Android.Content.Intent.ActionMain, home.Action);
			Assert.Equal(new[] { Android.Content.Intent.CategoryHome }, home.Categories);
			// Leaving for the home screen keeps the menu on the stack.
			Assert.IsType<PhoneMainMenuScreen>(game.Top);
		}
	}
}
