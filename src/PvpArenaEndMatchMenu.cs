/*
 * Shows the end-of-match screen for a PvP arena fight. Open reads the win state from ArenaManager,
 * shows the opponent in the paper doll, and builds a stats comparison and ability icons from
 * ArenaManager.pvpOpponentData. It then puts the main panel in view and moves the inspect panel
 * away. Inspect and BackToMainScreen swap the two panels, and ReturnToTown and Rematch clear the
 * menu stack before loading a scene. Update ticks the paper doll every frame.
 */
using UnityEngine;

public class PvpArenaEndMatchMenu : BaseMenu
{
	/// <summary>
	/// Set up in Initialize, given the opponent's data in Open and advanced each frame in Update.
	/// </summary>
	public PaperDoll paperDoll;
	public UILabel victoryLabel;
	public UILabel detailsLabel;
	/// <summary>
	/// Holds color-markup text built by UpdateStatsLabel and is blanked by Initialize.
	/// </summary>
	public UILabel statsLabel;
	/// <summary>
	/// The three active slots take entries 1, 2 and 3 of the opponent's activeAbilities, in that
	/// order.
	/// </summary>
	public UISprite activeAbil1;
	public UISprite activeAbil2;
	public UISprite activeAbil3;
	/// <summary>
	/// The three passive slots take entries 0, 1 and 2 of the opponent's passiveAbilities.
	/// </summary>
	public UISprite passiveAbil1;
	public UISprite passiveAbil2;
	public UISprite passiveAbil3;
	/// <summary>
	/// Only one of these two panels is in view at a time: the shown one sits at the menu's local
	/// origin and the other is moved to the dead-zone position.
	/// </summary>
	public GameObject mainScreenParent;
	public GameObject subScreenParent_inspect;
	public GameObject returnToTownButton;
	public GameObject rematchButton;

	void Update()
	{
		// Without a GameManager instance the doll still animates, using the fixed time step as its
		// delta.
		float deltaTime = ((!GameManager.hasInstance) ? Time.fixedDeltaTime : GameManager.GetInstance().realTimeDelta);
		paperDoll.TickPaperDoll(deltaTime);
	}

	public override void Initialize()
	{
		// Also clears the stats text so nothing is shown until Open fills it in.
		paperDoll.Initialize();
		statsLabel.text = string.Empty;
	}

	public override void Open()
	{
		// Both flags must be true for the win text; any other state, including a match not yet
		// marked over, shows the loss text.
		if (ArenaManager.matchIsOver && ArenaManager.matchWon)
		{
			// The [RRGGBB] tag colors the text up to the [-] closing tag.
			victoryLabel.text = "[00FF00]YOU WON[-]";
			detailsLabel.text = "You gained 300 spaghetti points!";
		}
		else
		{
			victoryLabel.text = "[FF0000]OPPONENT WON[-]";
			detailsLabel.text = "You lost 300 potato points.";
		}

		paperDoll.ShowPaperDoll(ArenaManager.pvpOpponentData);

		// The labels and icons are filled before SoldaTia.UpdateUIHooks and base.Open run.
		UpdateStatsLabel();
		UpdateAbilityIcons();
		SoldaTia.UpdateUIHooks(base.gameObject);
		base.Open();
		// Opening always returns to the main panel, so a menu reopened after Inspect does not
		// start on the inspect panel.
		mainScreenParent.transform.localPosition = Vector3.zero;
		Vector3 position = Constants.Instance.deadZone.position;
		// Only x and y come from the dead zone; z keeps the menu's own depth.
		position.z = base.transform.position.z;
		subScreenParent_inspect.transform.position = position;
	}

	private void ReturnToTown()
	{
		// The menu stack is cleared before the scene load in both exit paths.
		InterfaceManager.GetInstance().ClearMenuStack();
		LevelLoader.LoadLevel(Constants.TOWN_SCENE, false, 0f);
	}

	private void Rematch()
	{
		InterfaceManager.GetInstance().ClearMenuStack();
		// The player is respawned before the arena scene is loaded again.
		ActorManager.Player.Respawn(DeathMenu.RespawnLocation.HERE, true);
		LevelLoader.LoadLevel(Constants.PVP_ARENA, false, 0f);
	}

