using UnityEngine;
using Xunit;
using ItemSlot = LootManager.ItemSlot;
using ItemQuality = LootManager.ItemQuality;
using SocketType = LootManager.SocketType;
using MenuType = InterfaceManager.MenuType;

/// <summary>
/// Loot cache, reveal and level complete: treasure chests picked up in a level wait in
/// the player's LootCache; the claim menu reveals and claims them one at a time, the level's exit
/// shows what is waiting, and the HUD offers to reveal them early for a royal coin.
/// </summary>
public class LootCacheTests : GameTest
{
	// Taps reveal (a second tap cuts the effect short) then claim each chest into storage, oldest first; the menu closes after the last.
	[Fact]
	public void ClaimMenuRevealsAndClaimsTheChestsOneAtATime()
	{
		PlayerActor player = CreateWorld();
		InvEquipmentItem helm = LootManager.RollNewArmorItem(5, ItemQuality.Rare, ItemSlot.Helm);
		InvGem gem = LootManager.RollNewGem(5, ItemQuality.Epic, SocketType.Stat);
		player.lootCache.AddItem(helm);
		player.lootCache.AddItem(gem);
		InterfaceManager ui = InterfaceManager.GetInstance();

		ui.PushMenu(MenuType.ClaimLootCache);
		ClaimLootCacheMenu menu = ui.claimLootCacheMenu;
		Assert.True(menu.isOpen);
		Assert.Equal("revealChest_rare", menu.itemIcon.spriteName);

		Tap(menu);
		EngineLoop.RunFor(2f);
		Assert.Equal(helm.iconName, menu.itemIcon.spriteName);
		Assert.True(menu.equipmentWidget.gameObject.activeSelf);

		Tap(menu);
		Assert.Contains(helm, player.storage.GetEquipmentStorage());
		Assert.Equal(1, player.lootCache.numItemsInCache);
		Assert.Equal("revealChest_epic", menu.itemIcon.spriteName);

		Tap(menu);
		EngineLoop.RunFrame();
		Tap(menu);
		Assert.Equal(gem.iconName, menu.itemIcon.spriteName);
		Assert.True(menu.gemWidget.gameObject.activeSelf);
		Assert.DoesNotContain(gem, player.storage.GetGemStorage());

		Tap(menu);
		Assert.Contains(gem, player.storage.GetGemStorage());
		Assert.Equal(0, player.lootCache.numItemsInCache);
		Assert.False(menu.isOpen);
		Assert.Equal(MenuType.None, ui.currentMenuType);
		AssertNoErrors();
	}

	// Reaching the level's exit with chests waiting lists them by quality; once identified, the menu shows the travel screen.
	[Fact]
	public void LevelExitListsWaitingChestsThenOffersTravel()
	{
		PlayerActor player = CreateWorld();
		player.lootCache.AddItem(LootManager.RollNewArmorItem(5, ItemQuality.Legendary, ItemSlot.Neck));
		player.lootCache.AddItem(LootManager.RollNewArmorItem(5, ItemQuality.Magic, ItemSlot.Boots));
		LoadLevelTrigger exit = null;
		EngineLoop.Build(() =>
		{
			exit = new GameObject("Exit").AddComponent<LoadLevelTrigger>();
			exit.gameObject.AddComponent<BoxCollider>();
			exit.levelToLoad = "jungle_01_02";
			exit.claimLootCache = true;
		});

		exit.gameObject.SendMessage("OnTriggerEnter", player.gameObject.AddComponent<SphereCollider>());
		EngineLoop.RunFrame();

		InterfaceManager ui = InterfaceManager.GetInstance();
		LevelCompleteMenu menu = ui.levelCompleteMenu;
		Assert.Equal(MenuType.LevelComplete, ui.currentMenuType);
		Assert.True(menu.screen1Parent.activeSelf);
		Assert.StartsWith("x 01", menu.legendaryLabel.text);
		Assert.StartsWith("x 00", menu.epicLabel.text);
		Assert.StartsWith("x 01", menu.magicLabel.text);
		Assert.True(player.HasDiscoveredWaypoint(5));

		menu.gameObject.SendMessage("IdentifyLoot");
		Assert.Equal(MenuType.ClaimLootCache, ui.currentMenuType);
		for (int i = 0; i < 6 && ui.currentMenuType == MenuType.ClaimLootCache; i++)
		{
			Tap(ui.claimLootCacheMenu);
			Tap(ui.claimLootCacheMenu);
			Tap(ui.claimLootCacheMenu);
		}

		Assert.Equal(MenuType.LevelComplete, ui.currentMenuType);
		Assert.Equal(2, player.storage.GetEquipmentCount());
		Assert.True(menu.screen2Parent.activeSelf);
		Assert.False(menu.screen1Parent.activeSelf);
		AssertNoErrors();
	}

