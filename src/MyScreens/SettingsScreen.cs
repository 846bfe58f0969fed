/*
 * Shows a framed settings panel with music and sound toggles. Activate looks up the frame pieces
 * in the menu texture atlas, calls SetBkgParams, and places two BooleanImageButton toggles inside
 * bkg_middle. After base activation it clears the transition offsets, shows the mouse and records
 * four empty-space rectangles around the panel. A toggle tap writes its new value to
 * SettingsManager, and the music toggle also starts or stops MusicManager. Draw paints the nine
 * frame pieces and fixed decorations, faded by TransitionAlpha, then lets the base draw on top;
 * cancelling hides the mouse again unless mouse input is selected, then exits.
 */
using System;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagementSample;
using Main;
using Main.Managers;
namespace MyScreens
{
	internal class SettingsScreen : PhoneMenuScreen
	{
		private Vector2 bkg_pos = Vector2.Zero;

		/// <summary>
		/// The panel is drawn by this screen, so the base background is turned off; the ViewRect
		/// set here is replaced by bkg_middle in Activate.
		/// </summary>
		public SettingsScreen() : base(String.Empty)
		{
			base.DrawBackground = false;
			base.DrawStripes = true;
			base.MoveButtons = false;
			base.TransitionOnTime = TimeSpan.FromSeconds(0.5);
			base.TransitionOffTime = TimeSpan.FromSeconds(0.5);
			this.ViewRect = new Rectangle(40, 30, 720, 420);
			this.BackText = "back";
            this.ShowExitButton = false;
		}

