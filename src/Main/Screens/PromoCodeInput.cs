using System;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using MyScreens;
using Ouya.Console.Api;

namespace Main.Screens
{
	/// <summary>
	/// Pop-up for typing a promo code: up/down changes the character under the cursor, left/right
	/// moves the cursor, letter and digit keys type directly. Select sends the code to the store,
	/// back just closes. A refused code is shown in a MessageScreen. Looks like LeaderboardInput.
	/// </summary>
	class PromoCodeInput : GameScreen
	{
		const string Chars = " ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";

		char[] code = new string(' ', 10).ToCharArray();
		int cursor;
		Task<bool> request;

		InputAction up, down, left, right, select, cancel;

		SpriteBatch spriteBatch;
		SpriteFont menufont;
		string title = "enter promo code";
		Vector2 ScreenSize, title_pos;
		Rectangle key, key_active, button_select, button_back;
		int key_x, key_y, key_width, key_height, key_space;

		public PromoCodeInput()
		{
			TransitionOnTime = TimeSpan.FromSeconds(0.3);
			TransitionOffTime = TimeSpan.FromSeconds(0.3);

			up = new InputAction(new Buttons[] { Buttons.DPadUp, Buttons.LeftThumbstickUp }, new Keys[] { Keys.Up }, true);
			down = new InputAction(new Buttons[] { Buttons.DPadDown, Buttons.LeftThumbstickDown }, new Keys[] { Keys.Down }, true);
			left = new InputAction(new Buttons[] { Buttons.DPadLeft, Buttons.LeftThumbstickLeft }, new Keys[] { Keys.Left }, true);
			right = new InputAction(new Buttons[] { Buttons.DPadRight, Buttons.LeftThumbstickRight }, new Keys[] { Keys.Right }, true);
			select = new InputAction(new Buttons[] { Buttons.A, Buttons.Start }, new Keys[] { Keys.Enter }, true);
			cancel = new InputAction(new Buttons[] { Buttons.B, Buttons.Back }, new Keys[] { Keys.Escape }, true);
		}

		public override void Activate(bool instancePreserved)
		{
			spriteBatch = ScreenManager.SpriteBatch;
			menufont = ScreenManager.MainMenuTopTitle;
			ScreenSize = Main.Managers.SettingsManager.ScreenSize;

			// Ten keys in a row, scaled from the 800x480 reference layout as in MessageScreen.
			key = ScreenManager.MenuTexure.SourceRectangle("b1");
			key_active = ScreenManager.MenuTexure.SourceRectangle("b_p");
			key_width = (int)(ScreenManager.MenuTexure.SourceRectangle("b").Width * ScreenSize.X / 800);
			key_height = (int)(ScreenManager.MenuTexure.SourceRectangle("b").Height * ScreenSize.Y / 480);
			key_space = (int)(6 * ScreenSize.Y / 480);
			key_x = ((int)ScreenSize.X - key_width * code.Length - key_space * (code.Length - 1)) / 2;
			key_y = ((int)ScreenSize.Y - key_height) / 2;

			Vector2 title_size = ScreenManager.MessageTitleFont.MeasureString(title);
			title_pos = new Vector2((ScreenSize.X - title_size.X) / 2, key_y - title_size.Y - 20);

			button_select = ScreenManager.MenuTexure1.SourceRectangle("OUYA_O");
			button_back = ScreenManager.MenuTexure1.SourceRectangle("OUYA_A");
		}

		public override void HandleInput(GameTime gameTime, InputState input)
		{
			PlayerIndex player;

			if (request != null || IsExiting)
				return;

			if (cancel.Evaluate(input, ControllingPlayer, out player))
				ExitScreen();
			else if (select.Evaluate(input, ControllingPlayer, out player))
				request = OuyaFacade.CheckPromoCodeAsync(new string(code).Replace(" ", ""));
			else if (up.Evaluate(input, ControllingPlayer, out player))
				code[cursor] = Chars[(Chars.IndexOf(code[cursor]) + 1) % Chars.Length];
			else if (down.Evaluate(input, ControllingPlayer, out player))
				code[cursor] = Chars[(Chars.IndexOf(code[cursor]) + Chars.Length - 1) % Chars.Length];
			else if (left.Evaluate(input, ControllingPlayer, out player))
				cursor = Math.Max(cursor - 1, 0);
			else if (right.Evaluate(input, ControllingPlayer, out player))
				cursor = Math.Min(cursor + 1, code.Length - 1);

			// Keys.Space, Keys.D0..D9 and Keys.A..Z have the codes of the characters they type.
			for (Keys k = Keys.Space; k <= Keys.Z; k++)
			{
				if (Chars.IndexOf((char)k) >= 0 && input.IsNewKeyPress(k, ControllingPlayer, out player))
				{
					code[cursor] = (char)k;
					cursor = Math.Min(cursor + 1, code.Length - 1);
				}
			}
			if (input.IsNewKeyPress(Keys.Back, ControllingPlayer, out player))
			{
				cursor = Math.Max(cursor - 1, 0);
				code[cursor] = ' ';
			}
		}

		/// <summary>
		/// Once the store has answered the screen closes; a refusal is shown on top of the shop.
		/// </summary>
		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			if (request == null || !request.IsCompleted)
				return;

			if (!request.Result)
				ScreenManager.AddScreen(new MessageScreen("Invalid promo code", new string[] { "please check the code and try again" }), ControllingPlayer);
			request = null;
			ExitScreen();
		}

		public override void Draw(GameTime gameTime)
		{
			ScreenManager.FadeBackBufferToBlack(TransitionAlpha * 0.9f);

			spriteBatch.Begin();
			spriteBatch.DrawString(ScreenManager.MessageTitleFont, title, title_pos, Color.White * TransitionAlpha);

			// The key under the cursor is drawn pressed, with white text like a pressed button.
			for (int i = 0; i < code.Length; i++)
			{
				Rectangle dest = new Rectangle(key_x + i * (key_width + key_space), key_y, key_width, key_height);
				spriteBatch.Draw(ScreenManager.MenuTexure.Texture, dest, i == cursor ? key_active : key, Color.White * TransitionAlpha);

				string c = code[i].ToString();
				Vector2 size = ScreenManager.MessageTitleFont.MeasureString(c);
				Color text_color = i == cursor ? Color.White : new Color(138, 0, 255);
				spriteBatch.DrawString(ScreenManager.MessageTitleFont, c, new Vector2(dest.Center.X - size.X / 2, dest.Center.Y - size.Y / 2), text_color * TransitionAlpha);
			}

			string help = "up/down: letter   left/right: move";
			Vector2 help_size = ScreenManager.MessageTextFont.MeasureString(help);
			spriteBatch.DrawString(ScreenManager.MessageTextFont, help, new Vector2((ScreenSize.X - help_size.X) / 2, key_y + key_height + 20), Color.White * TransitionAlpha);

			DrawHint(button_select, "submit", ScreenSize.X / 2 - 160);
			DrawHint(button_back, "cancel", ScreenSize.X / 2 + 40);
			spriteBatch.End();
		}

		// A gamepad button icon, 27 px tall like in MessageScreen, followed by its label.
		void DrawHint(Rectangle icon, string text, float x)
		{
			float scale = 27f / icon.Height;
			spriteBatch.Draw(ScreenManager.MenuTexure1.Texture, new Vector2(x, ScreenSize.Y - 27), icon, Color.White * TransitionAlpha, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
			spriteBatch.DrawString(menufont, text, new Vector2(x + icon.Width * scale + 10, ScreenSize.Y - 27), Color.White * TransitionAlpha);
		}
	}
}
