using UnityEngine;
using Xunit;
using ItemQuality = LootManager.ItemQuality;
using MenuType = InterfaceManager.MenuType;

/// <summary>
/// In-app vendor: royal coin packs are bought through the store (the billing stand-in answers
/// unpaid unless this test itself lets one purchase through), and treasure chests are bought with royal
/// coins. The editor's direct grant stays unreachable: Application.isEditor is false.
/// </summary>
public class InAppTests : GameTest
{
	private const string VendorPath = "GUI/Menus/VendorMenu/InApp/VendorMenu_InApp";

	private readonly PlayerActor _player;

	public InAppTests()
	{
		World.RegisterMenuPrefab<VendorMenu_InApp>(VendorPath);
		World.AutoWire<InAppWidget_GoldPurchase>(Resources.CreatePrefab("GUI/Menus/VendorMenu/InApp/InAppWidget_GoldPurchase"));
		World.AutoWire<InAppWidget_ChestPurchase>(Resources.CreatePrefab("GUI/Menus/VendorMenu/InApp/InAppWidget_ChestPurchase"));
		World.RegisterMenuPrefab<InAppMenu_Dynamic>("GUI/Menus/InAppMenu_Dynamic");
		World.RegisterMenuPrefab<ClaimLootCacheMenu>("GUI/Menus/ClaimLootCacheMenu");
		World.AutoWire<LoadingPanel>(Resources.CreatePrefab("GUI/Menus/LoadingPanel"));
		World.EnterLevel(Constants.TOWN_SCENE, "town_01_01");
		_player = World.CreateCoreWorld();
		Localization.instance.Load("English", "informative14 = Not enough royal coins for the {0}");
	}

	// The store answers the purchase of pack 2 unpaid: nothing is granted and the player is told it failed.
	[Fact]
	public void UnpaidPackPurchaseGrantsNothing()
	{
		StartBilling();
		uint coins = _player.GetRoyalCoins();
		uint gold = _player.GetGold();
		VendorMenu_InApp vendor = OpenVendor();

		BuyPack(vendor, 2);
		Assert.NotNull(Object.FindObjectOfType(typeof(LoadingPanel)));
		EngineLoop.RunFrames(3);

		Assert.StartsWith("Purchase Failed!", InterfaceManager.GetInstance().informativeMenu.bodyLabel.text);
		Assert.Null(Object.FindObjectOfType(typeof(LoadingPanel)));
		Assert.Equal(coins, _player.GetRoyalCoins());
		Assert.Equal(gold, _player.GetGold());
		Assert.False(Constants.HAS_MADE_PURCHASE);
		Assert.Contains("Unable To Make Purchase", Errors);
	}

	// A purchase the store completes is consumed and grants the pack: pack 2 is 35 royal coins and 750,000 gold.
	[Fact]
	public void CompletedPackPurchaseGrantsItsCoinsAndGold()
	{
		StartBilling();
		uint coins = _player.GetRoyalCoins();
		uint gold = _player.GetGold();
		VendorMenu_InApp vendor = OpenVendor();

		GoogleIAB.succeedNextPurchaseForTest = true;
		BuyPack(vendor, 2);
		EngineLoop.RunFrames(3);

		Assert.Equal(coins + 35u, _player.GetRoyalCoins());
		Assert.Equal(gold + 750000u, _player.GetGold());
		Assert.Equal(_player.GetRoyalCoins().ToString("N0"), vendor.royalCoinLabel.text);
		Assert.StartsWith("Purchase Successful!", InterfaceManager.GetInstance().informativeMenu.bodyLabel.text);
		Assert.Null(Object.FindObjectOfType(typeof(LoadingPanel)));
		AssertNoErrors();
	}

