using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Death, revive and respawn: a lethal hit kills the player and opens the death menu, whose
/// buttons revive the player where they fell for a royal coin, send them back to town, or sell the two
/// items it offers for royal coins.
/// </summary>
public class DeathTests : GameTest
{
	// A lethal hit opens the death menu; a paid revive (1 coin) counts down, then revives at full health in god mode.
	[Fact]
	public void LethalHitOpensDeathMenuAndPaidReviveBringsPlayerBackInvulnerable()
	{
		PlayerActor player = Level(Constants.JUNGLE_01);
		player.AddRoyalCoins(1u);

		player.TakeDamage(null, player.Stats.MaxHealth, BaseAbility.DmgType.UNMITIGATABLE);
		Assert.True(player.IsDead());
		Assert.Equal(InterfaceManager.MenuType.Death, InterfaceManager.GetInstance().currentMenuType);
		Assert.Equal(1u, player.PlayerStats.TotalDeaths);

		Menu.SendMessage("Revive");
		EngineLoop.RunFor(3f);
		Assert.True(player.IsDead(), "the player stays dead while the countdown runs");
		EngineLoop.RunFor(4f);
		Assert.False(player.IsDead());
		Assert.Equal(player.Stats.MaxHealth, player.GetCurrentHealth());
		Assert.Equal(0u, player.GetRoyalCoins());
		Assert.Equal(InterfaceManager.MenuType.None, InterfaceManager.GetInstance().currentMenuType);
		Assert.True(StatusEffectManager.GetInstance().ActorHasBuff(player, Buff.BuffType.GOD_MODE));
		player.TakeDamage(null, player.Stats.MaxHealth, BaseAbility.DmgType.UNMITIGATABLE);
		Assert.False(player.IsDead(), "god mode keeps the revived player alive");
		Assert.False(EngineLoop.QuitRequested);
		AssertNoErrors();
	}

	// Without a coin the revive opens the in-app menu instead; the player stays dead and can queue no attack.
	[Fact]
	public void ReviveWithoutCoinsOpensInAppMenuAndKeepsPlayerDead()
	{
		PlayerActor player = Level(Constants.JUNGLE_01);
		player.TakeDamage(null, player.Stats.MaxHealth, BaseAbility.DmgType.UNMITIGATABLE);

		Menu.SendMessage("Revive");
		EngineLoop.RunFor(7f);
		Assert.True(player.IsDead());
		Assert.Equal(InterfaceManager.MenuType.InApp_Dynamic, InterfaceManager.GetInstance().currentMenuType);
		player.QueueAbility(0);
		Assert.False(player.AbilityIsQueued());
		Assert.False(EngineLoop.QuitRequested);
	}

	// In town the revive costs nothing.
	[Fact]
	public void ReviveInTownIsFree()
	{
		PlayerActor player = Level(Constants.TOWN_SCENE);
		player.TakeDamage(null, player.Stats.MaxHealth, BaseAbility.DmgType.UNMITIGATABLE);

		Menu.SendMessage("Revive");
		EngineLoop.RunFor(7f);
		Assert.False(player.IsDead());
		Assert.Equal(0u, player.GetRoyalCoins());
	}

	// Going back to town discards the loot gathered in the level and loads the town.
	[Fact]
	public void BackToTownDiscardsLootCacheAndLoadsTown()
	{
		PlayerActor player = Level(Constants.JUNGLE_01);
		Application.RegisterScene(Constants.LOADING_SCENE, "LoadingScene", null);
		Application.RegisterScene(Constants.TOWN_SCENE, "town_01_01", null);
		player.lootCache.AddItem(LootManager.RollNewArmorItem(5, LootManager.ItemQuality.Rare, LootManager.ItemSlot.Helm));
		player.TakeDamage(null, player.Stats.MaxHealth, BaseAbility.DmgType.UNMITIGATABLE);

		Menu.SendMessage("BackToTown");
		InterfaceManager.GetInstance().confirmationMenu.gameObject.SendMessage("Confirm");
		Assert.Equal(0, player.lootCache.numItemsInCache);
		Assert.False(player.IsDead());
		EngineLoop.RunFrames(5);
		Assert.Equal(Constants.TOWN_SCENE, Application.loadedLevel);
	}

	// An offer stays the same across deaths until bought; buying takes its quality's price and stores it.
	[Fact]
	public void OfferIsKeptUntilBoughtAndCostsItsQualitysPrice()
	{
		PlayerActor player = Level(Constants.JUNGLE_01);
		player.AddRoyalCoins(20u);
		player.TakeDamage(null, player.Stats.MaxHealth, BaseAbility.DmgType.UNMITIGATABLE);
		DeathMenu menu = InterfaceManager.GetInstance().deathMenu;
		string offer = OfferName(menu);

		Menu.SendMessage("Revive");
		EngineLoop.RunFor(7f);
		EngineLoop.RunFrames(7 * 60);
		player.TakeDamage(null, player.Stats.MaxHealth, BaseAbility.DmgType.UNMITIGATABLE);
		Assert.True(menu.isOpen);
		Assert.Equal(offer, OfferName(menu));

		uint coins = player.GetRoyalCoins();
		Menu.SendMessage("BuyItem1");
		InterfaceManager.GetInstance().confirmationMenu.gameObject.SendMessage("Confirm");
		InvBaseItem bought = player.storage.GetEquipmentStorage().Cast<InvBaseItem>().Concat(player.storage.GetGemStorage()).Single();
		Assert.Contains(bought.name, offer);
		int price = bought.quality == LootManager.ItemQuality.Rare ? 4 : bought.quality == LootManager.ItemQuality.Epic ? 7 : 10;
		Assert.Equal(coins - (uint)price, player.GetRoyalCoins());
	}

	private static GameObject Menu
	{
		get { return InterfaceManager.GetInstance().deathMenu.gameObject; }
	}

	private static string OfferName(DeathMenu menu)
	{
		return menu.gem1.gameObject.activeSelf ? menu.gem1.nameLabel.text : menu.equipment1.itemNameLabel.text;
	}

	/// <summary>Core world in level index with the death and in-app menus, GameManager ticking.</summary>
	private static PlayerActor Level(int index)
	{
		World.EnterLevel(index, "level" + index);
		DeathMenu menu = World.RegisterMenuPrefab<DeathMenu>("GUI/Menus/DeathMenu");
		World.AutoWire<CurrentlyEquippedWidget>(menu.equipment1.gameObject);
		World.AutoWire<CurrentlyEquippedWidget>(menu.equipment2.gameObject);
		World.AutoWire<InventoryGemWidget>(menu.gem1.gameObject);
		World.AutoWire<InventoryGemWidget>(menu.gem2.gameObject);
		World.RegisterMenuPrefab<InAppMenu_Dynamic>("GUI/Menus/InAppMenu_Dynamic");
		PlayerActor player = World.CreateCoreWorld();
		GameManager.CreateInstance();
		return player;
	}
}