		public override void Activate(bool instancePreserved)
		{
			if (!instancePreserved)
			{
				this.SetScreenSize();
				this.spriteBatch = base.ScreenManager.SpriteBatch;
				this.font = base.ScreenManager.Font;
				this.background = base.ScreenManager.MenuTexure.SourceRectangle("set_background_middle");
				this.background_left = base.ScreenManager.MenuTexure.SourceRectangle("set_background_left");
				this.background_left_top = base.ScreenManager.MenuTexure.SourceRectangle("set_background_left_top");
				this.background_left_bottom = base.ScreenManager.MenuTexure.SourceRectangle("set_background_left_bottom");
				this.background_right = base.ScreenManager.MenuTexure.SourceRectangle("set_background_right");
				this.background_right_top = base.ScreenManager.MenuTexure.SourceRectangle("set_background_right_top");
				this.background_right_bottom = base.ScreenManager.MenuTexure.SourceRectangle("set_background_right_bottom");
				this.background_top = base.ScreenManager.MenuTexure.SourceRectangle("set_background_top");
				this.background_bottom = base.ScreenManager.MenuTexure.SourceRectangle("set_background_bottom");
				this.button_base = base.ScreenManager.MenuTexure.SourceRectangle("set_button_base");
				this.title_base = base.ScreenManager.MenuTexure.SourceRectangle("set_title_base");
				this.title = base.ScreenManager.MenuTexure.SourceRectangle("set_title");
				Rectangle sourceRectangle = base.ScreenManager.MenuTexure.SourceRectangle("set_button_indicator_on");
				Rectangle sourceRectangle2 = base.ScreenManager.MenuTexure.SourceRectangle("set_button_indicator_off");
				Rectangle sourceRectangle3 = base.ScreenManager.MenuTexure.SourceRectangle("SettingsbuttonSelectionRed");
				// Called before the buttons are placed, since their positions and ViewRect are
				// read from bkg_middle.
				this.SetBkgParams();
				BooleanImageButton booleanImageButton = new BooleanImageButton("music", SettingsManager.MusicOn, sourceRectangle, sourceRectangle2, sourceRectangle3);
				int num = 2;
				Vector2 textPosOffset = new Vector2(0f, 0f);
				// Vertical gap that spaces two buttons evenly in the 243-pixel button area: (243 −
				// 43 × 2) / 3 = 157 / 3 = 52 with integer division.
				int num2 = (243 - this.buttons_height * num) / (num + 1);
				// The music toggle sits frame_width in from the panel's left edge and one gap
				// below the 50-pixel title: y = bkg_middle.Y + 50 + 52.
				booleanImageButton.Position = new Vector2((float)(this.bkg_middle.X + this.frame_width), (float)(this.bkg_middle.Y + this.title_height + num2));
				booleanImageButton.Alpha = 0f;
				booleanImageButton.FillColor = Color.White;
				booleanImageButton.DrawText = true;
				booleanImageButton.Tapped += this.music_button_tapped;
				booleanImageButton.TextPosOffset = textPosOffset;
				base.MenuButtons.Add(booleanImageButton);
				booleanImageButton = new BooleanImageButton("sound", SettingsManager.SoundOn, sourceRectangle, sourceRectangle2, sourceRectangle3);
				// The sound toggle sits below the music toggle after a second gap: y =
				// bkg_middle.Y + 50 + 2 × 52 + 43 = bkg_middle.Y + 197.
				booleanImageButton.Position = new Vector2((float)(this.bkg_middle.X + this.frame_width), (float)(this.bkg_middle.Y + this.title_height + 2 * num2 + this.buttons_height));
				booleanImageButton.Alpha = 0f;
				booleanImageButton.FillColor = Color.White;
				booleanImageButton.DrawText = true;
				booleanImageButton.Tapped += this.sound_button_tapped;
				booleanImageButton.TextPosOffset = textPosOffset;
				base.MenuButtons.Add(booleanImageButton);
				base.Activate(instancePreserved);
				// Set after base.Activate so that any transition offsets the base assigns are
				// replaced with null.
				this.TransitionX1 = null;
				this.TransitionX2 = null;
				// The mouse is shown while settings are open; OnCancel hides it again unless the
				// input method is Mouse.
				base.ScreenManager.Game.IsMouseVisible = true;
				this.ViewRect = this.bkg_middle;
				// Left column from x = bo to ViewRect.X − bo, spanning the height between 27-pixel
				// top and bottom margins inset by bo; the third rectangle mirrors it on the right
				// of the panel.
				base.empty_space_rects.Add(new Rectangle(base.bo, 27 + base.bo, this.ViewRect.X - base.bo * 2, (int)base.CurrScreenSize.Y - 54 - base.bo * 2));
				// Strip above the panel, bo wider on each side. Its height is half the vertical
				// space the panel leaves, minus the 27 + bo top margin; with screen 480, panel 300
				// and bo 5 that is 480 − 27 − 5 − 300 − 90 = 58, the gap above a vertically
				// centred panel.
				base.empty_space_rects.Add(new Rectangle(this.ViewRect.X - base.bo, 27 + base.bo, this.ViewRect.Width + base.bo * 2, (int)base.CurrScreenSize.Y - 27 - base.bo - this.ViewRect.Height - ((int)base.CurrScreenSize.Y - this.ViewRect.Height) / 2));
				base.empty_space_rects.Add(new Rectangle(this.ViewRect.X + this.ViewRect.Width + base.bo, 27 + base.bo, (int)base.CurrScreenSize.X - this.ViewRect.X - this.ViewRect.Width - base.bo * 2, (int)base.CurrScreenSize.Y - 54 - base.bo * 2));
				// Strip below the panel, starting at its bottom edge, with the same height as the
				// strip above.
				base.empty_space_rects.Add(new Rectangle(this.ViewRect.X - base.bo, this.ViewRect.Y + this.ViewRect.Height, this.ViewRect.Width + base.bo * 2, (int)base.CurrScreenSize.Y - 27 - base.bo - this.ViewRect.Height - ((int)base.CurrScreenSize.Y - this.ViewRect.Height) / 2));
			}
		}

		private void playButton_Tapped(object sender, EventArgs e)
		{
			this.OnCancel();
		}

		protected override void OnCancel()
		{
			// The mouse stays visible only when the chosen input is Mouse; the screen then exits
			// before base cancel handling.
			if (SettingsManager.GameInput != InputMethod.Mouse)
			{
				base.ScreenManager.Game.IsMouseVisible = false;
			}
			this.ExitScreen();
			base.OnCancel();
		}

		private void music_button_tapped(object sender, EventArgs e)
		{
			BooleanButton booleanButton = sender as BooleanButton;
			// Value is read as the button's state after the tap and stored directly; turning music
			// on restarts the intro track, and turning it off stops playback.
			SettingsManager.MusicOn = booleanButton.Value;
			if (booleanButton.Value)
			{
				MusicManager.PlayIntro();
				return;
			}
			MusicManager.Stop();
		}

