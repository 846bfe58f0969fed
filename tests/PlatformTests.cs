using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using GameStateManagement;
using GameStateManagementSample;
using Main.Managers;
using MyScreens;
using Ouya.Console.Api;
using Xunit;

namespace TowerWars.Tests
{
	[Collection("Game")]
	public class PlatformTests : IDisposable
	{
		readonly GameFixture game;
		readonly GameScreen[] before;

		public PlatformTests(GameFixture game)
		{
			this.game = game;
			before = game.Screens.GetScreens();
		}

		public void Dispose()
		{
			OuyaFacade.AnswerPaid = false;
			foreach (GameScreen s in game.Screens.GetScreens().Except(before))
				game.Screens.RemoveScreen(s);
		}

		// One new gamepad press, handed to the screen as ScreenManager does.
		static void Press(GameScreen screen, Buttons button)
		{
			InputState input = new InputState();
			input.Update();
			input.CurrentGamePadStates[0] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, button);
			screen.HandleInput(new GameTime(), input);
		}

		// Picks "15 gems" in the armory (down, select to open the row, select to buy) and lets the
		// purchase screen hear the store's answer. The shop buys only when the score server
		// answers (Utils.CheckInternet), so a local listener stands for it meanwhile.
		int BuyFifteenGems()
		{
			int coins = SettingsManager.Coins;
			string address = ScoreManager.ServerAddress;
			TcpListener server = new TcpListener(IPAddress.Loopback, 0);
			server.Start();
			try
			{
				ScoreManager.ServerAddress = "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port + "/";
				ShopScreen shop = new ShopScreen();
				game.Screens.AddScreen(shop, null);
				game.Frames(1);
				Press(shop, Buttons.DPadDown);
				Press(shop, Buttons.A);
				Press(shop, Buttons.A);
				game.Frames(2);
			}
			finally
			{
				ScoreManager.ServerAddress = address;
				server.Stop();
			}
			return SettingsManager.Coins - coins;
		}

		[Fact]
		public void UnpaidPurchaseShowsTheFailureAndAddsNoGems()
		{
			Assert.Equal(0, BuyFifteenGems());
			Assert.Equal("Error while purchasing", Assert.IsType<MessageScreen>(game.Top).Title);
		}

		[Fact]
		public void PaidPurchaseAddsThePacksGems()
		{
			OuyaFacade.AnswerPaid = true;
			Assert.Equal(15, BuyFifteenGems());
			Assert.IsType<ShopScreen>(game.Top);
		}

		[Fact]
		public void ContactUsSendsTheFeedbackMail()
		{
			PhoneMainMenuScreen menu = new PhoneMainMenuScreen();
			game.Screens.AddScreen(menu, null);
			Press(menu, Buttons.DPadUp);	// wraps round to the last button, "Contact us"
			Press(menu, Buttons.A);
			AboutScreen about = Assert.IsType<AboutScreen>(game.Top);
			Press(about, Buttons.DPadDown);
			Press(about, Buttons.A);

			Android.Content.Intent mail = game.Screens.CurrentActivity.LastIntent;
			Assert.Equal(Android.Content.Intent.ActionSend, mail.Action);
			Assert.Equal(new[] { "contact@studio.example" }, (string[])mail.Extras[Android.Content.Intent.ExtraEmail]);
			Assert.Equal("Tower Invaders Android feedback", mail.Extras[Android.Content.Intent.ExtraSubject]);
		}
	}
}
