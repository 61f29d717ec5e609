/*
 * Wraps the Google in-app billing plugin with static state and handlers. Initialize starts the
 * plugin once and subscribes the handlers to its events; the billing-supported event sets the flag
 * that gates GetInAppList and MakePurchase. A purchase flows from MakePurchase to PurchaseSuccess,
 * which consumes the product, to ConsumePurchaseSuccess, which grants royal coins and gold and
 * updates the menus. Analytics errors are caught and ignored at each step so they never stop
 * billing or UI work.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// In app manager.
/// </summary>
public static class InAppManager {

	/// <summary>
	/// Google public key needed to verify billing.
	/// </summary>
	private const string GOOGLE_KEY = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";

	/// <summary>
	/// If set to <c>true</c> initialized.
	/// </summary>
	private static bool _initialized = false;

	/// <summary>
	/// If set to <c>true</c> billing is supported.
	/// </summary>
	private static bool _billingIsSupported = false;

	/// <summary>
	/// Initialize iap.
	/// </summary>
	public static void Initialize() {
		// The guard stops the handlers from being subscribed twice; a second subscription would
		// run every callback twice, for example granting the currency of one consume twice.
		if (!_initialized) {
			GoogleIAB.init(GOOGLE_KEY);
			
			GoogleIABManager.billingSupportedEvent           += BillingSupportedSuccess;
			GoogleIABManager.billingNotSupportedEvent        += BillingSupportedFailure;
			GoogleIABManager.queryInventorySucceededEvent    += QueryInventorySuccess;
			GoogleIABManager.queryInventoryFailedEvent       += QueryInventoryFailure;
			GoogleIABManager.purchaseSucceededEvent          += PurchaseSuccess;
			GoogleIABManager.purchaseFailedEvent             += PurchaseFailure;
			GoogleIABManager.consumePurchaseSucceededEvent   += ConsumePurchaseSuccess;
			GoogleIABManager.consumePurchaseFailedEvent      += ConsumePurchaseFailure;
			
			_initialized = true;
		}
	}

	/// <summary>
	/// Gets the in app list.
	/// </summary>
	public static void GetInAppList(string[] skus) {
		// Until billingSupportedEvent has fired, the flag is false and the query is dropped
		// without any message.
		if (_billingIsSupported) {
			GoogleIAB.queryInventory(skus);
		}
	}

	/// <summary>
	/// Makes the purchase.
	/// </summary>
	public static bool MakePurchase(string sku) {
		// The returned value matches this flag, so callers get false exactly when no purchase was
		// started.
		if (_billingIsSupported) {
			GoogleIAB.purchaseProduct(sku);

			try {
				Dictionary<string, string> parameters = new Dictionary<string, string>();
				parameters.Add("productId", sku);
				FlurryAndroid.logEvent("attempt_purchase", parameters);
			} catch {
				// Ignore
			}
			
			// The loading panel only appears outside the main menu and loading scenes;
			// PurchaseFailure and ConsumePurchaseSuccess hide it under the same scene check.
			if (!Constants.IsMainMenuScene() && !Constants.IsLoadingScene()) {
				InterfaceManager.GetInstance().ShowLoadingPanel();
			}
		} else {
			try {
				FlurryAndroid.logEvent("purchase_attempted_butBillingNotSupported");
			} catch {
				// Ignore
			}
			
			if (!Constants.IsMainMenuScene() && !Constants.IsLoadingScene()) {
				// If showing the message throws, the menu stack is cleared instead so the UI is
				// not left half-built.
				try {
					InterfaceManager.GetInstance().ShowInformativeMenu("Purchase Failed!\n\nBilling appears to be unsupported on your device.");
				} catch {
					InterfaceManager.GetInstance().ClearMenuStack();
				}
			}
			Debug.LogError("Unable to make purchase without billing supported!");
		}

		return _billingIsSupported;
	}

	/**************************************************************************************************
	
	IAB Callbacks
	
	**************************************************************************************************/
	private static void BillingSupportedSuccess() {
		_billingIsSupported = true;
		// Querying every product as soon as billing is supported lets QueryInventorySuccess
		// consume purchases that are still owned, such as one whose consume did not finish in an
		// earlier session.
		GoogleIAB.queryInventory(Constants.PRODUCT_IDS);
	}

	private static void BillingSupportedFailure(string e) {
		_billingIsSupported = false;
		Debug.LogError("Billing Supported Failure: " + e);
	}

	/// <summary>
	/// Callback for when QueryInventory succeeds.
	/// </summary>
	/// <param name="purchaseHistory">Purchase history.</param>
	/// <param name="availablePurchases">Available items.</param>
	private static void QueryInventorySuccess(List<GooglePurchase> purchaseHistory, List<GoogleSkuInfo> availablePurchases) {
		// Each entry still in Purchased state is consumed; its reward is granted later, in
		// ConsumePurchaseSuccess, not here.
		for (int i = 0; i < purchaseHistory.Count; ++i) {
			if (purchaseHistory[i].purchaseState == GooglePurchase.GooglePurchaseState.Purchased) {
				GoogleIAB.consumeProduct(purchaseHistory[i].productId);
			}
		}
	}

	/// <summary>
	/// Callback for when QueryInventory failed.
	/// </summary>
	private static void QueryInventoryFailure(string e) {
		Debug.LogError("Unable To Query Inventory: " + e);
	}

	/// <summary>
	/// Callback for when make purchase is successful.
	/// </summary>
	/// <param name="purchase">Purchase.</param>
	private static void PurchaseSuccess(GooglePurchase purchase) {
		// The reward is not given here but after the consume succeeds, and consuming makes the
		// product buyable again.
		GoogleIAB.consumeProduct(purchase.productId);

		try {
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("productId", purchase.productId);
			FlurryAndroid.logEvent("purchase_success", parameters);
		} catch {
			// Ignore
		}
	}

	/// <summary>
	/// Callback for when make purchase failed.
	/// </summary>
	private static void PurchaseFailure(string e) {
		try { 
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("error", e);
			FlurryAndroid.logEvent("purchase_failed", parameters);
		} catch {
			// Ignore
		}
		
		if (!Constants.IsMainMenuScene() && !Constants.IsLoadingScene()) {
			try {
				InterfaceManager.GetInstance().HideLoadingPanel();
				InterfaceManager.GetInstance().ShowInformativeMenu("Purchase Failed!\n\nThere was an error while attempting to make this purchase.");
			} catch {
				InterfaceManager.GetInstance().ClearMenuStack();
			}
		}
		Debug.LogError("Unable To Make Purchase: " + e);
	}

	
	/// <summary>
	/// Callback for when consume purchase is successful.
	/// </summary>
	/// <param name="purchase">Purchase.</param>
	private static void ConsumePurchaseSuccess(GooglePurchase purchase) {
		// An unrecognised product id matches no case, so both stay zero and the player still sees
		// the success message with +0 of each.
		int royalCoinsGained = 0;
		int goldGained = 0;

		switch (purchase.productId) {
			case "royalcoin_pack_0": {
					royalCoinsGained = 4;
					goldGained = 50000;

					// Only the first pack sets HAS_MADE_PURCHASE.
					Constants.HAS_MADE_PURCHASE = true;
				} break;
			case "royalcoin_pack_1": {
					royalCoinsGained = 6;
					goldGained = 100000;
				} break;
			case "royalcoin_pack_2": {
					royalCoinsGained = 35;
					goldGained = 750000;
				} break;
			case "royalcoin_pack_3": {
					royalCoinsGained = 85;
					goldGained = 2000000;
				} break;
			case "royalcoin_pack_4": {
					royalCoinsGained = 150;
					goldGained = 4000000;
			} break;
			case "royalcoin_pack_5": {
					royalCoinsGained = 400;
					goldGained = 10000000;
			} break;
		}

		// Every value in the switch is non-negative, so the uint casts keep the amounts unchanged.
		ActorManager.Player.AddRoyalCoins((uint)royalCoinsGained);
		ActorManager.Player.AddGold((uint)goldGained);

		if (!Constants.IsMainMenuScene() && !Constants.IsLoadingScene()) {
			try {
				InterfaceManager.GetInstance().HideLoadingPanel();
				// The dynamic in-app menu is popped first and the current menu is read again, so
				// if popping reveals the vendor in-app menu, its gold and royal coin labels are
				// refreshed.
				if (InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.InApp_Dynamic) {
					InterfaceManager.GetInstance().PopMenu();
				}
				if (InterfaceManager.GetInstance().currentMenuType == InterfaceManager.MenuType.Vendor_InApp) {
					InterfaceManager.GetInstance().vendorMenu_InApp.ResetGoldLabel();
					InterfaceManager.GetInstance().vendorMenu_InApp.ResetRoyalCoinLabel();
				}
			} catch {
				InterfaceManager.GetInstance().ClearMenuStack();
			}
			// This runs even after the catch has cleared the stack; the N0 format adds group
			// separators, so pack 3 shows +85 and, under an English culture, +2,000,000.
			InterfaceManager.GetInstance().ShowInformativeMenu("Purchase Successful!\n\nYou Gained:\n" + "[00FF00]+" + royalCoinsGained.ToString("N0") + " Royal Coins\n\n+" + goldGained.ToString("N0") + " Gold");
		}

		try {
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("productId", purchase.productId);
			FlurryAndroid.logEvent("consume_purchase_success", parameters);
		} catch {
			// Ignore
		}
	}

	/// <summary>
	/// Callback for when consume purchase fails.
	/// </summary>
	private static void ConsumePurchaseFailure(string e) { 
		try {
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("error", e);
			FlurryAndroid.logEvent("consume_purchase_failed", parameters);
		} catch {
			// Ignore
		}
		
		// On failure the purchase stays unconsumed and its reward ungranted until a later
		// inventory query, from BillingSupportedSuccess or GetInAppList, consumes it again.
		Debug.LogError("Unable To Consume Purchase: " + e);
	}
}
