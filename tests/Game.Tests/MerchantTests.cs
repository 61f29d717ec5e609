using System.Linq;
using UnityEngine;
using Xunit;
using ItemQuality = LootManager.ItemQuality;
using ItemSlot = LootManager.ItemSlot;
using MenuType = InterfaceManager.MenuType;

/// <summary>
/// Merchant: the merchant menu lists the stored equipment or gems; a row's Sell, or Sell All,
/// asks for confirmation and turns the items into gold; a locked item is never sold.
/// </summary>
public class MerchantTests : GameTest
{
	private const string MenuPath = "GUI/Menus/VendorMenu/Merchant/VendorMenu_Merchant";
	private const string WidgetPath = "GUI/Menus/VendorMenu/Merchant/MerchantWidget_Equipment";

	private readonly PlayerActor _player;

	public MerchantTests()
	{
		World.RegisterMenuPrefab<VendorMenu_Merchant>(MenuPath);
		World.AutoWire<VendorWidget_Merchant>(Resources.CreatePrefab(WidgetPath));
		_player = World.CreateCoreWorld();
		Localization.instance.Load("English", "informative11 = Sold {0} items for {1} gold");
	}

	// Sell All sells every stored piece for the sum of their sell prices and reports count and total.
	[Fact]
	public void SellAllSellsEveryStoredPieceForItsPriceAndReportsTheTotal()
	{
		_player.storage.AddItem(LootManager.RollNewArmorItem(10, ItemQuality.Common, ItemSlot.Helm));
		_player.storage.AddItem(LootManager.RollNewArmorItem(10, ItemQuality.Rare, ItemSlot.Helm));
		uint gold = _player.GetGold();
		VendorMenu_Merchant menu = OpenMerchant();
		Assert.Equal(2, menu.vendorTable.children.Count);

		menu.gameObject.SendMessage("SellAll");
		Confirm();

		// Common level 10: (20 + 10^1.85) x 1 = 90; Rare: x 1.1 = 99.
		Assert.Equal(gold + 189u, _player.GetGold());
		Assert.Equal(0, _player.storage.GetEquipmentCount());
		Assert.Empty(menu.vendorTable.children);
		Assert.Equal(_player.GetGold().ToString("N0"), menu.playerGoldLabel.text);
		Assert.Equal("Sold 2 items for 189 gold", InterfaceManager.GetInstance().informativeMenu.bodyLabel.text);
		AssertNoErrors();
	}

	// A locked item: its own Sell only shows a notice, Sell All leaves it listed, and the lock stays on the item.
	[Fact]
	public void LockedItemIsNeverSoldAndStaysLocked()
	{
		InvEquipmentItem kept = LootManager.RollNewArmorItem(10, ItemQuality.Rare, ItemSlot.Chest);
		InvEquipmentItem sold = LootManager.RollNewArmorItem(10, ItemQuality.Common, ItemSlot.Boots);
		_player.storage.AddItem(kept);
		_player.storage.AddItem(sold);
		uint gold = _player.GetGold();
		VendorMenu_Merchant menu = OpenMerchant();

		Row(menu, kept).gameObject.SendMessage("Lock");
		Row(menu, kept).gameObject.SendMessage("Sell");
		Assert.False(InterfaceManager.GetInstance().confirmationMenu.isOpen);
		Assert.Equal("informative12", InterfaceManager.GetInstance().informativeMenu.bodyLabel.text);
		Assert.Equal(gold, _player.GetGold());

		menu.gameObject.SendMessage("SellAll");
		Confirm();
		Assert.Equal(gold + sold.SellPrice, _player.GetGold());
		Assert.Same(kept, Assert.Single(_player.storage.GetEquipmentStorage()));
		Assert.Same(kept, Assert.Single(menu.vendorTable.children).GetComponent<VendorWidget_Merchant>().GetAttachedItem());

		InterfaceManager.GetInstance().PopMenu();
		menu = OpenMerchant();
		Assert.True(kept.isLocked);
		Assert.Equal("GUI_padlock1", Row(menu, kept).lockSprite.spriteName);
		AssertNoErrors();
	}

	// Selling one gem from the gem tab pays its price and removes only that gem; Sell All on the emptied tab
	// then only says there is nothing to sell.
	[Fact]
	public void SellingAGemPaysItsPriceAndAnEmptyTabHasNothingToSell()
	{
		InvGem gem = LootManager.RollNewGem(10, ItemQuality.Rare);
		InvEquipmentItem armor = LootManager.RollNewArmorItem(10, ItemQuality.Common, ItemSlot.Legs);
		_player.storage.AddItem(gem);
		_player.storage.AddItem(armor);
		uint gold = _player.GetGold();
		VendorMenu_Merchant menu = OpenMerchant();

		menu.gameObject.SendMessage("GemsClick");
		Row(menu, gem).gameObject.SendMessage("Sell");
		Confirm();

		Assert.Equal(gold + gem.SellPrice, _player.GetGold());
		Assert.Equal(0, _player.storage.GetGemCount());
		Assert.Same(armor, Assert.Single(_player.storage.GetEquipmentStorage()));
		Assert.Empty(menu.vendorTable.children);

		WaitForConfirmationToClose();
		menu.gameObject.SendMessage("SellAll");
		Assert.False(InterfaceManager.GetInstance().confirmationMenu.isOpen);
		Assert.Equal("informative10", InterfaceManager.GetInstance().informativeMenu.bodyLabel.text);
		AssertNoErrors();
	}

	private VendorMenu_Merchant OpenMerchant()
	{
		InterfaceManager.GetInstance().PushMenu(MenuType.Vendor_Merchant);
		Assert.Equal(MenuType.Vendor_Merchant, InterfaceManager.GetInstance().currentMenuType);
		return InterfaceManager.GetInstance().vendorMenu_Merchant;
	}

	private static VendorWidget_Merchant Row(VendorMenu_Merchant menu, InvBaseItem item)
	{
		return menu.vendorTable.children.Select(t => t.GetComponent<VendorWidget_Merchant>()).Single(w => w.GetAttachedItem() == item);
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

	private static void Confirm()
	{
		ConfirmationMenu confirmation = InterfaceManager.GetInstance().confirmationMenu;
		Assert.True(confirmation.isOpen);
		confirmation.gameObject.SendMessage("Confirm");
	}
}