	// Before the store has said billing is supported, a purchase is refused at once with a notice.
	[Fact]
	public void PurchaseBeforeBillingIsSupportedIsRefused()
	{
		InAppManager.Initialize();
		uint coins = _player.GetRoyalCoins();
		InterfaceManager.GetInstance().PushMenu(MenuType.InApp_Dynamic);
		InAppMenu_Dynamic offer = InterfaceManager.GetInstance().inAppMenu_dynamic;
		Assert.Equal("Purchase_0", offer.button_1.onClickMethod);

		offer.gameObject.SendMessage(offer.button_1.onClickMethod);

		Assert.Equal("Purchase Failed!\n\nBilling appears to be unsupported on your device.", InterfaceManager.GetInstance().informativeMenu.bodyLabel.text);
		Assert.Null(Object.FindObjectOfType(typeof(LoadingPanel)));
		EngineLoop.RunFrames(3);
		Assert.Equal(coins, _player.GetRoyalCoins());
		Assert.False(Constants.HAS_MADE_PURCHASE);
	}

	// A Rare chest costs 2 royal coins: with 1 it is refused and the coin kept; with 2 the coins are spent and
	// a Rare item waits in the loot cache, whose claim menu opens.
	[Fact]
	public void TreasureChestIsBoughtOnlyWithEnoughRoyalCoins()
	{
		_player.AddRoyalCoins(1u);
		VendorMenu_InApp vendor = OpenVendor();
		vendor.gameObject.SendMessage("TreasureChests");
		// Legendary, Epic, Rare, Magic from the top.
		InAppWidget_ChestPurchase rare = vendor.vendorTable.children[2].GetComponent<InAppWidget_ChestPurchase>();

		rare.gameObject.SendMessage("Purchase");
		InterfaceManager.GetInstance().confirmationMenu.gameObject.SendMessage("Confirm");
		Assert.Equal("Not enough royal coins for the Rare Treasure Chest", InterfaceManager.GetInstance().informativeMenu.bodyLabel.text);
		Assert.Equal(1u, _player.GetRoyalCoins());
		Assert.Equal(0, _player.lootCache.numItemsInCache);

		_player.AddRoyalCoins(1u);
		WaitForConfirmationToClose();
		rare.gameObject.SendMessage("Purchase");
		InterfaceManager.GetInstance().confirmationMenu.gameObject.SendMessage("Confirm");
		Assert.Equal(0u, _player.GetRoyalCoins());
		Assert.Equal(1, _player.lootCache.numRareItems);
		Assert.Equal(1, _player.lootCache.numItemsInCache);
		Assert.Equal(MenuType.ClaimLootCache, InterfaceManager.GetInstance().currentMenuType);
		AssertNoErrors();
	}

	/// <summary>What GameManager.InitializeAll does: billing starts, and the store's answers arrive on later frames.</summary>
	private static void StartBilling()
	{
		InAppManager.Initialize();
		EngineLoop.RunFrames(2);
	}

	private static VendorMenu_InApp OpenVendor()
	{
		InterfaceManager.GetInstance().PushMenu(MenuType.Vendor_InApp);
		Assert.Equal(MenuType.Vendor_InApp, InterfaceManager.GetInstance().currentMenuType);
		return InterfaceManager.GetInstance().vendorMenu_InApp;
	}

	/// <summary>The confirmation plays its close animation before it is free for the next question.</summary>
	private static void WaitForConfirmationToClose()
	{
		ConfirmationMenu confirmation = InterfaceManager.GetInstance().confirmationMenu;
		for (int frame = 0; frame < 600 && confirmation.isOpen; frame++)
		{
			EngineLoop.RunFrame();
		}
		Assert.False(confirmation.isOpen);
	}

	/// <summary>Taps the royal coin pack of that rank (the tab lists ranks 1 to 5) and confirms.</summary>
	private static void BuyPack(VendorMenu_InApp vendor, int rank)
	{
		vendor.vendorTable.children[rank - 1].gameObject.SendMessage("Purchase");
		InterfaceManager.GetInstance().confirmationMenu.gameObject.SendMessage("Confirm");
	}
}
