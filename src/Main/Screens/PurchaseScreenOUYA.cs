using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using GameStateManagement;
using MyScreens;
using Ouya.Console.Api;

namespace Main.Screens
{
	/// <summary>
	/// Buys a real-money shop item from the console store. The request goes out when the screen is
	/// activated; the first update after the store has answered hands the answer to the shop and
	/// closes the screen.
	/// </summary>
	class PurchaseScreenOUYA : GameScreen
	{
		// Indexed by the product number ShopScreen passes: 0 the full game, 1-3 the gem packs.
		static readonly string[] ProductIds = { "full_game", "gems_15", "gems_45", "gems_100" };
		static readonly int[] Gems = { 0, 15, 45, 100 };

		int product;
		ShopScreen shop;
		StoreItem item;
		Task<bool> request;

		public PurchaseScreenOUYA(int product, ShopScreen shop, StoreItem item)
		{
			this.product = product;
			this.shop = shop;
			this.item = item;
		}

		public override void Activate(bool instancePreserved)
		{
			request = OuyaFacade.RequestPurchaseAsync(new Product(ProductIds[product], item.Title));
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			if (request == null || !request.IsCompleted)
				return;

			bool paid = request.Result;
			request = null;
			ExitScreen();

			if (!paid)
			{
				shop.PurchaseFail();
				shop.ErrorMsg(1);
			}
			else if (product == 0)
				shop.UnlockAds();
			else
				shop.AddGems(Gems[product]);
		}
	}
}
