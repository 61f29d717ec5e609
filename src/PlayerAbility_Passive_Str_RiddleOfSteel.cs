/*
 * Turns a percentage of the owner's armor into a Damage stat buff named "RiddleOfSteel". Equip
 * adds the buff and subscribes to stat changes. When a change list includes Armor, OnStatsChanged
 * adds a buff with the same name and a recomputed value. Unequip removes the buff by name and
 * unsubscribes. The percentage is a level table value plus a share of Strength, and the Header2
 * rows show the resulting damage.
 */
using UnityEngine;

public class PlayerAbility_Passive_Str_RiddleOfSteel : PlayerAbility_Passive {

	public PlayerAbility_Passive_Str_RiddleOfSteel(PlayerActor owner) {
		_owner = owner;

		_minimumLevelRequired = 5;
		_abilityStat = AbilStat.STRENGTH;
		_name = Localization.instance.Get("riddleOfSteel_name");
		_key = "Riddle of Steel";
		_iconName = "pylon_GUI_icon_RiddleOfSteel";

		_statCoefficient = 0.01f;
	}

	#region Properties

	public override string Description {
		get {
			return Localization.instance.Get("riddleOfSteel_desc");
		}
	}

	public override string ModifiedByAmount {
		get {
			return "(+" + (_owner.Stats.Strength * _statCoefficient).ToString("F1") + "%)";
		}
	}

	public override string Header1_Title {
		get {
			return Localization.instance.Get("abilityArmorDmgConversion");
		}
	}

	public override string Header1_Current {
		get {
			return _unlocked ? (GetArmorPercentage(CurrentLevel) * 100f).ToString("N0") + "%" : "---";
		}
	}

	public override string Header1_Upgrade {
		get {
			if (!IsFullyUpgraded)
			{
				// Uses CurrentLevel + 1 rather than NextLevel, so while locked it shows the next
				// level's value, unlike Header2_Upgrade.
				if (GetArmorPercentage(CurrentLevel + 1) > GetArmorPercentage(CurrentLevel))
				{
					return "[00FF00]" + (GetArmorPercentage(CurrentLevel + 1) * 100f).ToString("N0") + "%[-]";
				}
				else
				{
					return (GetArmorPercentage(CurrentLevel + 1) * 100f).ToString("N0") + "%";
				}
			}
			else
				return "N/A";
		}
	}

	public override string Header2_Title {
		get {
			return Localization.instance.Get("abilityAdditionalDmg");
		}
	}

	public override string Header2_Current {
		get {
			// Computed even when locked, in which case the text shows ---; e.g. 200 armor at level
			// 0 with 100 Strength gives 200 times 0.02 = 4.0.
			float fArmorAdded = GetArmorPercentage(CurrentLevel) + (_owner.Stats.Strength * _statCoefficient) / 100f;
			return _unlocked ? (_owner.PlayerStats.Armor * fArmorAdded).ToString("F1") : "---";
		}
	}

	public override string Header2_Upgrade {
		get {
			if (!IsFullyUpgraded)
			{
				// NextLevel equals CurrentLevel while locked, so this then repeats the current
				// value.
				float fArmorAdded = GetArmorPercentage(NextLevel) + (_owner.Stats.Strength * _statCoefficient) / 100f;
				return (_owner.PlayerStats.Armor * fArmorAdded).ToString("F1");
			}
			else
				return "N/A";
		}
	}

	public override string Header6_Current {
		get {
			return _unlocked ? Localization.instance.Get("noneLabel") : "---";
		} 
	}

	public override string Header7_Current {
		get {
			return _unlocked ? Localization.instance.Get("noneLabel") : "---";
		} 
	}

	#endregion

	/// <summary>
	/// Maps levels 0 to 5 onto 1 to 6 percent; any other value falls back to 0.01.
	/// </summary>
	private float GetArmorPercentage(int breakpoint) {
		switch(breakpoint) {
		case 0:
			return 0.01f; // 1%
		case 1:
			return 0.02f; // 2%
		case 2:
			return 0.03f; // 3%
		case 3:
			return 0.04f; // 4%
		case 4:
			return 0.05f; // 5%
		case 5:
			return 0.06f; // 6%
		default:
			return 0.01f;
		}
	}

	#region BaseAbility Overrides

	public override void Equip() {
		base.Equip();
		_owner.onStatsChangedEvent += OnStatsChanged;

		// Add the armor boost. Reapply the percentage based on current strength.
		float fArmorAdded = GetArmorPercentage(CurrentLevel) + (_owner.Stats.Strength * _statCoefficient) / 100f;
		// The value is fixed from the armor and Strength at equip time; in this class, only a
		// later Armor change triggers a recompute.
		StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("RiddleOfSteel", _owner, LootManager.AffixType.Damage, _owner.PlayerStats.Armor * fArmorAdded));
	}

	public override void Unequip() {
		base.Unequip();
		_owner.onStatsChangedEvent -= OnStatsChanged;

		// Remove the armor boost.
		StatusEffectManager.GetInstance().RemoveBuff(_owner, "RiddleOfSteel");
	}

	public void OnStatsChanged(LootManager.AffixType[] stats) {
		// A null or empty list changes nothing.
		if(stats != null && stats.Length > 0) {
			for(int i = 0; i < stats.Length; ++i) {
				if(stats[i] == LootManager.AffixType.Armor) {
					// Reapply the armor boost.
					float fArmorAdded = GetArmorPercentage(CurrentLevel) + (_owner.Stats.Strength * _statCoefficient) / 100f;
					// Reset the buff to a newly calculated value.
					StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("RiddleOfSteel", _owner, LootManager.AffixType.Damage, _owner.PlayerStats.Armor * fArmorAdded));
					// Stops after the first Armor entry, so one change list adds at most one buff.
					break;
				}
			}
		}
	}

	#endregion
}
