/*
 * Raises the owner's direct and damage-over-time hits by a bonus that also depends on the owner's
 * health. It works through two events subscribed in Equip and removed in Unequip. The
 * damage-over-time handler forwards to the direct handler with a null ability, so both paths share
 * one formula. The percentage is a level table value plus a share of Strength.
 */
using UnityEngine;

public class PlayerAbility_Passive_Str_Bloodlust : PlayerAbility_Passive {

	public PlayerAbility_Passive_Str_Bloodlust(PlayerActor owner) {
		_owner = owner;

		_minimumLevelRequired = 6;
		_abilityStat = AbilStat.STRENGTH;
		_name = Localization.instance.Get("bloodlust_name");
		_key = "Bloodlust";
		_iconName = "pylon_GUI_icon_BloodLust";

		_statCoefficient = 0.02f;
	}

	#region Properties

	public override string Description {
		get {
			return Localization.instance.Get("bloodlust_desc");
		}
	}

	public override string ModifiedByAmount {
		get {
			// Strength times 0.02, shown as a percent with one decimal, e.g. 50 Strength shows
			// (+1.0%).
			return "(+" + (_owner.Stats.Strength * _statCoefficient).ToString("F1") + "%)";
		}
	}

	public override string Header1_Title {
		get {
			return Localization.instance.Get("abilityAdditionalDmg");
		}
	}

	public override string Header1_Current {
		get {
			return _unlocked ? (GetBonusDamage(CurrentLevel) * 100f).ToString("N0") + "%" : "---";
		}
	}

	public override string Header1_Upgrade {
		get {
			if (!IsFullyUpgraded)
			{
				if (GetBonusDamage(NextLevel) > GetBonusDamage(CurrentLevel))
				{
					return "[00FF00]" + (GetBonusDamage(NextLevel) * 100f).ToString("N0") + "%[-]";
				}
				else
				{
					return (GetBonusDamage(NextLevel) * 100f).ToString("N0") + "%";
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
	/// Maps levels 0 to 5 onto 25 to 50 percent as fractions; any other value falls back to 0.25.
	/// </summary>
	private float GetBonusDamage(int breakpoint) {
		switch(breakpoint) {
		case 0:
			return .25f;
		case 1:
			return .3f;
		case 2:
			return .35f;
		case 3:
			return .4f;
		case 4:
			return .45f;
		case 5:
			return .5f;
		default:
			return .25f;
		}
	}

	#region BaseAbility Overrides

	public override void Equip() {
		base.Equip();
		_owner.onDamageInflictedEvent += OnDamageInflicted;
		_owner.onDotDamageInflicitedEvent += OnDotDamageInflicted;
	}

	public override void Unequip() {
		base.Unequip();
		_owner.onDamageInflictedEvent -= OnDamageInflicted;
		_owner.onDotDamageInflicitedEvent -= OnDotDamageInflicted;
	}

	#endregion

	#region Delegate need

	public void OnDamageInflicted(CombatActor actorHit, PlayerAbility_Active abilityUsed, ref int dmg, bool wasCrit) {
		// Get the additional damage percentage.
		float fDmgPercentage = (GetBonusDamage(CurrentLevel) + (_owner.Stats.Strength * _statCoefficient) / 100f);
		// Get the final value and apply.
		int amount = Mathf.RoundToInt(AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMin(_owner.GetCurrentHealth(), 0f, _owner.PlayerStats.MaxHealth), 0, dmg * fDmgPercentage));
		dmg += amount;
	}

	public void OnDotDamageInflicted(CombatActor actorHit, ref int dmg, bool wasCrit) {
		// The null ability is safe here because the direct handler never reads abilityUsed.
		OnDamageInflicted(actorHit, null, ref dmg, wasCrit);
	}

	#endregion
}
