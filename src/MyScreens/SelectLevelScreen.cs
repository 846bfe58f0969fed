/*
 * Shows the level picker. Activate builds one LevelButton per level from 1 to
 * SettingsManager.TotalLevelsNumber, unlocks those up to SettingsManager.MaxLevel, gives each its
 * stored score and builds the total-score label. Tapping a button stores its index in LevelIndex
 * and SettingsManager.CurrentLevel, then hands the ScreenManager a loading screen that opens
 * IntroScreen for level 1 or a GameplayScreen for any other level. DownloadFile fetches text
 * asynchronously, and its completion handler saves it to level.xml before taking the same
 * level-1-or-gameplay branch, using LevelIndex from the last selection. Cancelling loads the phone
 * main menu, and Draw adds the total score over the base menu.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using GameStateManagement;
using GameStateManagementSample;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Main;
using Main.Managers;
namespace MyScreens
{
	internal class SelectLevelScreen : LevelsMenuScreen
	{
		/// <summary>
		/// Starts the intro music as soon as the screen is constructed, before Activate runs.
		/// </summary>
		public SelectLevelScreen() : base(string.Empty)
		{
			MusicManager.PlayIntro();
		}

		public override void Activate(bool instancePreserved)
		{
			// Setup runs only when the instance is not preserved; running it again would add a
			// second set of buttons to MenuButtons.
			if (!instancePreserved)
			{
				this.spriteBatch = base.ScreenManager.SpriteBatch;
				this.font = base.ScreenManager.MainMenuTopTitle;
				this.ScreenSize = SettingsManager.ScreenSize;
				this.fullscreen = new Rectangle(0, 0, (int)this.ScreenSize.X, (int)this.ScreenSize.Y);
				base.menufont = base.ScreenManager.MainMenuTopTitle;
				base.scorefont = base.ScreenManager.LevelScoreFont;
				this.button_texture = base.ScreenManager.MenuTexure.SourceRectangle("LevelActive");
				this.button_texture_pressed = base.ScreenManager.MenuTexure.SourceRectangle("LevelActivePressed");
				this.button_texture_locked = base.ScreenManager.MenuTexure.SourceRectangle("LevelLocked");
				this.background_texture = base.ScreenManager.MenuTexure1.SourceRectangle("MainBackground");
				this.screen_indic = base.ScreenManager.MenuTexure.SourceRectangle("ScreenNotActive");
				this.screen_active_indic = base.ScreenManager.MenuTexure.SourceRectangle("ScreenActive");
				this.menu_strips = new Rectangle[2];
				this.menu_strips[0] = base.ScreenManager.MenuTexure.SourceRectangle("menu_strip_top");
				this.menu_strips[1] = base.ScreenManager.MenuTexure.SourceRectangle("menu_strip_bot");
				// i runs from 1 to TotalLevelsNumber inclusive, so button indices are 1-based and
				// match the level numbers passed to ScoreManager and the screens; with 10 levels
				// it creates buttons 1 through 10.
				for (int i = 1; i < SettingsManager.TotalLevelsNumber + 1; i++)
				{
					LevelButton levelButton = new LevelButton(i, i.ToString(), this.button_texture, this.button_texture_pressed, this.button_texture_locked, base.scorefont, base.ScreenManager);
					levelButton.Alpha = 1f;
					levelButton.FillColor = Color.White;
					levelButton.score = ScoreManager.GetScore(i);
					// A level is unlocked when its index is at most MaxLevel; with MaxLevel 3,
					// buttons 1 to 3 unlock and the rest keep the LevelLocked value they were
					// constructed with.
					if (SettingsManager.MaxLevel >= i)
					{
						levelButton.LevelLocked = false;
					}
					levelButton.Tapped += this.level_selected;
					base.MenuButtons.Add(levelButton);
				}
				this.hiscore = "total score: " + ScoreManager.TotalScore().ToString();
				// Right-aligns the label: x is the screen width minus a 10-pixel margin minus the
				// measured text width, e.g. 800 − 10 − 200 = 590 for a 200-pixel-wide string.
				this.right_shift = (int)this.ScreenSize.X - 10 - (int)base.menufont.MeasureString(this.hiscore).X;
				// Base activation runs last, once MenuButtons holds every level button.
				base.Activate(instancePreserved);
			}
		}

		private void playButton_Tapped(object sender, EventArgs e)
		{
			this.OnCancel();
		}

		private void LoadLevel(int level_index)
		{
			if (level_index == 1)
			{
				GameScreen[] screens = new GameScreen[]
				{
					new IntroScreen()
				};
				LoadingScreen.Load(base.ScreenManager, true, new PlayerIndex?(PlayerIndex.One), screens);
				return;
			}
			GameScreen[] screens2 = new GameScreen[]
			{
				new GameplayScreen(level_index)
			};
			LoadingScreen.Load(base.ScreenManager, true, new PlayerIndex?(PlayerIndex.One), screens2);
		}

		private void level_selected(object sender, EventArgs e)
		{
			// The sender is expected to be a LevelButton, as every button subscribed in Activate
			// is one; LevelIndex is kept so the download handler can reuse it.
			this.LevelIndex = (sender as LevelButton).LevelIndex;
			SettingsManager.CurrentLevel = this.LevelIndex;
			// Level 1 opens IntroScreen instead of a GameplayScreen; both branches pass true and
			// PlayerIndex.One.
			if (this.LevelIndex == 1)
			{
				GameScreen[] screens = new GameScreen[]
				{
					new IntroScreen()
				};
				LoadingScreen.Load(base.ScreenManager, true, new PlayerIndex?(PlayerIndex.One), screens);
				return;
			}
			GameScreen[] screens2 = new GameScreen[]
			{
				new GameplayScreen(this.LevelIndex)
			};
			LoadingScreen.Load(base.ScreenManager, true, new PlayerIndex?(PlayerIndex.One), screens2);
		}

		public void DownloadFile(string url)
		{
			WebClient webClient = new WebClient();
			webClient.DownloadStringCompleted += this.WebClientDownloadStringCompleted;
			webClient.DownloadStringAsync(new Uri(url));
		}

		public void WebClientDownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
		{
			// Counts every completion, successful or not.
			this.times_tryed++;
			if (e.Error == null)
			{
				string result = e.Result;
				IsolatedStorageFile userStoreForApplication = IsolatedStorageFile.GetUserStoreForApplication();
				// FileMode.Create replaces any earlier level.xml, so only the latest download is
				// kept.
				IsolatedStorageFileStream stream = userStoreForApplication.OpenFile("level.xml", FileMode.Create);
				StreamWriter streamWriter = new StreamWriter(stream);
				streamWriter.Write(result);
				// Closing the writer flushes the text and closes the isolated storage stream
				// before the level is loaded.
				streamWriter.Close();
				if (this.LevelIndex == 1)
				{
					GameScreen[] screens = new GameScreen[]
					{
						new IntroScreen()
					};
					LoadingScreen.Load(base.ScreenManager, true, new PlayerIndex?(PlayerIndex.One), screens);
					return;
				}
				// A successful download starts gameplay with the extra -1 argument; the error
				// branch below uses the single-argument constructor.
				GameScreen[] screens2 = new GameScreen[]
				{
					new GameplayScreen(this.LevelIndex, -1)
				};
				LoadingScreen.Load(base.ScreenManager, true, new PlayerIndex?(PlayerIndex.One), screens2);
				return;
			}
			else
			{
				// On error nothing is written and the selected level still loads.
				if (this.LevelIndex == 1)
				{
					GameScreen[] screens3 = new GameScreen[]
					{
						new IntroScreen()
					};
					LoadingScreen.Load(base.ScreenManager, true, new PlayerIndex?(PlayerIndex.One), screens3);
					return;
				}
				GameScreen[] screens4 = new GameScreen[]
				{
					new GameplayScreen(this.LevelIndex)
				};
				LoadingScreen.Load(base.ScreenManager, true, new PlayerIndex?(PlayerIndex.One), screens4);
				return;
			}
		}

		private void back_tapped(object sender, EventArgs e)
		{
			this.OnCancel();
		}

		protected override void OnCancel()
		{
			base.OnCancel();
			// Returns to the phone main menu, passing false where the level loads pass true.
			GameScreen[] screens = new GameScreen[]
			{
				new PhoneMainMenuScreen()
			};
			LoadingScreen.Load(base.ScreenManager, false, new PlayerIndex?(PlayerIndex.One), screens);
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

		public override void HandleInput(GameTime gameTime, InputState input)
		{
			base.HandleInput(gameTime, input);
		}

		public override void Draw(GameTime gameTime)
		{
			base.Draw(gameTime);
			int num = (int)(255f * base.TransitionAlpha);
			Color color = new Color(num, num, num, 1);
			this.spriteBatch.Begin();
			// The label's y is 28 × TransitionAlpha minus top_title_y_offset, so it slides down as
			// the screen transitions on; when fully on it sits at 28 − offset, drawn at
			// title_font_scale.
			this.spriteBatch.DrawString(base.menufont, this.hiscore, new Vector2((float)this.right_shift, 28f * base.TransitionAlpha - base.top_title_y_offset), Color.White, 0f, Vector2.Zero, base.title_font_scale, SpriteEffects.None, 0f);
			this.spriteBatch.End();
		}

		private Rectangle button_texture;

		private Rectangle button_texture_pressed;

		private Rectangle button_texture_locked;

		private SpriteBatch spriteBatch;

		private SpriteFont font;

		private Vector2 ScreenSize;

		private Rectangle fullscreen;

		private string hiscore;

		private int right_shift;

		private int LevelIndex;

		private int times_tryed;
	}
}
