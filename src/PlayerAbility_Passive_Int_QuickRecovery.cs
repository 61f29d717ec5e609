/*
 * Gives the owner a timed energy regeneration buff each time the owner blocks an attack, through
 * the attack-blocked event subscribed in Equip. The regeneration amount comes from the level
 * table. The duration is a fixed base plus a share of Intelligence.
 */
using UnityEngine;

public class PlayerAbility_Passive_Int_QuickRecovery : PlayerAbility_Passive {

	/// <summary>
	/// Base buff duration; the Header2 rows show only this base, not the Intelligence extra.
	/// </summary>
	private const float DURATION = 5.0f;

	public PlayerAbility_Passive_Int_QuickRecovery(PlayerActor owner) {
		_owner = owner;

		_minimumLevelRequired = 4;
		_abilityStat = AbilStat.INTELLIGENCE;
		_name = Localization.instance.Get("recovery_name");
		_key = "Recovery";
		_iconName = "pylon_GUI_icon_QuickRecovery";

		_statCoefficient = 0.005f;
	}

	#region Properties

	public override string Description {
		get {
			return Localization.instance.Get("recovery_desc");
		}
	}

	public override string ModifiedByAmount {
		get {
			// Shows the extra duration, e.g. 100 Intelligence times 0.005 shows (+0.5).
			return "(+" + (_owner.Stats.Intelligence * _statCoefficient).ToString("F1") + ")";
		}
	}

	public override string Header1_Title {
		get {
			return Localization.instance.Get("abilityEnergyRegen");
		}
	}

	public override string Header1_Current {
		get {
			return _unlocked ? GetEnergyRegen(CurrentLevel).ToString("F1") : "---";
		}
	}

	public override string Header1_Upgrade {
		get {
			if (!IsFullyUpgraded)
			{
				if (GetEnergyRegen(NextLevel) > GetEnergyRegen(CurrentLevel))
				{
					return "[00FF00]" + GetEnergyRegen(NextLevel).ToString("F1") + "[-]";
				}
				else
				{
					return GetEnergyRegen(NextLevel).ToString("F1");
				}
			}
			else
				return "N/A";
		}
	}

	public override string Header2_Title {
		get {
			return Localization.instance.Get("abilityDuration");
		}
	}

	public override string Header2_Current {
		get {
			return _unlocked ? DURATION.ToString("F1") : "---";
		}
	}

	public override string Header2_Upgrade {
		get {
			// There is no green markup because the duration does not change with level.
			return !IsFullyUpgraded ? DURATION.ToString("F1") : "N/A";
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
	/// Maps levels 0 to 5 onto 15 to 20; any other value falls back to 15.
	/// </summary>
	public int GetEnergyRegen(int breakpoint) {
		switch(breakpoint) {
		case 0:
			return 15;
		case 1:
			return 16;
		case 2:
			return 17;
		case 3:
			return 18;
		case 4:
			return 19;
		case 5:
			return 20;
		default:
			return 15;
		}
	}

	#region BaseAbility Overrides

	public override void Equip() {
		base.Equip();
		_owner.onAttackBlockedEvent += OnAttackBlocked;
	}

	public override void Unequip() {
		base.Unequip();
		_owner.onAttackBlockedEvent -= OnAttackBlocked;
	}

	private void OnAttackBlocked(Enemy assailant) {
		// E.g. 100 Intelligence gives 5 + 0.5 = 5.5; each block passes a new buff request to
		// StatusEffectManager.
		float duration = DURATION + (_owner.Stats.Intelligence * _statCoefficient);
		StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.ENERGY_REGEN, duration, GetEnergyRegen(CurrentLevel));
	}

	#endregion
}
