using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Abilities: the ability menu's cards unlock, upgrade and assign abilities with the player's
/// ability points, and its respec gives the points back for gold; the HUD's ability buttons queue the
/// equipped abilities, which run in the player's tick with their energy cost and cooldown.
/// </summary>
public class AbilityTests : GameTest
{
	// A card's Unlock and Upgrade spend a point each, Assign + a tap on an active slot equips it there.
	[Fact]
	public void MenuUnlocksUpgradesAndAssignsAnAbility()
	{
		PlayerActor player = Player(4);
		AbilityMenu menu = OpenMenu();
		Assert.IsAssignableFrom<PlayerAbility_Active_Primary>(player.GetActiveAbility(0));
		menu.gameObject.SendMessage("OnStrengthSelect", true);
		GameObject card = Card(menu, "Protection");
		PlayerAbility protection = card.GetComponent<AbilityIcon>().AttachedAbility;
		BaseAbility equipped = null;
		player.onAbilityEquippedEvent += a => equipped = a;

		card.SendMessage("Unlock");
		Confirm();
		card.SendMessage("Upgrade");
		Confirm();
		card.SendMessage("Assign");
		UICamera.Tap(menu.activeButton2);

		Assert.True(protection.IsUnlocked);
		Assert.Equal(1, protection.CurrentLevel);
		Assert.Equal(1, player.PlayerStats.UnspentAbilityPoints);
		Assert.Equal("1", menu.skillPointLabel.text);
		Assert.Same(protection, player.GetActiveAbility(2));
		Assert.Same(protection, equipped);
		AssertNoErrors();
	}

	// A HUD ability button runs its ability: energy spent, cooldown started, no second use until it ends.
	[Fact]
	public void HudButtonRunsTheAbilityOnceUntilItsCooldownEnds()
	{
		PlayerActor player = Player(4);
		PlayerAbility_Active protection = (PlayerAbility_Active)player.GetAllStrAbilities().Single(a => a.Key == "Protection");
		protection.Unlock();
		player.EquipActiveAbility(1, protection);
		player.DisableEnergyRegen(true);
		GameObject button = InterfaceManager.GetInstance().HUD.ability1Parent;
		int energy = player.GetCurrentEnergy();

		UICamera.Press(button, Vector2.zero);
		EngineLoop.RunFrames(2);
		UICamera.Release();
		Assert.Equal(energy - 50, player.GetCurrentEnergy());
		Assert.True(StatusEffectManager.GetInstance().ActorHasBuff(player, Buff.BuffType.SHIELD));
		Assert.False(protection.IsOffCooldown);

		UICamera.Press(button, Vector2.zero);
		EngineLoop.RunFrames(2);
		UICamera.Release();
		Assert.Equal(energy - 50, player.GetCurrentEnergy());

		EngineLoop.RunFrames(31 * 60);
		Assert.True(protection.IsOffCooldown);
		AssertNoErrors();
	}

	// Respec is refused when nothing was spent or gold is short; for 500 gold it refunds, locks and unequips all.
	[Fact]
	public void RespecTakesGoldAndGivesEveryPointBack()
	{
		PlayerActor player = Player(5);
		AbilityMenu menu = OpenMenu();
		Localization.instance.Load("English", "informative15 = Nothing to respec\ninformative7 = Not enough gold");
		Localization.instance.currentLanguage = "English";
		player.AddGold(600u);

		menu.gameObject.SendMessage("Respec");
		Assert.Equal("Nothing to respec", Informative());

		PlayerAbility_Active protection = (PlayerAbility_Active)player.GetAllStrAbilities().Single(a => a.Key == "Protection");
		PlayerAbility_Passive passive = player.GetAllStrAbilities().OfType<PlayerAbility_Passive>().First();
		menu.Unlock(protection);
		menu.Upgrade(protection);
		menu.Unlock(passive);
		player.EquipActiveAbility(1, protection);
		player.EquipPassiveAbility(0, passive);
		player.RemoveGold(200u);
		menu.gameObject.SendMessage("Respec");
		Assert.Equal("Not enough gold", Informative());
		Assert.Equal(400u, player.GetGold());

		player.AddGold(100u);
		menu.gameObject.SendMessage("Respec");
		Confirm();
		Assert.Equal(0u, player.GetGold());
		Assert.Equal(player.PlayerStats.TotalAbilityPoints, player.PlayerStats.UnspentAbilityPoints);
		Assert.Equal(1, player.PlayerStats.NumberOfRespecsPurchased);
		Assert.False(protection.IsUnlocked);
		Assert.Equal(0, protection.CurrentLevel);
		Assert.Null(player.GetActiveAbility(1));
		Assert.Null(player.GetPassiveAbility(0));
		Assert.IsAssignableFrom<PlayerAbility_Active_Primary>(player.GetActiveAbility(0));
		Assert.Equal(player.PlayerStats.TotalAbilityPoints.ToString(), menu.skillPointLabel.text);
	}

