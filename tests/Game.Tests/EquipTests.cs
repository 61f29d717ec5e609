using System.Linq;
using UnityEngine;
using Xunit;
using ItemSlot = LootManager.ItemSlot;
using ItemQuality = LootManager.ItemQuality;
using AffixType = LootManager.AffixType;
using HeldItemType = InvHeldEquipmentItem.HeldItemType;

/// <summary>
/// Equipping gear: tapping a stored item in the equipment menu equips it through
/// EquipmentMenu.EquipOnPlayer and InvEquipment, which tell the player, whose stats follow the gear.
/// </summary>
public class EquipTests : GameTest
{
	private const string MenuPath = "GUI/Menus/EquipmentMenu";

	// A tapped helm is worn (storage -1, armor +its affix), the one it replaces goes back; an unbought offer is not worn.
	[Fact]
	public void TappedHelmIsWornAndItsArmorCountsUntilAnotherReplacesIt()
	{
		PlayerActor player = CreateWorld();
		InvEquipmentItem first = Helm(40);
		InvEquipmentItem second = Helm(15);
		player.storage.AddItem(first);
		player.storage.AddItem(second);
		int armor = player.Stats.Armor;

		OpenMenuOnSlot(ItemSlot.Helm);
		InventoryEquipmentWidget offer = Rows().Single(row => row.GetAttachedItem() != first && row.GetAttachedItem() != second);
		UICamera.Tap(offer.gameObject);
		Assert.Null(player.equipment.GetItemFromSlot(ItemSlot.Helm));

		Tap(first);

		Assert.Same(first, player.equipment.GetItemFromSlot(ItemSlot.Helm));
		Assert.Equal(new[] { second }, player.storage.GetEquipmentStorage());
		Assert.Equal(armor + 40, player.Stats.Armor);

		Tap(second);

		Assert.Same(second, player.equipment.GetItemFromSlot(ItemSlot.Helm));
		Assert.Equal(new[] { first }, player.storage.GetEquipmentStorage());
		Assert.False(first.equipped);
		Assert.Equal(armor + 15, player.Stats.Armor);
		AssertNoErrors();
	}

	// A gem in a worn helm counts exactly once, also after save and load, and leaves with the helm.
	[Fact]
	public void GemInAWornHelmCountsExactlyOnce()
	{
		PlayerActor player = CreateWorld();
		InvEquipmentItem gemmed = Helm(10);
		InvEquipmentItem plain = Helm(11);
		InvGem gem = new InvGem { socketType = LootManager.SocketType.Stat, quality = ItemQuality.Rare, name = "Gem" };
		gem.AddAffix(AffixType.Strength, 5);
		gemmed.GetSockets(LootManager.SocketType.Stat)[0].socketedGem = gem;
		player.storage.AddItem(gemmed);
		player.storage.AddItem(plain);
		int strength = player.Stats.Strength;

		OpenMenuOnSlot(ItemSlot.Helm);
		Tap(gemmed);
		Assert.Equal(strength + 5, player.Stats.Strength);

		SaveData.Save(true, false);
		NewSession();
		SaveData.LoadFromLocal();
		player = CreateWorld();
		Assert.Equal(strength + 5, player.Stats.Strength);
		Assert.Equal("Gem", Assert.Single(player.equipment.GetEquippedGems()).name);

		OpenMenuOnSlot(ItemSlot.Helm);
		Tap(player.storage.GetEquipmentStorage().Single(item => item.name == plain.name));
		Assert.Equal(strength, player.Stats.Strength);
		Assert.Empty(player.equipment.GetEquippedGems());
		AssertNoErrors();
	}

	// A two-hander pushes the off-hand item back to storage, and an off-hand item pushes a two-hander out.
	[Fact]
	public void TwoHanderAndOffHandItemPushEachOtherOut()
	{
		PlayerActor player = CreateWorld();
		InvEquipmentItem shield = player.equipment.GetItemFromSlot(ItemSlot.OffHand);
		InvHeldEquipmentItem twoHander = LootManager.RollNewHeldItem(10, ItemQuality.Rare, HeldItemType.TWO_HAND_SWORD);
		player.storage.AddItem(twoHander);

		OpenMenuOnSlot(ItemSlot.MainHand);
		Tap(twoHander);

		Assert.Same(twoHander, player.equipment.GetItemFromSlot(ItemSlot.MainHand));
		Assert.Null(player.equipment.GetItemFromSlot(ItemSlot.OffHand));
		Assert.Contains(shield, player.storage.GetEquipmentStorage());
		Assert.Equal(HeldItemType.NONE, player.PlayerStats.OffHandType);

		OpenMenuOnSlot(ItemSlot.OffHand);
		Tap(shield);

		Assert.Same(shield, player.equipment.GetItemFromSlot(ItemSlot.OffHand));
		Assert.Null(player.equipment.GetItemFromSlot(ItemSlot.MainHand));
		Assert.Contains(twoHander, player.storage.GetEquipmentStorage());
		Assert.Equal(HeldItemType.SHIELD, player.PlayerStats.OffHandType);
		AssertNoErrors();
	}

	private static InvEquipmentItem Helm(int armor)
	{
		InvEquipmentItem helm = new InvEquipmentItem(ItemSlot.Helm, 10, ItemQuality.Rare, 0);
		helm.name = "Helm " + armor;
		helm.AddAffix(AffixType.Armor, armor);
		return helm;
	}

	// The equipment menu as its prefab holds it: the stored-items scroll list (panel and table), the paper
	// doll, the equipped-item card, one icon per slot, the row prefabs, and the gear models (the armor's skinned
	// meshes that the player and the doll rebind).

	private static PlayerActor CreateWorld()
	{
		EquipmentMenu menu = World.RegisterMenuPrefab<EquipmentMenu>(MenuPath);
		World.Child(menu.inventoryScrollList.gameObject, "Table").AddComponent<UITable>();
		menu.inventoryScrollList.gameObject.AddComponent<UIPanel>();
		World.AutoWire<PaperDoll>(menu.paperDoll.gameObject);
		World.AutoWire<CurrentlyEquippedWidget>(World.Child(menu.gameObject, "Equipped"));
		for (ItemSlot slot = ItemSlot.MainHand; slot <= ItemSlot.Neck; slot++)
		{
			World.AutoWire<EquipmentIconReceiver>(World.Child(menu.gameObject, slot + "Icon")).slot = slot;
		}
		World.AutoWire<InventoryEquipmentWidget>(Resources.CreatePrefab(MenuPath + "/InventoryEquipment"));
		World.AutoWire<InventoryEquipmentWidget>(Resources.CreatePrefab(MenuPath + "/InventoryEquipment_InApp"));
		World.RegisterGearMeshes();
		return World.CreateCoreWorld();
	}

	// Opens the equipment menu as the HUD button does, then taps the slot's icon.
	private static void OpenMenuOnSlot(ItemSlot slot)
	{
		InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.Equipment);
		foreach (EquipmentIconReceiver icon in InterfaceManager.GetInstance().equipmentMenu.GetComponentsInChildren<EquipmentIconReceiver>())
		{
			if (icon.slot == slot)
			{
				UICamera.Tap(icon.gameObject);
			}
		}
	}

	// Taps the inventory row that shows the item.
	private static void Tap(InvEquipmentItem item)
	{
		UICamera.Tap(Rows().Single(row => row.GetAttachedItem() == item).gameObject);
	}

	private static InventoryEquipmentWidget[] Rows()
	{
		return InterfaceManager.GetInstance().equipmentMenu.inventoryScrollList.GetComponentsInChildren<InventoryEquipmentWidget>();
	}
}
