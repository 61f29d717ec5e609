/*
 * A passive that raises damage by ref on the owner's damage-inflicted event. Below max energy,
 * only primary abilities get the bonus; at or above max energy, only non-primary abilities do. The
 * bonus fraction is the level's table value plus Intelligence × 0.02 / 100.
 */
using UnityEngine;

public class PlayerEnemyAbility_Passive_Int_Harmony : PlayerEnemyAbility_Passive {
	public PlayerEnemyAbility_Passive_Int_Harmony(PlayerEnemy owner) {
		_owner					= owner;
		_abilityStat			= AbilStat.INTELLIGENCE;
		_name					= Localization.instance.Get("harmony_name");
		_key					= "Harmony";
		_iconName				= "pylon_GUI_icon_Harmony";
		_statCoefficient		= 0.02f;
	}
	
	// Modified by LevelUp
	float GetAdditionalDamage( int breakpoint ) {
		// Fractions from 0.10 to 0.35. Unknown levels use 0.10.
		switch ( breakpoint )
		{
			case 0: return .1f; // 10%	Total: 10%
			case 1: return .15f; // +5%	Total 15%
			case 2: return .2f; // +5%	Total: 20%
			case 3: return .25f; // +5%	Total: 25%
			case 4: return .3f; // +5%	Total: 30%
			case 5: return .35f; // +5%	Total: 35%
			default: return .1f;
		}
	}

	public override void Equip() {
		base.Equip();
		
		_owner.onDamageInflictedEvent += OnDamageInflicted;
	}
	
	public override void Unequip() {
		base.Unequip();
		
		_owner.onDamageInflictedEvent -= OnDamageInflicted;
	}
	
	public void OnDamageInflicted( CombatActor actorHit, PlayerEnemyAbility_Active abilityUsed, ref int dmg, bool wasCrit ) {
		if(_owner.GetCurrentEnergy() < _owner.PlayerEnemyStats.MaxEnergy) {
			if(abilityUsed is PlayerEnemyAbility_Active_Primary) {
				// For example, level 1 with Intelligence 100 gives 0.15 + 0.02 = 0.17, so 100
				// damage becomes 117.
				float buff = GetAdditionalDamage(CurrentLevel) + (((_owner.Stats.Intelligence * _statCoefficient) / 100f));
				dmg = dmg + Mathf.RoundToInt(dmg * buff);
			}
		}
		else {
			// A null abilityUsed counts as non-primary here.
			if(!(abilityUsed is PlayerEnemyAbility_Active_Primary)) {
				float buff = GetAdditionalDamage(CurrentLevel) + (((_owner.Stats.Intelligence * _statCoefficient) / 100f));
				dmg = dmg + Mathf.RoundToInt(dmg * buff);
			}
		}
	}
}
