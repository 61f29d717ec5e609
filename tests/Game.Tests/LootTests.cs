using System.Linq;
using UnityEngine;
using Xunit;
using ItemSlot = LootManager.ItemSlot;
using ItemQuality = LootManager.ItemQuality;
using AffixType = LootManager.AffixType;
using SocketType = LootManager.SocketType;

/// <summary>
/// Loot generation and drops: LootManager rolls items and gold for a chest, breakable or
/// enemy, lays them on the ground as pooled drops, and its Tick (run by GameManager every frame)
/// keeps live drop objects only near the player.
/// </summary>
public class LootTests : GameTest
{

	// A chest tapped within reach drops 1-3 items of one level and 2-5 piles of level..5*level-1 gold, once.
	[Fact]
	public void ChestTappedNearThePlayerDropsItsLootOnce()
	{
		PlayerActor player = CreateWorld();
		TreasureChestReceiver chest = Chest(player.transform.position + new Vector3(3f, 0f, 0f));
		TreasureChestReceiver farChest = Chest(player.transform.position + new Vector3(31f, 0f, 0f));
		LootManager loot = LootManager.GetInstance();

		UICamera.Tap(farChest.gameObject);
		Assert.False(farChest.opened);
		Assert.Empty(loot.GetLootDropArray());
		Assert.Empty(loot.GetGoldDropArray());

		UICamera.Tap(chest.gameObject);
		Assert.True(chest.opened);
		LootManager.DroppedLootContainer[] items = loot.GetLootDropArray();
		LootManager.DroppedGoldContainer[] gold = loot.GetGoldDropArray();
		Assert.InRange(items.Length, 1, 3);
		Assert.InRange(gold.Length, 2, 5);
		int level = items[0].item.itemLevel;
		Assert.InRange(level, Constants.GetEnemyMinLevel(), Constants.GetEnemyMaxLevel());
		Assert.All(items, drop => Assert.Equal(level, drop.item.itemLevel));
		Assert.All(items, drop => Assert.True(drop.beingRendered && drop.drop != null, "a new drop lies on the ground"));
		Assert.All(gold, drop => Assert.InRange(drop.amount, (uint)level, (uint)(5 * level - 1)));

		UICamera.Tap(chest.gameObject);
		Assert.Equal(items.Length, loot.GetLootDropArray().Length);
		Assert.Equal(gold.Length, loot.GetGoldDropArray().Length);
		AssertNoErrors();
	}

	// Armor rolls one Armor affix and stat/offensive/defensive sockets (legendary: tier 7, 4 sockets); rings quality+2 affixes, no sockets.
	[Fact]
	public void RolledEquipmentFollowsItsSlotAndQuality()
	{
		CreateWorld();

		InvEquipmentItem helm = LootManager.RollNewArmorItem(10, ItemQuality.Rare, ItemSlot.Helm);
		Assert.Equal(ItemSlot.Helm, helm.Slot);
		Assert.Equal(10, helm.itemLevel);
		Assert.Equal(AffixType.Armor, Assert.Single(helm.affixes).affixType);
		Assert.Equal(new[] { SocketType.Stat, SocketType.Offensive, SocketType.Defensive }, helm.sockets.Select(s => s.socketType));
		Assert.False(string.IsNullOrEmpty(helm.name));

		InvEquipmentItem legendary = LootManager.RollNewArmorItem(10, ItemQuality.Legendary, ItemSlot.Boots);
		Assert.Equal(7, legendary.tier);
		Assert.Equal(4, legendary.sockets.Length);

		InvEquipmentItem ring = LootManager.RollNewArmorItem(10, ItemQuality.Rare, ItemSlot.Ring);
		Assert.Equal(3, ring.affixes.Count);
		Assert.Null(ring.sockets);
		AssertNoErrors();
	}

	// Tick hands a far drop's object back to the pool (keeping where it lay) and gives it one again when the player comes near.
	[Fact]
	public void DropsFarFromThePlayerKeepNoObjectUntilThePlayerComesNear()
	{
		PlayerActor player = CreateWorld();
		Vector3 far = player.transform.position + new Vector3(40f, 0f, 0f);
		LootManager.SpawnLoot(new InvBaseItem[] { LootManager.RollNewArmorItem(5, ItemQuality.Common, ItemSlot.Helm) }, null, far);
		LootManager.DroppedLootContainer drop = Assert.Single(LootManager.GetInstance().GetLootDropArray());

		EngineLoop.RunFrame();
		Assert.False(drop.beingRendered);
		Assert.Null(drop.drop);
		Vector3 lay = drop.position;

		player.transform.position = far;
		EngineLoop.RunFrame();
		Assert.True(drop.beingRendered);
		Assert.NotNull(drop.drop);
		Assert.Equal(lay, drop.drop.transform.position);
		Assert.Same(drop.item, LootManager.GetInstance().GetLootDropArray().Single().item);
		AssertNoErrors();
	}

	// Consuming with fewer than two drops around shows the failure message and pauses the game.
	[Fact]
	public void ConsumeWithASingleDropShowsWhyAndPauses()
	{
		PlayerActor player = CreateWorld();
		LootManager.SpawnLoot(new InvBaseItem[] { LootManager.RollNewArmorItem(5, ItemQuality.Rare, ItemSlot.Helm) }, null, player.transform.position);

		LootManager.GetInstance().ConsumeLoot();
		EngineLoop.RunFrame();

		Assert.True(InterfaceManager.GetInstance().informativeMenu.isOpen);
		Assert.Equal("informative18", InterfaceManager.GetInstance().informativeMenu.bodyLabel.text);
		Assert.True(GameManager.isPaused);
		Assert.Single(LootManager.GetInstance().GetLootDropArray());
		AssertNoErrors();
	}

	// A chest as the level holds it: clickable, with its minimap icon, sparkle and collider.
	private static TreasureChestReceiver Chest(Vector3 position)
	{
		GameObject go = new GameObject("Chest");
		go.AddComponent<BoxCollider>();
		go.transform.position = position;
		return World.AutoWire<TreasureChestReceiver>(go);
	}

	// The core world in the first jungle level with the drop prefabs, GameManager ticking LootManager each frame.
	private static PlayerActor CreateWorld()
	{
		World.EnterLevel(Constants.JUNGLE_01, "jungle_01_01");
		World.RegisterDropPrefabs();
		PlayerActor player = World.CreateCoreWorld();
		GameManager.CreateInstance();
		return player;
	}
}
