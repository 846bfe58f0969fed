// Stand-in for the OUYA console store (ODK, namespace Ouya.Console.Api), which cannot be had here.
// There is no store to pay: every purchase request answers unpaid and every promo code is refused.
// Only a test's own call sets AnswerPaid; nothing here sets it.

using System.Threading.Tasks;

namespace Ouya.Console.Api
{
	public class Product
	{
		public string Identifier;
		public string Name;

		public Product (string identifier, string name)
		{
			Identifier = identifier;
			Name = name;
		}
	}

	public static class OuyaFacade
	{
		public static bool AnswerPaid;

		public static Task<bool> RequestPurchaseAsync (Product product)
		{
			System.Console.WriteLine ("Purchase request: " + product.Identifier + " (" + product.Name + ") -> " + (AnswerPaid ? "paid" : "unpaid"));
			return Task.FromResult (AnswerPaid);
		}

		public static Task<bool> CheckPromoCodeAsync (string code)
		{
			System.Console.WriteLine ("Promo code check: " + code + " -> refused");
			return Task.FromResult (false);
		}
	}
}