		private void sound_button_tapped(object sender, EventArgs e)
		{
			BooleanButton booleanButton = sender as BooleanButton;
			// Only stores the flag; no sound is started or stopped here.
			SettingsManager.SoundOn = booleanButton.Value;
		}

		private void input_button_tapped(object sender, EventArgs e)
		{
			BooleanButton booleanButton = sender as BooleanButton;
			if (booleanButton.Value)
			{
				SettingsManager.GameInput = InputMethod.Touch;
				return;
			}
			SettingsManager.GameInput = InputMethod.Mouse;
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			// Always passes false for coveredByOtherScreen, so the base update never treats this
			// screen as covered.
			base.Update(gameTime, otherScreenHasFocus, false);
		}

		public override void Draw(GameTime gameTime)
		{
			// All four channels scale with TransitionAlpha, so 0.5 gives 127 and the frame fades
			// as a premultiplied colour.
			int num = (int)(255f * base.TransitionAlpha);
			Color color = new Color(num, num, num, num);
			this.spriteBatch.Begin();
			base.ScreenManager.SpriteBatch.Draw(base.ScreenManager.MenuTexure.Texture, this.bkg_middle, new Rectangle?(this.background), color);
			base.ScreenManager.SpriteBatch.Draw(base.ScreenManager.MenuTexure.Texture, this.bkg_left, new Rectangle?(this.background_left), color);
			base.ScreenManager.SpriteBatch.Draw(base.ScreenManager.MenuTexure.Texture, this.bkg_left_top, new Rectangle?(this.background_left_top), color);
			base.ScreenManager.SpriteBatch.Draw(base.ScreenManager.MenuTexure.Texture, this.bkg_left_bottom, new Rectangle?(this.background_left_bottom), color);
			base.ScreenManager.SpriteBatch.Draw(base.ScreenManager.MenuTexure.Texture, this.bkg_top, new Rectangle?(this.background_top), color);
			base.ScreenManager.SpriteBatch.Draw(base.ScreenManager.MenuTexure.Texture, this.bkg_bottom, new Rectangle?(this.background_bottom), color);
			base.ScreenManager.SpriteBatch.Draw(base.ScreenManager.MenuTexure.Texture, this.bkg_right, new Rectangle?(this.background_right), color);
			base.ScreenManager.SpriteBatch.Draw(base.ScreenManager.MenuTexure.Texture, this.bkg_right_top, new Rectangle?(this.background_right_top), color);
			base.ScreenManager.SpriteBatch.Draw(base.ScreenManager.MenuTexure.Texture, this.bkg_right_bottom, new Rectangle?(this.background_right_bottom), color);
			// Decorations are placed at fixed offsets from bkg_middle by subtracting x and y:
			// button_base lands at (7, 7), title_base at (14, 41) and title at (20, 11).
			base.ScreenManager.SpriteBatch.Draw(base.ScreenManager.MenuTexure.Texture, new Vector2((float)(157 - this.x + this.bkg_middle.X), (float)(101 - this.y + this.bkg_middle.Y)), new Rectangle?(this.button_base), color);
			base.ScreenManager.SpriteBatch.Draw(base.ScreenManager.MenuTexure.Texture, new Vector2((float)(164 - this.x + this.bkg_middle.X), (float)(135 - this.y + this.bkg_middle.Y)), new Rectangle?(this.title_base), color);
			base.ScreenManager.SpriteBatch.Draw(base.ScreenManager.MenuTexure.Texture, new Vector2((float)(170 - this.x + this.bkg_middle.X), (float)(105 - this.y + this.bkg_middle.Y)), new Rectangle?(this.title), color);
			this.spriteBatch.End();
			// Runs after the frame batch ends, so whatever the base draws lands over the frame.
			base.Draw(gameTime);
		}

		private Rectangle ViewRect;

		/// <summary>
		/// Subtracted from the decoration coordinates in Draw to make them relative to bkg_middle.
		/// </summary>
		private int x = 150;

		private int y = 94;

		/// <summary>
		/// Horizontal inset of the toggles from bkg_middle's left edge.
		/// </summary>
		private int frame_width = 6;

		/// <summary>
		/// Space reserved above the first toggle for the title.
		/// </summary>
		private int title_height = 50;

		/// <summary>
		/// Toggle height used in the spacing arithmetic in Activate.
		/// </summary>
		private int buttons_height = 43;

		private int tottal_height = 243;
	}
}
