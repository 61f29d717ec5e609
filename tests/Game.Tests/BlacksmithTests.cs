using System.Linq;
using UnityEngine;
using Xunit;
using AffixType = LootManager.AffixType;
using HeldItemType = InvHeldEquipmentItem.HeldItemType;
using ItemQuality = LootManager.ItemQuality;
using ItemSlot = LootManager.ItemSlot;
using SocketType = LootManager.SocketType;

/// <summary>
/// Blacksmith: the blacksmith lists worn armor, weapons or gems; tapping one offers the
/// reforge options (armor tiers and weapon types the player has seen drop), and a confirmed option
/// costs gold and changes the item; a gem is rerolled in place.
/// </summary>
public class BlacksmithTests : GameTest
{
	private const string MenuPath = "GUI/Menus/VendorMenu/Blacksmith/VendorMenu_Blacksmith";
	private const string OptionMenuPath = "GUI/Menus/VendorMenu/Blacksmith/ArmorReforgeConfirmationMenu";
	private const string WidgetPath = "GUI/Menus/VendorMenu/Blacksmith/ReforgeWidget";

	private readonly PlayerActor _player;

	public BlacksmithTests()
	{
		World.RegisterMenuPrefab<VendorMenu_Blacksmith>(MenuPath);
		World.RegisterMenuPrefab<ArmorReforgeConfirmationMenu>(OptionMenuPath);
		// A row's button sends "Reforge" to the row (the option menu repoints it to "ChooseOption_Equipment").
		GameObject widget = Resources.CreatePrefab(WidgetPath);
		UIButtonMessenger button = World.Child(widget, "button").AddComponent<UIButtonMessenger>();
		button.target = widget;
		button.onClick = true;
		button.onClickMethod = "Reforge";
		World.AutoWire<ReforgeWidget>(widget).button = button;
		_player = World.CreateCoreWorld();
		Localization.instance.Load("English", "equipPrefix_rare = Rare\nequip2_normal = Knight's\ninformative8 = Not enough gold to reforge {0}");
	}

	// A worn Rare level-10 chest reforged to tier 2 costs 75 x 1.4 x 10 x 3 = 3,150 gold and becomes a tier-2 piece.
	[Fact]
	public void ReforgingWornArmorChargesItsCostAndRebuildsItForTheNewTier()
	{
		InvEquipmentItem chest = WearRareChest();
		_player.AddGold(5000u);
		VendorMenu_Blacksmith menu = OpenBlacksmith();
		menu.gameObject.SendMessage("Armor");

		ReforgeWidget option = ShowOnlyOption(menu, chest);
		Assert.Equal("3,150", option.goldLabel.text);
		UICamera.Tap(option.button.gameObject);
		Confirm();

		Assert.Equal(1850u, _player.GetGold());
		Assert.Equal("1,850", menu.playerGoldLabel.text);
		Assert.Equal(2, chest.tier);
		Assert.StartsWith("Rare Knight's ", chest.name);
		Assert.Equal("icon_T3_chest", chest.iconName);
		Assert.False(menu.reforgeOptionMenu.isOpen);
		AssertNoErrors();
	}

	// Without the gold the reforge is refused with a notice and the item and gold stay as they were.
	[Fact]
	public void ReforgeWithoutEnoughGoldChangesNothing()
	{
		InvEquipmentItem chest = WearRareChest();
		chest.name = "Old Chest";
		_player.AddGold(3149u);
		VendorMenu_Blacksmith menu = OpenBlacksmith();
		menu.gameObject.SendMessage("Armor");

		UICamera.Tap(ShowOnlyOption(menu, chest).button.gameObject);
		Confirm();

		Assert.Equal("Not enough gold to reforge Old Chest", InterfaceManager.GetInstance().informativeMenu.bodyLabel.text);
		Assert.Equal(3149u, _player.GetGold());
		Assert.Equal(0, chest.tier);
		Assert.Equal("Old Chest", chest.name);
		AssertNoErrors();
	}