	// Revealing early costs one royal coin: without one the shop opens and the chests stay; an empty cache only says so.
	[Fact]
	public void RevealNowNeedsARoyalCoin()
	{
		PlayerActor player = CreateWorld();
		InterfaceManager ui = InterfaceManager.GetInstance();
		GameObject hud = ui.HUD.gameObject;

		hud.SendMessage("UnlockLoot");
		Assert.Equal(MenuType.None, ui.currentMenuType);
		Assert.Equal("informative17", ui.informativeMenu.bodyLabel.text);

		player.lootCache.AddItem(LootManager.RollNewArmorItem(5, ItemQuality.Rare, ItemSlot.Gloves));
		hud.SendMessage("UnlockLoot");
		Assert.Equal(MenuType.RevealLootNow, ui.currentMenuType);

		ui.revealLootNowMenu.gameObject.SendMessage("IdentifyLoot");
		Assert.Equal(MenuType.InApp_Dynamic, ui.currentMenuType);
		Assert.Equal(1, player.lootCache.numItemsInCache);

		ui.PopMenu();
		player.AddRoyalCoins(1u);
		ui.revealLootNowMenu.gameObject.SendMessage("IdentifyLoot");
		Assert.Equal(MenuType.ClaimLootCache, ui.currentMenuType);
		Assert.Equal(0u, player.GetRoyalCoins());
		AssertNoErrors();
	}

	// ClaimAll takes only what storage has room for; Discard throws the rest away and the HUD counts go.
	[Fact]
	public void ClaimAllLeavesWhatHasNoRoomAndDiscardEmptiesTheCache()
	{
		PlayerActor player = CreateWorld();
		while (player.storage.HasRoomInEquipmentStorage())
		{
			player.storage.AddItem(new InvEquipmentItem(ItemSlot.Boots, 1, ItemQuality.Common, 0));
		}
		InvEquipmentItem ring = LootManager.RollNewArmorItem(5, ItemQuality.Magic, ItemSlot.Ring);
		InvGem gem = LootManager.RollNewGem(5, ItemQuality.Magic, SocketType.Defensive);
		player.lootCache.AddItem(ring);
		player.lootCache.AddItem(gem);
		HeadsUpDisplay hud = InterfaceManager.GetInstance().HUD;
		Assert.Equal("2", hud.lootCache_magicItemsLabel.text);

		player.lootCache.ClaimAll();
		Assert.Contains(gem, player.storage.GetGemStorage());
		Assert.Same(ring, player.lootCache.nextItem);
		Assert.Equal("1", hud.lootCache_magicItemsLabel.text);

		player.lootCache.Discard();
		Assert.Equal(0, player.lootCache.numItemsInCache);
		Assert.DoesNotContain(ring, player.storage.GetEquipmentStorage());
		Assert.False(hud.lootCache_magicItemsLabel.enabled);
		AssertNoErrors();
	}

	// A tap on the claim menu (its collider's UIButtonMessenger sends "Reveal").
	private static void Tap(ClaimLootCacheMenu menu)
	{
		menu.gameObject.SendMessage("Reveal");
	}

	// The core world in the first jungle level with GameManager running, and the prefabs of the menus
	// these jobs open and of the reveal effect.
	private static PlayerActor CreateWorld()
	{
		World.EnterLevel(Constants.JUNGLE_01, "jungle_01_01");
		ClaimLootCacheMenu claim = World.RegisterMenuPrefab<ClaimLootCacheMenu>("GUI/Menus/ClaimLootCacheMenu");
		World.AutoWire<CurrentlyEquippedWidget>(claim.equipmentWidget.gameObject);
		World.AutoWire<InventoryGemWidget>(claim.gemWidget.gameObject);
		RevealNowMenu reveal = World.RegisterMenuPrefab<RevealNowMenu>("GUI/Menus/RevealLootNowMenu");
		World.AutoWire<CurrentlyEquippedWidget>(reveal.equipment1.gameObject);
		World.AutoWire<CurrentlyEquippedWidget>(reveal.equipment2.gameObject);
		World.AutoWire<InventoryGemWidget>(reveal.gem1.gameObject);
		World.AutoWire<InventoryGemWidget>(reveal.gem2.gameObject);
		World.RegisterMenuPrefab<LevelCompleteMenu>("GUI/Menus/LevelCompleteMenu");
		World.RegisterMenuPrefab<InAppMenu_Dynamic>("GUI/Menus/InAppMenu_Dynamic");
		GameObject particle = Resources.CreatePrefab("Particles/identifyParticle");
		particle.AddComponent<ParticleSystem>();
		particle.AddComponent<ReuseableParticle>();
		PlayerActor player = World.CreateCoreWorld();
		GameManager.CreateInstance();
		return player;
	}
}
