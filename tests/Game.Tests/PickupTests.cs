using System.Linq;
using UnityEngine;
using Xunit;
using ItemSlot = LootManager.ItemSlot;
using ItemQuality = LootManager.ItemQuality;

/// <summary>
/// Picking up items and gold: gold piles near the player fly to it and are added to its
/// gold as LootManager ticks them; tapping an item drop puts it into storage, or into the loot cache
/// when it lies there as a treasure chest.
/// </summary>
public class PickupTests : GameTest
{
	// Gold dropped beside the player flies to it after a second and is added once to its gold and totals.
	[Fact]
	public void GoldNearThePlayerIsCollectedByTheFrameLoop()
	{
		PlayerActor player = CreateWorld();
		Constants.showGoldText = false;
		uint before = player.GetGold();

		LootManager.SpawnLoot(null, new uint[] { 120u }, player.transform.position);
		EngineLoop.RunFor(0.9f);
		Assert.Equal(before, player.GetGold());
		EngineLoop.RunFor(1f);

		Assert.Equal(before + 120u, player.GetGold());
		Assert.Equal(120u, player.PlayerStats.TotalGoldAcquired);
		Assert.Empty(LootManager.GetInstance().GetGoldDropArray());
		AssertNoErrors();
	}

	// A tapped common item goes to storage as new; a tapped magic item lies as a chest and goes to the loot cache.
	[Fact]
	public void TappedItemsGoToStorageOrAsChestsToTheLootCache()
	{
		PlayerActor player = CreateWorld();
		InvEquipmentItem common = LootManager.RollNewArmorItem(5, ItemQuality.Common, ItemSlot.Helm);
		InvEquipmentItem magic = LootManager.RollNewArmorItem(5, ItemQuality.Magic, ItemSlot.Chest);
		LootManager.SpawnLoot(new InvBaseItem[] { common, magic }, null, player.transform.position);
		int stored = player.storage.GetEquipmentCount();

		Tap(common);
		Assert.Equal(stored + 1, player.storage.GetEquipmentCount());
		Assert.Contains(common, player.storage.GetEquipmentStorage());
		Assert.True(common.isNew);

		Tap(magic);
		Assert.Equal(stored + 1, player.storage.GetEquipmentCount());
		Assert.Equal(1, player.lootCache.numMagicItems);
		Assert.Same(magic, player.lootCache.nextItem);
		Assert.Equal("1", InterfaceManager.GetInstance().HUD.lootCache_magicItemsLabel.text);

		EngineLoop.RunFrame();
		Assert.Empty(LootManager.GetInstance().GetLootDropArray());
		AssertNoErrors();
	}

	// An item is left on the ground while storage is full or pickup is off; a gold pile tapped twice pays once.
	[Fact]
	public void RefusedItemsStayOnTheGroundAndGoldPaysOnce()
	{
		PlayerActor player = CreateWorld();
		Constants.showGoldText = false;
		while (player.storage.HasRoomInEquipmentStorage())
		{
			player.storage.AddItem(new InvEquipmentItem(ItemSlot.Boots, 1, ItemQuality.Common, 0));
		}
		InvEquipmentItem helm = LootManager.RollNewArmorItem(5, ItemQuality.Common, ItemSlot.Helm);
		LootManager.SpawnLoot(new InvBaseItem[] { helm }, new uint[] { 30u }, player.transform.position);
		int stored = player.storage.GetEquipmentCount();
		uint gold = player.GetGold();

		Tap(helm);
		EngineLoop.RunFrame();
		Assert.Equal(stored, player.storage.GetEquipmentCount());
		Assert.Same(helm, LootManager.GetInstance().GetLootDropArray().Single().item);

		player.storage.RemoveEquipment(player.storage.GetEquipmentStorage()[0]);
		LootManager.canPickupLoot = false;
		Tap(helm);
		Assert.DoesNotContain(helm, player.storage.GetEquipmentStorage());

		LootManager.canPickupLoot = true;
		Tap(helm);
		Assert.Contains(helm, player.storage.GetEquipmentStorage());

		GameObject pile = Messenger(LootManager.GetInstance().GetGoldDropArray().Single().drop);
		UICamera.Tap(pile);
		UICamera.Tap(pile);
		Assert.Equal(gold + 30u, player.GetGold());
		AssertNoErrors();
	}

	// Taps the ground mesh of the item's drop, as the player's finger would.
	private static void Tap(InvBaseItem item)
	{
		BaseDrop drop = LootManager.GetInstance().GetLootDropArray().Single(d => d.item == item).drop;
		UICamera.Tap(Messenger(drop));
	}

	private static GameObject Messenger(BaseDrop drop)
	{
		return drop.LootMesh.GetComponentInChildren<LootDropMessenger>().gameObject;
	}

	// The core world in the first jungle level, with GameManager ticking LootManager each frame, and the
	// drop prefabs with every ground mesh (a renderer and the LootDropMessenger a tap reaches).
	private static PlayerActor CreateWorld()
	{
		World.EnterLevel(Constants.JUNGLE_01, "jungle_01_01");
		World.RegisterDropPrefabs();
		PlayerActor player = World.CreateCoreWorld();
		GameManager.CreateInstance();
		return player;
	}
}