	// Upgrading needs an unspent point and stops at level 5.
	[Fact]
	public void UpgradeNeedsAPointAndStopsAtTheTopLevel()
	{
		PlayerActor player = Player(10);
		AbilityMenu menu = OpenMenu();
		PlayerAbility whirlwind = player.GetAllStrAbilities().Single(a => a.Key == "Whirlwind");
		Assert.True(menu.Unlock(whirlwind));
		while (menu.Upgrade(whirlwind))
		{
		}
		Assert.Equal(PlayerAbility.MAX_LEVEL, whirlwind.CurrentLevel);
		Assert.True(player.PlayerStats.UnspentAbilityPoints > 0);

		PlayerAbility charge = player.GetAllStrAbilities().Single(a => a.Key == "Charge");
		Assert.True(menu.Unlock(charge));
		while (player.PlayerStats.UnspentAbilityPoints > 0)
		{
			Assert.True(menu.Upgrade(charge));
		}
		int level = charge.CurrentLevel;
		Assert.False(menu.Upgrade(charge));
		Assert.Equal(level, charge.CurrentLevel);
		Assert.Equal(0, player.PlayerStats.UnspentAbilityPoints);
	}

	// Locked abilities can't be equipped, a primary always goes to slot 0, re-equipping to another slot swaps.
	[Fact]
	public void EquipRulesForLockedPrimaryAndSwappedAbilities()
	{
		// The primary's hand effects: swapping it out destroys their materials.
		foreach (string side in new[] { "Right", "Left" })
		{
			World.Child(World.RegisterParticlePrefab("Particles/Jane_Smash_" + side).gameObject, "Mesh").AddComponent<MeshRenderer>();
		}
		PlayerActor player = Player(4);
		PlayerAbility_Active[] actives = player.GetAllStrAbilities().OfType<PlayerAbility_Active>().Where(a => !(a is PlayerAbility_Active_Primary)).ToArray();
		PlayerAbility_Active first = actives[0], second = actives[1];

		player.EquipActiveAbility(1, first);
		Assert.Null(player.GetActiveAbility(1));

		first.Unlock();
		second.Unlock();
		player.EquipActiveAbility(1, first);
		player.EquipActiveAbility(2, second);
		player.EquipActiveAbility(2, first);
		Assert.Same(first, player.GetActiveAbility(2));
		Assert.Same(second, player.GetActiveAbility(1));

		PlayerAbility_Active_Primary other = player.GetAllPrimaryAbilities().First(p => p != player.GetActiveAbility(0));
		player.EquipActiveAbility(3, other);
		Assert.Same(other, player.GetActiveAbility(0));
		Assert.Same(first, player.GetActiveAbility(2));
		Assert.Null(player.GetActiveAbility(3));
	}

	/// <summary>A new character past the tutorial (the HUD shows the ability buttons, passives can be
	/// learned) levelled to the given level, in a core world with the ability menu and GameManager
	/// ticking.</summary>
	private static PlayerActor Player(int level)
	{
		World.RegisterAbilityMenu();
		PlayerActor player = World.CreateCoreWorld();
		GameManager.CreateInstance();
		QuestManager.currentQuestObjective = QuestManager.QuestObjective.ENTER_JUNGLE_LVL_01_03;
		InterfaceManager.GetInstance().HUD.Show(true);
		for (int i = 1; i < level; i++)
		{
			player.LevelUp();
		}
		return player;
	}

	private static AbilityMenu OpenMenu()
	{
		InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.Skills);
		EngineLoop.RunFrame();
		return InterfaceManager.GetInstance().abilityMenu;
	}

	private static GameObject Card(AbilityMenu menu, string key)
	{
		return menu.abilityTable.children.Select(t => t.gameObject).Single(c => c.GetComponent<AbilityIcon>().AttachedAbility.Key == key);
	}

	/// <summary>Taps Confirm on the confirmation menu and waits for it to close.</summary>
	private static void Confirm()
	{
		InterfaceManager.GetInstance().confirmationMenu.gameObject.SendMessage("Confirm");
		EngineLoop.RunFrames(90);
	}

	/// <summary>The text of the informative menu now open, which is then closed.</summary>
	private static string Informative()
	{
		InformativeMenu menu = InterfaceManager.GetInstance().informativeMenu;
		string text = menu.isOpen ? menu.bodyLabel.text : null;
		menu.Close();
		EngineLoop.RunFrames(90);
		return text;
	}
}
