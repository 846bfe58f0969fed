using System;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using GameStateManagement;
using MyScreens;
using Ouya.Console.Api;

namespace Main.Screens
{
	/// <summary>
	/// Pop-up for typing a promo code, made like the leaderboard's name entry. Select sends the
	/// code to the store, back just closes. A refused code is shown in a MessageScreen.
	/// </summary>
	class PromoCodeInput : TextInputScreen
	{
		Task<bool> request;

		public PromoCodeInput()
			: base("enter promo code", "")
		{
		}

		protected override void Submit(string text)
		{
			request = OuyaFacade.CheckPromoCodeAsync(text.Replace(" ", ""));
		}

		public override void HandleInput(GameTime gameTime, InputState input)
		{
			if (request != null || IsExiting)
				return;
			base.HandleInput(gameTime, input);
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
	}
}