	// The worn one-handed sword reforged into a two-handed sword (double cost) is worn again in the main hand
	// and the shield leaves the off hand for storage.
	[Fact]
	public void WornSwordReforgedTwoHandedIsReequippedAndTheShieldGoesToStorage()
	{
		InvEquipmentItem sword = _player.equipment.GetItemFromSlot(ItemSlot.MainHand);
		InvEquipmentItem shield = _player.equipment.GetItemFromSlot(ItemSlot.OffHand);
		LootManager.twoHandSwords.SetDropAsSeen(sword.tier);
		_player.AddGold(1000u);
		VendorMenu_Blacksmith menu = OpenBlacksmith();

		// Common level-1 tier-0 weapon: 150 x 1 x 1 x 1, doubled for two hands.
		UICamera.Tap(Row(menu, sword).button.gameObject);
		ReforgeWidget twoHanded = Options(menu).Single(o => o.goldLabel.text == "300");
		UICamera.Tap(twoHanded.button.gameObject);
		Confirm();

		Assert.Equal(700u, _player.GetGold());
		Assert.Same(sword, _player.equipment.GetItemFromSlot(ItemSlot.MainHand));
		Assert.Equal(HeldItemType.TWO_HAND_SWORD, ((InvHeldEquipmentItem)sword).heldType);
		Assert.Null(_player.equipment.GetItemFromSlot(ItemSlot.OffHand));
		Assert.Same(shield, Assert.Single(_player.storage.GetEquipmentStorage()));
		AssertNoErrors();
	}

	// A socketed gem is rerolled in its socket: the player's stats drop the old affixes and carry the new ones.
	[Fact]
	public void ReforgedSocketedGemStaysInItsSocketAndStatsFollowTheNewAffixes()
	{
		InvEquipmentItem chest = WearRareChest();
		int[] baseStats = MainStats();
		InvGem gem = LootManager.RollNewGem(10, ItemQuality.Rare, SocketType.Stat);
		InvEquipmentItem.Socket socket = chest.GetSockets(SocketType.Stat)[0];
		_player.equipment.SocketGem(gem, chest, socket);
		_player.AddGold(5000u);
		VendorMenu_Blacksmith menu = OpenBlacksmith();
		menu.gameObject.SendMessage("Gems");

		// Gems cost 150 x 1.4 (Rare) x 10.
		ReforgeWidget row = Row(menu, gem);
		Assert.Equal("2,100", row.goldLabel.text);
		UICamera.Tap(row.button.gameObject);
		Confirm();

		Assert.Equal(2900u, _player.GetGold());
		Assert.Same(gem, socket.socketedGem);
		Assert.Equal(0, _player.storage.GetGemCount());
		int[] expected = baseStats.ToArray();
		foreach (ItemAffix affix in gem.affixes)
		{
			expected[(int)affix.affixType] += affix.rolledAmount;
		}
		Assert.Equal(expected, MainStats());
		AssertNoErrors();
	}

	private InvEquipmentItem WearRareChest()
	{
		InvEquipmentItem chest = new InvEquipmentItem(ItemSlot.Chest, 10, ItemQuality.Rare, 0);
		_player.equipment.Equip(chest, ItemSlot.Chest);
		// The player has seen tier-2 armor drop, so the blacksmith can forge it.
		LootManager.t3GearRef.SetDropAsSeen(ItemSlot.Chest);
		return chest;
	}

	/// <summary>Strength, Dexterity, Intelligence, Vitality (AffixType 0..3).</summary>
	private int[] MainStats()
	{
		Assert.Equal(3, (int)AffixType.Vitality);
		CombatActorStats stats = _player.Stats;
		return new[] { stats.Strength, stats.Dexterity, stats.Intelligence, stats.Vitality };
	}

	private VendorMenu_Blacksmith OpenBlacksmith()
	{
		InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.Vendor_Blacksmith);
		Assert.Equal(InterfaceManager.MenuType.Vendor_Blacksmith, InterfaceManager.GetInstance().currentMenuType);
		return InterfaceManager.GetInstance().vendorMenu_Blacksmith;
	}

	private static ReforgeWidget Row(VendorMenu_Blacksmith menu, InvAffixItem item)
	{
		return menu.vendorTable.children.Select(t => t.GetComponent<ReforgeWidget>()).Single(w => w.Item == item);
	}

	private static ReforgeWidget[] Options(VendorMenu_Blacksmith menu)
	{
		Assert.True(menu.reforgeOptionMenu.isOpen);
		return menu.reforgeOptionMenu.table.children.Select(t => t.GetComponent<ReforgeWidget>()).ToArray();
	}

	private static ReforgeWidget ShowOnlyOption(VendorMenu_Blacksmith menu, InvEquipmentItem item)
	{
		UICamera.Tap(Row(menu, item).button.gameObject);
		return Assert.Single(Options(menu));
	}

	private static void Confirm()
	{
		ConfirmationMenu confirmation = InterfaceManager.GetInstance().confirmationMenu;
		Assert.True(confirmation.isOpen);
		confirmation.gameObject.SendMessage("Confirm");
	}
}
