// Stand-in for the Google Play in-app billing plugin (GoogleIAB) that InAppManager calls. It answers
// unpaid: billing is supported, the inventory holds no purchases, and a purchase fails. Only a test
// may make the next purchase succeed, by setting succeedNextPurchaseForTest. Answers arrive on a
// later frame through GoogleIABManager's events, as the store's do.
using System.Collections.Generic;

public static class GoogleIAB
{
	/// <summary>
	/// Set by tests only: the next purchaseProduct succeeds (once). Nothing in the game sets it.
	/// </summary>
	public static bool succeedNextPurchaseForTest;

	/// <summary>
	/// Products bought through succeedNextPurchaseForTest and not consumed yet.
	/// </summary>
	private static readonly List<string> _unconsumed = new List<string>();

	public static void init(string publicKey)
	{
		PluginAnswers.Post(GoogleIABManager.RaiseBillingSupported);
	}

	/// <summary>
	/// Answers with no purchases and no store listings.
	/// </summary>
	public static void queryInventory(string[] skus)
	{
		PluginAnswers.Post(() => GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), new List<GoogleSkuInfo>()));
	}

	public static void purchaseProduct(string sku)
	{
		if (succeedNextPurchaseForTest)
		{
			succeedNextPurchaseForTest = false;
			_unconsumed.Add(sku);
			GooglePurchase purchase = new GooglePurchase(sku, GooglePurchase.GooglePurchaseState.Purchased);
			PluginAnswers.Post(() => GoogleIABManager.RaisePurchaseSucceeded(purchase));
		}
		else
		{
			PluginAnswers.Post(() => GoogleIABManager.RaisePurchaseFailed("Purchase not completed: no store is available"));
		}
	}

	/// <summary>
	/// Consumes a product bought and not consumed yet; anything else fails.
	/// </summary>
	public static void consumeProduct(string sku)
	{
		if (_unconsumed.Remove(sku))
		{
			GooglePurchase purchase = new GooglePurchase(sku, GooglePurchase.GooglePurchaseState.Purchased);
			PluginAnswers.Post(() => GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase));
		}
		else
		{
			PluginAnswers.Post(() => GoogleIABManager.RaiseConsumePurchaseFailed("Item not owned: " + sku));
		}
	}
}