	private void BackToMainScreen()
	{
		// Moves the inspect panel in world space to the dead-zone point, then puts the main panel
		// back at its local origin.
		Vector3 position = Constants.Instance.deadZone.position;
		position.z = base.transform.position.z;
		subScreenParent_inspect.transform.position = position;
		mainScreenParent.transform.localPosition = Vector3.zero;
	}

	private void Inspect()
	{
		// The mirror image of BackToMainScreen: the main panel is moved to the dead zone and the
		// inspect panel comes into view.
		Vector3 position = Constants.Instance.deadZone.position;
		position.z = base.transform.position.z;
		mainScreenParent.transform.position = position;
		subScreenParent_inspect.transform.localPosition = Vector3.zero;
	}

	private void UpdateStatsLabel()
	{
		PlayerEnemy.PlayerEnemyDataContainer pvpOpponentData = ArenaManager.pvpOpponentData;
		// A fresh stats object at the opponent's level starts from level-based values. The loop
		// below adds each piece of gear to it.
		PlayerEnemyStats playerEnemyStats = new PlayerEnemyStats(null, pvpOpponentData.level);
		// The nine equipment slots are read in a fixed order, and null entries are skipped.
		InvEquipmentItem[] items = new InvEquipmentItem[9]
		{
			pvpOpponentData.mainHand, pvpOpponentData.offHand, pvpOpponentData.helm, pvpOpponentData.chest, pvpOpponentData.gloves, pvpOpponentData.legs, pvpOpponentData.boots, pvpOpponentData.ring,
			pvpOpponentData.neck
		};
		int itemIndex = 0;
		while (itemIndex < items.Length)
		{
			if (items[itemIndex] != null)
			{
				LootManager.ItemSlot itemSlot = items[itemIndex].Slot;
				// A HeldItem is counted as MainHand or OffHand depending on which of the
				// opponent's two hand fields it matches. For example, a held item stored in
				// offHand fails the mainHand check and becomes OffHand. Other items keep their own
				// Slot.
				if (itemSlot == LootManager.ItemSlot.HeldItem)
				{
					if (items[itemIndex] == pvpOpponentData.mainHand)
					{
						itemSlot = LootManager.ItemSlot.MainHand;
					}
					else if (items[itemIndex] == pvpOpponentData.offHand)
					{
						itemSlot = LootManager.ItemSlot.OffHand;
					}
				}
				// An item's own affixes are passed with false, and gem affixes are passed with
				// true below. Both use the host item's slot.
				playerEnemyStats.IncrementStats(itemSlot, items[itemIndex].affixes.ToArray(), false);
				// Items with a null or empty socket array add nothing for gems. A socket adds
				// stats only when its gem exists and has at least one affix.
				if (items[itemIndex].sockets != null && items[itemIndex].sockets.Length > 0)
				{
					for (int i = 0; i < items[itemIndex].sockets.Length; i++)
					{
						if (items[itemIndex].sockets[i].socketedGem != null && items[itemIndex].sockets[i].socketedGem.affixes != null && items[itemIndex].sockets[i].socketedGem.affixes.Count > 0)
						{
							playerEnemyStats.IncrementStats(itemSlot, items[itemIndex].sockets[i].socketedGem.affixes.ToArray(), true);
						}
					}
				}
			}
			itemIndex++;
		}
		// Every line below compares against the local player's current stats.
		PlayerActorStats playerStats = ActorManager.Player.PlayerStats;
		// A value is shown in yellow only when the opponent's value is strictly greater. For
		// example, opponent level 12 against player level 10 gives "Level: [FFFF00]12[-]", while
		// equal or lower values print plain.
		string generalStats = ((playerEnemyStats.CurrentLevel > playerStats.CurrentLevel) ? ("Level: [FFFF00]" + playerEnemyStats.CurrentLevel + "[-]\n") : ("Level: " + playerEnemyStats.CurrentLevel + "\n"));
		generalStats += ((playerEnemyStats.MaxHealth > playerStats.MaxHealth) ? ("Max Health: [FFFF00]" + playerEnemyStats.MaxHealth + "[-]\n") : ("Max Health: " + playerEnemyStats.MaxHealth + "\n"));
		generalStats += ((playerEnemyStats.MaxEnergy > playerStats.MaxEnergy) ? ("Max Energy: [FFFF00]" + playerEnemyStats.MaxEnergy + "[-]\n") : ("Max Energy: " + playerEnemyStats.MaxEnergy + "\n"));
		generalStats += ((playerEnemyStats.Strength > playerStats.Strength) ? ("Strength: [FFFF00]" + playerEnemyStats.Strength + "[-]\n") : ("Strength: " + playerEnemyStats.Strength + "\n"));
		generalStats += ((playerEnemyStats.Dexterity > playerStats.Dexterity) ? ("Dexterity: [FFFF00]" + playerEnemyStats.Dexterity + "[-]\n") : ("Dexterity: " + playerEnemyStats.Dexterity + "\n"));
		generalStats += ((playerEnemyStats.Intelligence > playerStats.Intelligence) ? ("Intelligence: [FFFF00]" + playerEnemyStats.Intelligence + "[-]\n") : ("Intelligence: " + playerEnemyStats.Intelligence + "\n"));
		// The last line of each section has no trailing newline, because the sections are joined
		// with blank lines at the end.
		generalStats = generalStats + ((playerEnemyStats.Vitality > playerStats.Vitality) ? ("Vitality: [FFFF00]" + playerEnemyStats.Vitality + "[-]") : ("Vitality: " + playerEnemyStats.Vitality));
		string offensiveStats = "Damage: ";
		// Damage holds a minimum in x and a maximum in y, and each is compared on its own. "N0"
		// rounds and adds group separators, so 1234.6 prints as "1,235". A highlighted minimum is
		// followed by " - ", a plain one by "-".
		offensiveStats += ((playerEnemyStats.Damage.x > playerStats.Damage.x) ? ("[FFFF00]" + playerEnemyStats.Damage.x.ToString("N0") + "[-] - ") : (playerEnemyStats.Damage.x.ToString("N0") + "-"));
		offensiveStats += ((playerEnemyStats.Damage.y > playerStats.Damage.y) ? ("[FFFF00]" + playerEnemyStats.Damage.y.ToString("N0") + "[-]") : playerEnemyStats.Damage.y.ToString("N0"));
		offensiveStats = offensiveStats + "\n";
		offensiveStats = offensiveStats + ((playerEnemyStats.PhysicalDamage > playerStats.PhysicalDamage) ? ("Physical Damage: [FFFF00]" + playerEnemyStats.PhysicalDamage + "[-]\n") : ("Physical Damage: " + playerEnemyStats.PhysicalDamage + "\n"));
		offensiveStats = offensiveStats + ((playerEnemyStats.MagicDamage > playerStats.MagicDamage) ? ("Magic Damage: [FFFF00]" + playerEnemyStats.MagicDamage + "[-]\n") : ("Magic Damage: " + playerEnemyStats.MagicDamage + "\n"));
		offensiveStats = offensiveStats + ((playerEnemyStats.HasteRating > playerStats.HasteRating) ? ("Haste Rating: [FFFF00]" + playerEnemyStats.HasteRating + "[-]\n") : ("Haste Rating: " + playerEnemyStats.HasteRating + "\n"));
		offensiveStats = offensiveStats + ((playerEnemyStats.AttackSpeed > playerStats.AttackSpeed) ? ("Attack Speed: [FFFF00]" + playerEnemyStats.PhysicalAttackSpeed + "[-]\n") : ("Attack Speed: " + playerEnemyStats.PhysicalAttackSpeed + "\n"));
		offensiveStats = offensiveStats + ((playerEnemyStats.MagicAttackSpeed > playerStats.MagicAttackSpeed) ? ("Cast Speed: [FFFF00]" + playerEnemyStats.MagicAttackSpeed + "[-]\n") : ("Cast Speed: " + playerEnemyStats.MagicAttackSpeed + "\n"));
		offensiveStats = offensiveStats + ((playerEnemyStats.ArmorPenetrationRating > playerStats.ArmorPenetrationRating) ? ("Armor Penetration Rating: [FFFF00]" + playerEnemyStats.ArmorPenetrationRating + "[-]\n") : ("Armor Penetration Rating: " + playerEnemyStats.ArmorPenetrationRating + "\n"));
		// The highlight covers the whole phrase, so the percent and the words after it are yellow
		// too.
		offensiveStats = offensiveStats + ((playerEnemyStats.ArmorPenetration > playerStats.ArmorPenetration) ? ("Attacks Ignore [FFFF00]" + playerEnemyStats.ArmorPenetration + "% of Armor[-]\n") : ("Attacks Ignore " + playerEnemyStats.ArmorPenetration + "% of Armor\n"));
		offensiveStats = offensiveStats + ((playerEnemyStats.CritRating > playerStats.CritRating) ? ("Crit Rating: [FFFF00]" + playerEnemyStats.CritRating + "[-]\n") : ("Crit Rating: " + playerEnemyStats.CritRating + "\n"));
		offensiveStats = offensiveStats + ((playerEnemyStats.CritChance > playerStats.CritChance) ? ("Crit Chance: [FFFF00]" + playerEnemyStats.CritChance + "[-]\n") : ("Crit Chance: " + playerEnemyStats.CritChance + "\n"));
		offensiveStats = offensiveStats + ((playerEnemyStats.CritDamage > playerStats.CritDamage) ? ("Crit Damage: [FFFF00]" + playerEnemyStats.CritDamage + "[-]\n") : ("Crit Damage: " + playerEnemyStats.CritDamage + "\n"));
		offensiveStats = offensiveStats + ((playerEnemyStats.Energy_Regen > playerStats.Energy_Regen) ? ("Energy Regen: [FFFF00]" + playerEnemyStats.Energy_Regen + "[-]\n") : ("Energy Regen: " + playerEnemyStats.Energy_Regen + "\n"));
		offensiveStats = offensiveStats + ((playerEnemyStats.Energy_On_Hit > playerStats.Energy_On_Hit) ? ("Energy Per Hit: [FFFF00]" + playerEnemyStats.Energy_On_Hit + "[-]\n") : ("Energy Per Hit: " + playerEnemyStats.Energy_On_Hit + "\n"));
		offensiveStats = offensiveStats + ((playerEnemyStats.LifeSteal > playerStats.LifeSteal) ? ("Life Steal: [FFFF00]" + playerEnemyStats.LifeSteal + "[-]\n") : ("Life Steal: " + playerEnemyStats.LifeSteal + "\n"));
		offensiveStats = offensiveStats + ((playerEnemyStats.StunChance > playerStats.StunChance) ? ("Chance To Stun On Hit: [FFFF00]" + playerEnemyStats.StunChance + "[-]\n") : ("Chance To Stun On Hit: " + playerEnemyStats.StunChance + "\n"));
		offensiveStats = offensiveStats + ((playerEnemyStats.SlowChance > playerStats.SlowChance) ? ("Chance To Slow On Hit: [FFFF00]" + playerEnemyStats.SlowChance + "[-]\n") : ("Chance To Slow On Hit: " + playerEnemyStats.SlowChance + "\n"));
		offensiveStats = offensiveStats + ((playerEnemyStats.MovementSpeed > playerStats.MovementSpeed) ? ("Movement Speed: [FFFF00]" + playerEnemyStats.MovementSpeed + "[-]") : ("Movement Speed: " + playerEnemyStats.MovementSpeed));
		// Like the general section, the defensive section begins without a leading newline, and
		// its last line has no trailing one.
		string defensiveStats = ((playerEnemyStats.Armor > playerStats.Armor) ? ("Armor: [FFFF00]" + playerEnemyStats.Armor + "[-]\n") : ("Armor: " + playerEnemyStats.Armor + "\n"));
		defensiveStats += ((playerEnemyStats.DodgeRating > playerStats.DodgeRating) ? ("Dodge Rating: [FFFF00]" + playerEnemyStats.DodgeRating + "[-]\n") : ("Dodge Rating: " + playerEnemyStats.DodgeRating + "\n"));
		defensiveStats += ((playerEnemyStats.DodgeChance > playerStats.DodgeChance) ? ("Dodge Chance: [FFFF00]" + playerEnemyStats.DodgeChance + "[-]\n") : ("Dodge Chance: " + playerEnemyStats.DodgeChance + "\n"));
		defensiveStats += ((playerEnemyStats.HP_Regen > playerStats.HP_Regen) ? ("HP Regen: [FFFF00]" + playerEnemyStats.HP_Regen + "[-]\n") : ("HP Regen: " + playerEnemyStats.HP_Regen + "\n"));
		defensiveStats += ((playerEnemyStats.Damage_Reflection > playerStats.Damage_Reflection) ? ("Damage Reflection: [FFFF00]" + playerEnemyStats.Damage_Reflection + "[-]\n") : ("Damage Reflection: " + playerEnemyStats.Damage_Reflection + "\n"));
		defensiveStats += ((playerEnemyStats.PotionEffectiveness > playerStats.PotionEffectiveness) ? ("Potion Effectiveness: [FFFF00]" + playerEnemyStats.PotionEffectiveness + "[-]\n") : ("Potion Effectiveness: " + playerEnemyStats.PotionEffectiveness + "\n"));
		defensiveStats += ((playerEnemyStats.Physical_Dmg_Reduction > playerStats.Physical_Dmg_Reduction) ? ("Physical Damage Reduction: [FFFF00]" + playerEnemyStats.Physical_Dmg_Reduction + "[-]\n") : ("Physical Damage Reduction: " + playerEnemyStats.Physical_Dmg_Reduction + "\n"));
		defensiveStats += ((playerEnemyStats.Magic_Dmg_Reduction > playerStats.Magic_Dmg_Reduction) ? ("Magic Damage Reduction: [FFFF00]" + playerEnemyStats.Magic_Dmg_Reduction + "[-]\n") : ("Magic Damage Reduction: " + playerEnemyStats.Magic_Dmg_Reduction + "\n"));
		defensiveStats += ((playerEnemyStats.ReducedMovementImpairs > playerStats.ReducedMovementImpairs) ? ("Movement Impairs Reduction: [FFFF00]" + playerEnemyStats.ReducedMovementImpairs + "[-]") : ("Movement Impairs Reduction: " + playerEnemyStats.ReducedMovementImpairs));
		// The three sections get green headers and are separated by one blank line each.
		statsLabel.text = "[00FF00]General Stats:[-]\n" + generalStats + "\n\n[00FF00]Offensive Stats:[-]\n" + offensiveStats + "\n\n[00FF00]Defensive Stats:[-]\n" + defensiveStats;
	}

