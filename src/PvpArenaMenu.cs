/*
 * Shows a randomly rolled PvP opponent and starts a match against it. Opening the menu hides the
 * six ability sprites. It then starts a coroutine that waits a short random time, picks an
 * opponent for the player's level, and fills the paper doll, the stats label and the ability icons
 * from it. The opponent stays in _opponent until Close clears it, and BeginMatch hands it to
 * ArenaManager before loading the arena level. _rollingRoutine lets only one roll run at a time,
 * while Update advances the paper doll every frame.
 */
using System.Collections;
using UnityEngine;

public class PvpArenaMenu : BaseMenu
{
	public PaperDoll paperDoll;
	public UILabel statsLabel;
	public UISprite activeAbil1;
	public UISprite activeAbil2;
	public UISprite activeAbil3;
	public UISprite passiveAbil1;
	public UISprite passiveAbil2;
	public UISprite passiveAbil3;

	/// <summary>
	/// Opponent on display. It is null until the first roll finishes and again after Close.
	/// UpdateStatsLabel and UpdateAbilityIcons read it directly, so they are called only after
	/// RollOpponent assigns it.
	/// </summary>
	private PlayerEnemy.PlayerEnemyDataContainer _opponent = null;
	/// <summary>
	/// Handle of the running roll, or null when none runs. RerollOpponent starts a roll only while
	/// it is null, and OnFinishedRolling sets it back to null.
	/// </summary>
	private ManagedCoroutine _rollingRoutine = null;
	
	void Update()
	{
		// Uses GameManager's realTimeDelta when a GameManager exists, otherwise the fixed
		// timestep, so the doll still advances without one.
		float localDelta = GameManager.hasInstance ? GameManager.GetInstance().realTimeDelta : Time.fixedDeltaTime;
		
		paperDoll.TickPaperDoll( localDelta );
	}
	
	public override void Initialize()
	{
		paperDoll.Initialize();
		statsLabel.text = string.Empty;
	}
	
	public override void Open()
	{
		// All six ability sprites start hidden. UpdateAbilityIcons enables only those it finds a
		// sprite name for once a roll completes.
		activeAbil1.enabled = false;
		activeAbil2.enabled = false;
		activeAbil3.enabled = false;
		passiveAbil1.enabled = false;
		passiveAbil2.enabled = false;
		passiveAbil3.enabled = false;
		SoldaTia.UpdateUIHooks(gameObject);
		
		// A new opponent is rolled on each open. If a roll is still running, this call does
		// nothing and that roll's result is shown.
		RerollOpponent();
		
		base.Open();
	}
	
	public override void Close()
	{
		// Forgets the shown opponent, so the next Open rolls a new one.
		_opponent = null;
		
		base.Close();
	}
	
	void CloseMenu()
	{
		// Clears the whole menu stack rather than popping only this menu. BeginMatch calls it just
		// before loading the arena level.
		InterfaceManager.GetInstance().ClearMenuStack();
	}
	void RerollOpponent()
	{
		// Calls made while a roll runs do nothing, so two rolls never overlap and race to set
		// _opponent and the widgets.
		if( _rollingRoutine == null )
		{
			_rollingRoutine = ManagedCoroutine.Create( RollOpponent() );
			// Subscribed so the handle is cleared when the routine ends, letting a later
			// RerollOpponent call start a new roll.
			_rollingRoutine.onFinished += OnFinishedRolling;
		}

	}
	void BeginMatch()
	{
		// PvP mode and the current opponent are set on ArenaManager before the menus are cleared
		// and the pvpArena level is loaded.
		ArenaManager.SetAsPvpMatch();
		ArenaManager.SetOpponent( _opponent );
		
		CloseMenu();
		LevelLoader.LoadLevel("pvpArena", false, 0f);
	}
	
