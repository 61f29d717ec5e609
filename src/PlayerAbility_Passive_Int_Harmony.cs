/*
 * Adds bonus damage to the owner's hits through the damage-inflicted event, changing dmg by
 * reference. Which hits qualify depends on energy. Below maximum energy, only primary attacks get
 * the bonus; at full energy, only other abilities do. The percentage combines a per-level table
 * with a share of Intelligence, and the same table drives the Header1 rows.
 */
using UnityEngine;

public class PlayerAbility_Passive_Int_Harmony : PlayerAbility_Passive {

	public PlayerAbility_Passive_Int_Harmony(PlayerActor owner) {
		_owner = owner;

		_minimumLevelRequired = 9;
		_abilityStat = AbilStat.INTELLIGENCE;
		_name = Localization.instance.Get("harmony_name");
		_key = "Harmony";
		_iconName = "pylon_GUI_icon_Harmony";

		_statCoefficient = 0.02f;
	}

	#region Properties

	public override string Description {
		get {
			return Localization.instance.Get("harmony_desc");
		}
	}

	public override string ModifiedByAmount {
		get {
			// Intelligence times 0.02 is shown as a percent because OnDamageInflicted divides it
			// by 100 before adding it to the fraction.
			return "(+" + (_owner.Stats.Intelligence * _statCoefficient).ToString("N0") + "%)";
		}
	}

	public override string Header1_Title {
		get {
			return Localization.instance.Get("abilityAdditionalDmg");
		}
	}

	public override string Header1_Current {
		get {
			return _unlocked ? (GetAdditionalDamage(CurrentLevel) * 100f).ToString("N0") + "%" : "---";
		}
	}

	public override string Header1_Upgrade {
		get {
			if (!IsFullyUpgraded)
			{
				if (GetAdditionalDamage(NextLevel) > GetAdditionalDamage(CurrentLevel))
				{
					return "[00FF00]" + (GetAdditionalDamage(NextLevel) * 100f).ToString("N0") + "%[-]";
				}
				else
				{
					return (GetAdditionalDamage(NextLevel) * 100f).ToString("N0") + "%";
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
	/// Maps levels 0 to 5 onto 10 to 35 percent as fractions; any other value falls back to 0.1.
	/// </summary>
	private float GetAdditionalDamage(int breakpoint) {
		switch(breakpoint) {
		case 0:
			return 0.1f;
		case 1:
			return 0.15f;
		case 2:
			return 0.2f;
		case 3:
			return 0.25f;
		case 4:
			return 0.3f;
		case 5:
			return 0.35f;
		default:
			return 0.1f;
		}
	}

	#region BaseAbility Overrides

	public override void Equip() {
		base.Equip();
		_owner.onDamageInflictedEvent += OnDamageInflicted;
	}

	public override void Unequip() {
		base.Unequip();
		_owner.onDamageInflictedEvent -= OnDamageInflicted;
	}

	public void OnDamageInflicted(CombatActor actorHit, PlayerAbility_Active abilityUsed, ref int dmg, bool wasCrit) {
		// A null abilityUsed fails the is-check, so it counts as a non-primary hit.
		if(_owner.GetCurrentEnergy () < _owner.PlayerStats.MaxEnergy) {

			if(abilityUsed is PlayerAbility_Active_Primary) {
				// Get the additional damage percentage.
				float fDmgPercentage = GetAdditionalDamage(CurrentLevel) + (_owner.Stats.Intelligence * _statCoefficient) / 100f;
				// Only the Intelligence term is divided by 100, e.g. level 2 with 50 Intelligence
				// gives 0.2 + 0.01 = 0.21, so 100 damage becomes 121.
				dmg += Mathf.RoundToInt(dmg * fDmgPercentage);
			}
		} else {
			// Energy is full. Only abilities will gain more damage.
			if(!(abilityUsed is PlayerAbility_Active_Primary)) {
				// Get the additional damage percentage.
				float fDmgPercentage = GetAdditionalDamage(CurrentLevel) + (_owner.Stats.Intelligence * _statCoefficient) / 100f;
				dmg += Mathf.RoundToInt(dmg * fDmgPercentage);
			}
		}
	}

	#endregion
}