	private void UpdateAbilityIcons()
	{
		PlayerEnemy.PlayerEnemyDataContainer pvpOpponentData = ArenaManager.pvpOpponentData;
		// Reads entries 1 to 3, so activeAbilities needs at least four entries. Entry 0 is never
		// shown here.
		for (int i = 1; i < 4; i++)
		{
			// A name that matches no case leaves iconLabel null, and the matching icon is then hidden
			// instead of showing an old sprite.
			string iconLabel = null;
			// A null entry leaves iconLabel null, so its slot is hidden.
			if (pvpOpponentData.activeAbilities[i] != null)
			{
				// Ability names must match a case exactly, including spaces and capitals.
				switch (pvpOpponentData.activeAbilities[i].abilityName)
				{
				case "Against All Odds":
					iconLabel = "pylon_GUI_icon_AgainstAllOdds";
					break;
				case "Charge":
					iconLabel = "pylon_GUI_icon_charge";
					break;
				case "Roar":
					iconLabel = "pylon_GUI_icon_Roar";
					break;
				case "Obliterate":
					iconLabel = "pylon_GUI_icon_obliterate";
					break;
				case "Protection":
					iconLabel = "pylon_GUI_icon_protection";
					break;
				case "Whirlwind":
					iconLabel = "pylon_GUI_icon_whirlwind";
					break;
				case "Backstab":
					iconLabel = "pylon_GUI_icon_BackStab";
					break;
				case "Blur":
					iconLabel = "pylon_GUI_icon_blur";
					break;
				case "Evasion":
					iconLabel = "pylon_GUI_icon_evasion";
					break;
				case "Flurry":
					iconLabel = "pylon_GUI_icon_flurry";
					break;
				case "Poison Dagger":
					iconLabel = "pylon_GUI_icon_poisonDagger";
					break;
				case "Sleeping Dart":
					iconLabel = "pylon_GUI_icon_sleepingDart";
					break;
				case "Acid Burn":
					iconLabel = "pylon_GUI_icon_AcidBurn";
					break;
				case "Heal":
					iconLabel = "pylon_GUI_icon_Heal";
					break;
				case "Icicles":
					iconLabel = "pylon_GUI_icon_icicles";
					break;
				case "Death Vial":
					iconLabel = "pylon_GUI_icon_deathVial";
					break;
				case "Vortex":
					iconLabel = "pylon_GUI_icon_Vortex";
					break;
				case "Wind Storm":
					iconLabel = "pylon_GUI_icon_windStorm";
					break;
				}
			}
			// Entry 1 drives activeAbil1 and entry 2 drives activeAbil2; the remaining pass, entry
			// 3, falls through to activeAbil3.
			if (i == 1)
			{
				if (!string.IsNullOrEmpty(iconLabel))
				{
					// The sprite name is set before the icon is enabled, so it is not enabled
					// while still showing the previous name.
					activeAbil1.spriteName = iconLabel;
					activeAbil1.enabled = true;
				}
				else
				{
					activeAbil1.enabled = false;
				}
			}
			else if (i == 2)
			{
				if (!string.IsNullOrEmpty(iconLabel))
				{
					activeAbil2.spriteName = iconLabel;
					activeAbil2.enabled = true;
				}
				else
				{
					activeAbil2.enabled = false;
				}
			}
			else if (!string.IsNullOrEmpty(iconLabel))
			{
				activeAbil3.spriteName = iconLabel;
				activeAbil3.enabled = true;
			}
			else
			{
				activeAbil3.enabled = false;
			}
		}
		// Reads entries 0 to 2, so passiveAbilities needs at least three entries.
		for (int j = 0; j < 3; j++)
		{
			// Reset each pass so a hidden passive slot never reuses the previous slot's sprite
			// name.
			string iconLabel = null;
			if (pvpOpponentData.passiveAbilities[j] != null)
			{
				// Same exact-name matching as the active abilities. Sprite names need not repeat
				// the ability name, as with Recovery.
				switch (pvpOpponentData.passiveAbilities[j].abilityName)
				{
				case "Cunning":
					iconLabel = "pylon_GUI_icon_Cunning";
					break;
				case "Death Dance":
					iconLabel = "pylon_GUI_icon_DeathDance";
					break;
				case "Open Wounds":
					iconLabel = "pylon_GUI_icon_OpenWounds";
					break;
				case "Clarity":
					iconLabel = "pylon_GUI_icon_Clarity";
					break;
				case "Harmony":
					iconLabel = "pylon_GUI_icon_Harmony";
					break;
				case "Recovery":
					iconLabel = "pylon_GUI_icon_QuickRecovery";
					break;
				case "Bloodlust":
					iconLabel = "pylon_GUI_icon_BloodLust";
					break;
				case "No Mercy":
					iconLabel = "pylon_GUI_icon_NoMercy";
					break;
				case "Riddle of Steel":
					iconLabel = "pylon_GUI_icon_RiddleOfSteel";
					break;
				}
			}
			// Entries 0 and 1 drive the first two passive sprites, and entry 2 falls through to
			// passiveAbil3.
			if (j == 0)
			{
				if (!string.IsNullOrEmpty(iconLabel))
				{
					passiveAbil1.spriteName = iconLabel;
					passiveAbil1.enabled = true;
				}
				else
				{
					passiveAbil1.enabled = false;
				}
			}
			else if (j == 1)
			{
				if (!string.IsNullOrEmpty(iconLabel))
				{
					passiveAbil2.spriteName = iconLabel;
					passiveAbil2.enabled = true;
				}
				else
				{
					passiveAbil2.enabled = false;
				}
			}
			else if (!string.IsNullOrEmpty(iconLabel))
			{
				passiveAbil3.spriteName = iconLabel;
				passiveAbil3.enabled = true;
			}
			else
			{
				passiveAbil3.enabled = false;
			}
		}
	}
}
