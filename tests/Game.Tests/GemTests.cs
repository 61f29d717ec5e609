using System.Linq;
using UnityEngine;
using Xunit;
using ItemSlot = LootManager.ItemSlot;
using ItemQuality = LootManager.ItemQuality;
using AffixType = LootManager.AffixType;
using SocketType = LootManager.SocketType;

/// <summary>
/// Gems and sockets: in the gem menu the player picks a stored gem and then a socket of
/// worn gear; InvEquipment.SocketGem puts it in, the replaced gem goes back to storage and the
/// player's stats follow.
/// </summary>
public class GemTests : GameTest
{
	private const string MenuPath = "GUI/Menus/GemMenu/GemsMenu";

	// A gem tapped into a worn item's socket leaves storage and adds its stat; a second gem swaps it back out.
	[Fact]
	public void GemTappedIntoAWornSocketAddsItsStatAndASwapReturnsTheOldGem()
	{
		PlayerActor player = CreateWorld();
		InvEquipmentItem sword = player.equipment.GetItemFromSlot(ItemSlot.MainHand);
		InvEquipmentItem.Socket socket = sword.GetSockets(SocketType.Stat)[0];
		InvGem first = Gem(SocketType.Stat, 6);
		InvGem second = Gem(SocketType.Stat, 4);
		player.storage.AddItem(first);
		player.storage.AddItem(second);
		int strength = player.Stats.Strength;
		GemMenu menu = OpenMenu();

		Tap(GemRow(first));
		Tap(SocketRow(socket));

		Assert.Same(first, socket.socketedGem);
		Assert.Equal(new[] { second }, player.storage.GetGemStorage());
		Assert.Equal(strength + 6, player.Stats.Strength);
		Assert.EndsWith(": " + (strength + 6), menu.strLabel.text);

		Tap(GemRow(second));
		Tap(SocketRow(socket));

		Assert.Same(second, socket.socketedGem);
		Assert.Equal(new[] { first }, player.storage.GetGemStorage());
		Assert.Null(first.socket);
		Assert.Equal(strength + 4, player.Stats.Strength);
		AssertNoErrors();
	}

	// SocketGem refuses a gem of another type, lets a prismatic gem in anywhere, and only worn gear changes stats.
	[Fact]
	public void SocketRulesRefuseWrongTypesAndOnlyWornGearChangesStats()
	{
		PlayerActor player = CreateWorld();
		InvEquipment equipment = player.equipment;
		InvEquipmentItem sword = equipment.GetItemFromSlot(ItemSlot.MainHand);
		InvEquipmentItem.Socket swordSocket = sword.GetSockets(SocketType.Stat)[0];
		InvEquipmentItem helm = new InvEquipmentItem(ItemSlot.Helm, 10, ItemQuality.Rare, 0);
		InvEquipmentItem.Socket helmSocket = helm.GetSockets(SocketType.Stat)[0];
		InvGem offensive = Gem(SocketType.Offensive, 8);
		InvGem prismatic = Gem(SocketType.Prismatic, 3);
		int strength = player.Stats.Strength;

		Assert.Same(offensive, equipment.SocketGem(offensive, sword, swordSocket));
		Assert.Null(swordSocket.socketedGem);
		Assert.Null(offensive.socket);
		Assert.Equal(strength, player.Stats.Strength);

		Assert.Null(equipment.SocketGem(prismatic, sword, swordSocket));
		Assert.Same(prismatic, swordSocket.socketedGem);
		Assert.True(equipment.IsGemEquipped(prismatic));
		Assert.Equal(strength + 3, player.Stats.Strength);

		// Moved into a helm in storage: it leaves the sword, and its bonus goes with it.
		Assert.Null(equipment.SocketGem(prismatic, helm, helmSocket));
		Assert.Null(swordSocket.socketedGem);
		Assert.Same(helmSocket, prismatic.socket);
		Assert.False(equipment.IsGemEquipped(prismatic));
		Assert.Equal(strength, player.Stats.Strength);
		AssertNoErrors();
	}

	// A gem of the type with one Strength affix (prismatic gems fit any socket).
	private static InvGem Gem(SocketType type, int strength)
	{
		InvGem gem = new InvGem { socketType = type, quality = ItemQuality.Rare, itemLevel = 10, name = type + " gem " + strength };
		gem.isPrismatic = type == SocketType.Prismatic;
		gem.AddAffix(AffixType.Strength, strength);
		return gem;
	}

	// The gem menu as its prefab holds it (scrolling panels, tables, "new" badges with their count label) and
	// its row prefabs: a socket of worn gear and a stored gem.
	private static PlayerActor CreateWorld()
	{
		GemMenu menu = World.RegisterMenuPrefab<GemMenu>(MenuPath);
		menu.equippedPanel.gameObject.AddComponent<UIDraggablePanel>();
		menu.inventoryPanel.gameObject.AddComponent<UIDraggablePanel>();
		foreach (GameObject badge in new[] { menu.statGemNewItem, menu.offenseGemNewItem, menu.defenseGemNewItem })
		{
			World.Child(badge, "Count").AddComponent<UILabel>();
		}
		World.AutoWire<EquippedGemWidget>(Resources.CreatePrefab("GUI/Menus/GemMenu/EquippedGems"));
		World.AutoWire<InventoryGemWidget>(Resources.CreatePrefab("GUI/Menus/GemMenu/InventoryGem"));
		return World.CreateCoreWorld();
	}

	// Opens the gem menu as the HUD button does (on the stat gems).
	private static GemMenu OpenMenu()
	{
		InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.Gems);
		return InterfaceManager.GetInstance().gemMenu;
	}

	private static InventoryGemWidget GemRow(InvGem gem)
	{
		return InterfaceManager.GetInstance().gemMenu.inventoryTable.GetComponentsInChildren<InventoryGemWidget>().Single(w => w.GetAttachedGem() == gem);
	}

	private static EquippedGemWidget SocketRow(InvEquipmentItem.Socket socket)
	{
		return InterfaceManager.GetInstance().gemMenu.equippedTable.GetComponentsInChildren<EquippedGemWidget>().Single(w => w.GetAttachedSocket() == socket);
	}

	private static void Tap(Component widget)
	{
		UICamera.Tap(widget.gameObject);
	}
}
