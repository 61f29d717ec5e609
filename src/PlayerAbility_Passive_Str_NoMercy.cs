/*
 * Adds bonus damage to the owner's direct and damage-over-time hits, but only against targets that
 * StatusEffectManager reports as stunned. Both events are subscribed in Equip and removed in
 * Unequip. The damage-over-time handler reuses the direct handler with a null ability, which the
 * bonus does not read.
 */
using System;
using UnityEngine;

public class PlayerAbility_Passive_Str_NoMercy : PlayerAbility_Passive {
	// No Mercy
	public PlayerAbility_Passive_Str_NoMercy(PlayerActor owner) {
		_owner = owner;

		_minimumLevelRequired = 9;
		_abilityStat = AbilStat.STRENGTH;
		_name = Localization.instance.Get("noMercy_name");
		_key = "No Mercy";
		_iconName = "pylon_GUI_icon_NoMercy";

		_statCoefficient = 0.01f;
	}

	#region Properties

	public override string Description {
		get {
			return Localization.instance.Get("noMercy_desc");
		}
	}

	public override string ModifiedByAmount {
		get {
			// Strength times 0.01 shown as a percent, e.g. 100 Strength shows (+1.0%).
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
			return _unlocked ? (GetDamageAmount(CurrentLevel) * 100f).ToString("N0") + "%" : "---";
		}
	}

	public override string Header1_Upgrade {
		get {
			if (!IsFullyUpgraded)
			{
				if (GetDamageAmount(NextLevel) > GetDamageAmount(CurrentLevel))
				{
					return "[00FF00]" + (GetDamageAmount(NextLevel) * 100f).ToString("N0") + "%[-]";
				}
				else
				{
					return (GetDamageAmount(NextLevel) * 100f).ToString("N0") + "%";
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
	/// Levels 0 to 4 rise by 5 percent from 20, and level 5 gives 50; any other value falls back to
	/// 0.2.
	/// </summary>
	private float GetDamageAmount(int breakpoint) {
		switch(breakpoint) {
		case 0:
			return 0.2f;
		case 1:
			return 0.25f;
		case 2:
			return 0.3f;
		case 3:
			return 0.35f;
		case 4:
			return 0.4f;
		case 5:
			return 0.5f;
		default:
			return 0.2f;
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
		// Targets that are not stunned keep dmg unchanged.
		if(StatusEffectManager.GetInstance().ActorHasDebuff(actorHit, Debuff.DebuffType.STUN)) {
			// Get the additional damage percentage.
			float fDmgPercentage = GetDamageAmount(CurrentLevel) + (_owner.Stats.Strength * _statCoefficient) / 100f;
			// Only Strength is divided by 100, e.g. level 3 with 100 Strength gives 0.35 + 0.01 =
			// 0.36, so 50 damage gains 18.
			dmg += Mathf.RoundToInt(dmg * fDmgPercentage);
		}
	}

	public void OnDotDamageInflicted(CombatActor actorHit, ref int dmg, bool wasCrit) {
		OnDamageInflicted(actorHit, null, ref dmg, wasCrit);
	}

	#endregion
}
