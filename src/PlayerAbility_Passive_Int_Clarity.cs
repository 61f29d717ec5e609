/*
 * Runs a passive that reacts to the owner's ability-end events in two alternating steps. While
 * equipped, the first ended ability with a positive cooldown adds a "Clarity_CD"
 * cooldown-reduction buff. The next such ability restores energy and removes that buff, and the
 * cycle repeats. _buffAdded carries the step between calls, and Unequip removes a pending buff
 * along with the subscription. The level tables feed both the effect and the Header rows.
 */
using UnityEngine;

public class PlayerAbility_Passive_Int_Clarity : PlayerAbility_Passive {

	private const int ENERGY_RESTORATION = 10;

	/// <summary>
	/// True from adding the Clarity_CD buff until the next ability end with a positive cooldown.
	/// </summary>
	private bool _buffAdded;

	public PlayerAbility_Passive_Int_Clarity(PlayerActor owner) {
		_owner = owner;

		_minimumLevelRequired = 6;
		_abilityStat = AbilStat.INTELLIGENCE;
		_name = Localization.instance.Get("clarity_name");
		_key = "Clarity";
		_iconName = "pylon_GUI_icon_Clarity";

		_statCoefficient = 0.02f;
	}

	#region Properties

	public override string Description {
		get {
			return Localization.instance.Get("clarity_desc");
		}
	}

	public override string ModifiedByAmount {
		get {
			// Shows the bonus energy from Intelligence, e.g. 100 Intelligence times 0.02 shows
			// (+2).
			return "(+" + (_owner.Stats.Intelligence * _statCoefficient).ToString("N0") + ")";
		}
	}

	public override string Header1_Title {
		get {
			return Localization.instance.Get("abilityEnergyRestore");
		}
	}

	public override string Header1_Current {
		get {
			return _unlocked ? GetEnergyRestored(CurrentLevel).ToString("N0") : "---";
		}
	}

	public override string Header1_Upgrade {
		get {
			if (!IsFullyUpgraded)
			{
				// Uses green markup only when the next value is higher; while locked, NextLevel
				// equals CurrentLevel, so the plain value appears.
				if (GetEnergyRestored(NextLevel) > GetEnergyRestored(CurrentLevel))
				{
					return "[00FF00]" + GetEnergyRestored(NextLevel).ToString("N0") + "[-]";
				}
				else
				{
					return GetEnergyRestored(NextLevel).ToString("N0");
				}
			}
			else
				return "N/A";
		}
	}

	public override string Header2_Title {
		get {
			return Localization.instance.Get("abilityCDReduction");
		}
	}

	public override string Header2_Current {
		get {
			return _unlocked ? GetCooldownReduction(CurrentLevel).ToString("N0") + "%" : "---";
		}
	}

	public override string Header2_Upgrade {
		get {
			if (!IsFullyUpgraded)
			{
				if (GetCooldownReduction(NextLevel) > GetCooldownReduction(CurrentLevel))
				{
					return "[00FF00]" + GetCooldownReduction(NextLevel).ToString("N0") + "%[-]";
				}
				else
				{
					return GetCooldownReduction(NextLevel).ToString("N0") + "%";
				}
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
	/// Maps levels 0 to 5 onto 25 to 50 percent in steps of 5; any other value falls back to the
	/// level-0 result.
	/// </summary>
	private float GetCooldownReduction(int breakpoint) {
		switch(breakpoint) {
		case 0:
			return 25f;
		case 1:
			return 30f;
		case 2:
			return 35f;
		case 3:
			return 40f;
		case 4:
			return 45f;
		case 5:
			return 50f;
		default:
			return 25f;
		}
	}

	/// <summary>
	/// Maps levels 0 to 5 onto 5 to 10 energy; any other value falls back to 5.
	/// </summary>
	private int GetEnergyRestored(int breakpoint) {
		switch(breakpoint) {
		case 0: 
			return 5;
		case 1: 
			return 6;
		case 2: 
			return 7;
		case 3: 
			return 8;
		case 4: 
			return 9;
		case 5: 
			return ENERGY_RESTORATION;
		default:
			return 5;
		}
	}

	#region BaseAbility Overrides

	public override void Equip() {
		base.Equip();
		_owner.onAbilityEndEvent += OnAbilityEnded;
	}

	public override void Unequip() {
		base.Unequip();
		_owner.onAbilityEndEvent -= OnAbilityEnded;
		if (_buffAdded) {
			StatusEffectManager.GetInstance ().RemoveBuff (_owner, "Clarity_CD");
			_buffAdded = false;
		}
	}

	#endregion

	public void OnAbilityEnded(PlayerAbility_Active ability) {
		// Only gain energy restoration and cooldown reduction when above zero.
		if (_buffAdded) {
			if (ability.Cooldown > 0f) {
				// Adds the table value and the Intelligence bonus, e.g. level 5 with 100
				// Intelligence gives 10 + 2 = 12 energy.
				float energyRestored = GetEnergyRestored(CurrentLevel) + (_owner.Stats.Intelligence * _statCoefficient);
				_owner.AddEnergy(energyRestored);
				StatusEffectManager.GetInstance ().RemoveBuff (_owner, "Clarity_CD");
				_buffAdded = false;
			}
		} else {
			// An ability with zero cooldown leaves the state unchanged in either branch.
			if (ability.Cooldown > 0f) {
				StatusEffectManager.GetInstance ().AddBuff (new Buff_Stat ("Clarity_CD", _owner, LootManager.AffixType.Cooldown_Reduction, GetCooldownReduction (CurrentLevel)));
				_buffAdded = true;
			}
		}
	}
}