	IEnumerator RollOpponent()
	{
		// The previous opponent's doll, stats and icons are cleared first, so none of them show
		// during the wait.
		activeAbil1.enabled = false;
		activeAbil2.enabled = false;
		activeAbil3.enabled = false;
		passiveAbil1.enabled = false;
		passiveAbil2.enabled = false;
		passiveAbil3.enabled = false;
		paperDoll.ClearRenders();
		statsLabel.text = "ROLLING NEW OPPONENT...";

		// Random wait of 0.5 to 1.5 seconds, reduced by one frame's delta per iteration. For
		// example, a 1.0 s wait at deltas of about 0.0167 s lasts roughly 60 frames.
		float timeDelay = Random.Range(0.5f, 1.5f);
		while( timeDelay > 0 )
		{
			float deltaTime = GameManager.hasInstance ? GameManager.GetInstance().realTimeDelta : Time.fixedDeltaTime;
			
			timeDelay -= deltaTime;
			yield return null;
		}

		// The opponent is chosen for the player's current level, after the wait, so the three
		// refresh calls below read the opponent from this roll.
		_opponent = PlayerEnemy.GetRandomOpponent( ActorManager.Player.Stats.CurrentLevel );
		
		paperDoll.ShowPaperDoll(_opponent);
		UpdateStatsLabel();
		UpdateAbilityIcons();
	}
	void OnFinishedRolling(bool killed)
	{
		// Ignores killed and always clears the handle so RerollOpponent can start a new roll.
		_rollingRoutine = null;
	}
	/// <summary>
	/// Builds the opponent's stats from its level plus the affixes of its nine equipment slots and
	/// their socketed gems. It writes them to statsLabel in three sections and highlights in yellow
	/// each value that is strictly higher than the player's own.
	/// </summary>
	void UpdateStatsLabel()
	{
		// Get what the opponent's stats would be if the player fought right now
		PlayerEnemyStats enemyStats = new PlayerEnemyStats(null, _opponent.level);
		
		// The opponent's nine equipment slots in a fixed order. Empty slots stay null and are
		// skipped below.
		InvEquipmentItem[] items = new InvEquipmentItem[] {
			_opponent.mainHand,
			_opponent.offHand,
			_opponent.helm,
			_opponent.chest,
			_opponent.gloves,
			_opponent.legs,
			_opponent.boots,
			_opponent.ring,
			_opponent.neck
		};
		
		for(int i = 0; i < items.Length; ++i)
		{
			if( items[i] != null )
			{
				LootManager.ItemSlot itemSlot = items[i].Slot;
				// A HeldItem can sit in either hand, so its slot is resolved by reference. The
				// item counts as MainHand if it is the main hand, otherwise as OffHand if it is
				// the off hand; if one object filled both fields, the main-hand check wins.
				if( itemSlot == LootManager.ItemSlot.HeldItem )
				{
					// depending on which hand, we need to designate it as
					// either the main or off hand in order to correctly calculate
					// the player's stats
					if( items[i] == _opponent.mainHand )
						itemSlot = LootManager.ItemSlot.MainHand;
					else if( items[i] == _opponent.offHand )
						itemSlot = LootManager.ItemSlot.OffHand;
				}
				
				// The item's own affixes are added with false and each socketed gem's affixes with
				// true, all under the same resolved slot.
				enemyStats.IncrementStats(itemSlot, items[i].affixes.ToArray(), false);
				if( items[i].sockets != null &&
				    items[i].sockets.Length > 0 )
				{
					for(int j = 0; j < items[i].sockets.Length; ++j)
					{
						// Only sockets holding a gem with at least one affix add stats. Empty
						// sockets and gems without affixes are skipped.
						if( items[i].sockets[j].socketedGem != null &&
						    items[i].sockets[j].socketedGem.affixes != null &&
						    items[i].sockets[j].socketedGem.affixes.Count > 0 )
						{
							enemyStats.IncrementStats(itemSlot, items[i].sockets[j].socketedGem.affixes.ToArray(), true);
						}
					}
				}
			}
		}
		
		PlayerActorStats ps = ActorManager.Player.PlayerStats;
		
		// Each line uses NGUI colour markup, where [FFFF00] starts yellow and [-] ends it. The
		// colour is applied only when the opponent's value is greater than the player's, so equal
		// values stay plain; for example, Strength 120 against the player's 100 gives "Strength:
		// [FFFF00]120[-]". The last line of each section has no trailing newline because the
		// sections are joined at the end.
		string generalStats = enemyStats.CurrentLevel > ps.CurrentLevel ? 
			"Level: [FFFF00]" + enemyStats.CurrentLevel + "[-]\n" :
			"Level: " + enemyStats.CurrentLevel + "\n";
		generalStats += enemyStats.MaxHealth > ps.MaxHealth ? 
			"Max Health: [FFFF00]" + enemyStats.MaxHealth + "[-]\n" :
			"Max Health: " + enemyStats.MaxHealth + "\n";
		generalStats += enemyStats.MaxEnergy > ps.MaxEnergy ? 
			"Max Energy: [FFFF00]" + enemyStats.MaxEnergy + "[-]\n" :
			"Max Energy: " + enemyStats.MaxEnergy + "\n";
		generalStats += enemyStats.Strength > ps.Strength ? 
			"Strength: [FFFF00]" + enemyStats.Strength + "[-]\n" :
			"Strength: " + enemyStats.Strength + "\n";
		generalStats += enemyStats.Dexterity > ps.Dexterity ? 
			"Dexterity: [FFFF00]" + enemyStats.Dexterity + "[-]\n" :
			"Dexterity: " + enemyStats.Dexterity + "\n";
		generalStats += enemyStats.Intelligence > ps.Intelligence ? 
			"Intelligence: [FFFF00]" + enemyStats.Intelligence + "[-]\n" :
			"Intelligence: " + enemyStats.Intelligence + "\n";
		generalStats += enemyStats.Vitality > ps.Vitality ? 
			"Vitality: [FFFF00]" + enemyStats.Vitality + "[-]" :
			"Vitality: " + enemyStats.Vitality;
		
		// Damage is shown as a range from Damage.x to Damage.y, and each end is compared with the
		// player's matching component separately, so one end can be highlighted without the other.
		// Both are formatted with N0, so 1234.6 shows as 1,235 under an en-US culture.
		string offensiveStats = "Damage: ";
		offensiveStats += enemyStats.Damage.x > ps.Damage.x ? 
			"[FFFF00]" + enemyStats.Damage.x.ToString("N0") + "[-] - " :
			enemyStats.Damage.x.ToString("N0") + "-";
		offensiveStats += enemyStats.Damage.y > ps.Damage.y ? 
			"[FFFF00]" + enemyStats.Damage.y.ToString("N0") + "[-]" :
			enemyStats.Damage.y.ToString("N0");
		offensiveStats += "\n";
		
		offensiveStats += enemyStats.PhysicalDamage > ps.PhysicalDamage ? 
			"Physical Damage: [FFFF00]" + enemyStats.PhysicalDamage + "[-]\n" :
			"Physical Damage: " + enemyStats.PhysicalDamage + "\n";
		offensiveStats += enemyStats.MagicDamage > ps.MagicDamage ? 
			"Magic Damage: [FFFF00]" + enemyStats.MagicDamage + "[-]\n" :
			"Magic Damage: " + enemyStats.MagicDamage + "\n";
		offensiveStats += enemyStats.HasteRating > ps.HasteRating ? 
			"Haste Rating: [FFFF00]" + enemyStats.HasteRating + "[-]\n" :
			"Haste Rating: " + enemyStats.HasteRating + "\n";
		offensiveStats += enemyStats.AttackSpeed > ps.AttackSpeed ? 
			"Attack Speed: [FFFF00]" + enemyStats.PhysicalAttackSpeed + "[-]\n" :
			"Attack Speed: " + enemyStats.PhysicalAttackSpeed + "\n";
		offensiveStats += enemyStats.MagicAttackSpeed > ps.MagicAttackSpeed ? 
			"Cast Speed: [FFFF00]" + enemyStats.MagicAttackSpeed + "[-]\n" :
			"Cast Speed: " + enemyStats.MagicAttackSpeed + "\n";
		offensiveStats += enemyStats.ArmorPenetrationRating > ps.ArmorPenetrationRating ? 
			"Armor Penetration Rating: [FFFF00]" + enemyStats.ArmorPenetrationRating + "[-]\n" :
			"Armor Penetration Rating: " + enemyStats.ArmorPenetrationRating + "\n";
		offensiveStats += enemyStats.ArmorPenetration > ps.ArmorPenetration ? 
			"Attacks Ignore [FFFF00]" + enemyStats.ArmorPenetration + "% of Armor[-]\n" :
			"Attacks Ignore " + enemyStats.ArmorPenetration + "% of Armor\n";
		offensiveStats += enemyStats.CritRating > ps.CritRating ? 
			"Crit Rating: [FFFF00]" + enemyStats.CritRating + "[-]\n" :
			"Crit Rating: " + enemyStats.CritRating + "\n";
		offensiveStats += enemyStats.CritChance > ps.CritChance ? 
			"Crit Chance: [FFFF00]" + enemyStats.CritChance + "[-]\n" :
			"Crit Chance: " + enemyStats.CritChance + "\n";
		offensiveStats += enemyStats.CritDamage > ps.CritDamage ? 
			"Crit Damage: [FFFF00]" + enemyStats.CritDamage + "[-]\n" :
			"Crit Damage: " + enemyStats.CritDamage + "\n";
		offensiveStats += enemyStats.Energy_Regen > ps.Energy_Regen ? 
			"Energy Regen: [FFFF00]" + enemyStats.Energy_Regen + "[-]\n" :
			"Energy Regen: " + enemyStats.Energy_Regen + "\n";
		offensiveStats += enemyStats.Energy_On_Hit > ps.Energy_On_Hit ? 
			"Energy Per Hit: [FFFF00]" + enemyStats.Energy_On_Hit + "[-]\n" :
			"Energy Per Hit: " + enemyStats.Energy_On_Hit + "\n";
		offensiveStats += enemyStats.LifeSteal > ps.LifeSteal ? 
			"Life Steal: [FFFF00]" + enemyStats.LifeSteal + "[-]\n" :
			"Life Steal: " + enemyStats.LifeSteal + "\n";
		offensiveStats += enemyStats.StunChance > ps.StunChance ? 
			"Chance To Stun On Hit: [FFFF00]" + enemyStats.StunChance + "[-]\n" :
			"Chance To Stun On Hit: " + enemyStats.StunChance + "\n";
		offensiveStats += enemyStats.SlowChance > ps.SlowChance ? 
			"Chance To Slow On Hit: [FFFF00]" + enemyStats.SlowChance + "[-]\n" :
			"Chance To Slow On Hit: " + enemyStats.SlowChance + "\n";
		offensiveStats += enemyStats.MovementSpeed > ps.MovementSpeed ? 
			"Movement Speed: [FFFF00]" + enemyStats.MovementSpeed + "[-]" :
			"Movement Speed: " + enemyStats.MovementSpeed;
		
		string defensiveStats = enemyStats.Armor > ps.Armor ? 
			"Armor: [FFFF00]" + enemyStats.Armor + "[-]\n" :
			"Armor: " + enemyStats.Armor + "\n";
		defensiveStats += enemyStats.DodgeRating > ps.DodgeRating ? 
			"Dodge Rating: [FFFF00]" + enemyStats.DodgeRating + "[-]\n" :
			"Dodge Rating: " + enemyStats.DodgeRating + "\n";
		defensiveStats += enemyStats.DodgeChance > ps.DodgeChance ? 
			"Dodge Chance: [FFFF00]" + enemyStats.DodgeChance + "[-]\n" :
			"Dodge Chance: " + enemyStats.DodgeChance + "\n";
		defensiveStats += enemyStats.HP_Regen > ps.HP_Regen ? 
			"HP Regen: [FFFF00]" + enemyStats.HP_Regen + "[-]\n" :
			"HP Regen: " + enemyStats.HP_Regen + "\n";
		defensiveStats += enemyStats.Damage_Reflection > ps.Damage_Reflection ? 
			"Damage Reflection: [FFFF00]" + enemyStats.Damage_Reflection + "[-]\n" :
			"Damage Reflection: " + enemyStats.Damage_Reflection + "\n";
		defensiveStats += enemyStats.PotionEffectiveness > ps.PotionEffectiveness ? 
			"Potion Effectiveness: [FFFF00]" + enemyStats.PotionEffectiveness + "[-]\n" :
			"Potion Effectiveness: " + enemyStats.PotionEffectiveness + "\n";
		defensiveStats += enemyStats.Physical_Dmg_Reduction > ps.Physical_Dmg_Reduction ? 
			"Physical Damage Reduction: [FFFF00]" + enemyStats.Physical_Dmg_Reduction + "[-]\n" :
			"Physical Damage Reduction: " + enemyStats.Physical_Dmg_Reduction + "\n";
		defensiveStats += enemyStats.Magic_Dmg_Reduction > ps.Magic_Dmg_Reduction ? 
			"Magic Damage Reduction: [FFFF00]" + enemyStats.Magic_Dmg_Reduction + "[-]\n" :
			"Magic Damage Reduction: " + enemyStats.Magic_Dmg_Reduction + "\n";
		defensiveStats += enemyStats.ReducedMovementImpairs > ps.ReducedMovementImpairs ? 
			"Movement Impairs Reduction: [FFFF00]" + enemyStats.ReducedMovementImpairs + "[-]" :
			"Movement Impairs Reduction: " + enemyStats.ReducedMovementImpairs;

		// Sections are separated by an empty line and headed in green with [00FF00].
		statsLabel.text = "[00FF00]General Stats:[-]\n" + generalStats + "\n\n[00FF00]Offensive Stats:[-]\n" + offensiveStats + "\n\n[00FF00]Defensive Stats:[-]\n" + defensiveStats;
	}
	/// <summary>
	/// Sets the three active and three passive ability sprites by mapping each ability name to a
	/// sprite name. A null entry, or a name not in the switch, leaves iconLabel null, which hides
	/// that sprite.
	/// </summary>
	void UpdateAbilityIcons()
	{
		// Active abilities are read from indices 1 to 3 and shown in activeAbil1 to activeAbil3 in
		// that order.
		for(int i = 1; i < 4; ++i)
		{
			string iconLabel = null;
			if( _opponent.activeAbilities[i] != null )
			{
				// Names must match exactly, case included, so a renamed ability loses its icon
				// without any error.
				switch(_opponent.activeAbilities[i].abilityName)
				{
					// warrior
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
					
					// rogue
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
					
					// wizard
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
			
			// Values 1, 2 and 3 of i select the first, second and third active sprite. The sprite
			// name changes only when a match was found.
			if( i == 1)
			{
				if( !string.IsNullOrEmpty(iconLabel) )
				{
					activeAbil1.spriteName = iconLabel;
					activeAbil1.enabled = true;
				}
				else
				{
					activeAbil1.enabled = false;
				}
			}
			else if( i == 2)
			{
				if( !string.IsNullOrEmpty(iconLabel) )
				{
					activeAbil2.spriteName = iconLabel;
					activeAbil2.enabled = true;
				}
				else
				{
					activeAbil2.enabled = false;
				}
			}
			else
			{
				if( !string.IsNullOrEmpty(iconLabel) )
				{
					activeAbil3.spriteName = iconLabel;
					activeAbil3.enabled = true;
				}
				else
				{
					activeAbil3.enabled = false;
				}
			}
		}
		
		// Passive abilities at indices 0 to 2 fill passiveAbil1 to passiveAbil3.
		for(int i = 0; i < 3; ++i)
		{
			string iconLabel = null;
			if( _opponent.passiveAbilities[i] != null )
			{
				switch(_opponent.passiveAbilities[i].abilityName)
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
					// The Recovery passive uses the QuickRecovery sprite, so here the sprite name
					// differs from the ability name.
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
			
			if( i == 0)
			{
				if( !string.IsNullOrEmpty(iconLabel) )
				{
					passiveAbil1.spriteName = iconLabel;
					passiveAbil1.enabled = true;
				}
				else
				{
					passiveAbil1.enabled = false;
				}
			}
			else if( i == 1)
			{
				if( !string.IsNullOrEmpty(iconLabel) )
				{
					passiveAbil2.spriteName = iconLabel;
					passiveAbil2.enabled = true;
				}
				else
				{
					passiveAbil2.enabled = false;
				}
			}
			else
			{
				if( !string.IsNullOrEmpty(iconLabel) )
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
}
