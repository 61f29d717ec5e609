/*
 * A passive that alternates on every owner ability end where the ability has a positive cooldown.
 * The first such end adds a cooldown-reduction buff keyed "Clarity_CD". The next one removes that
 * buff and restores energy. Ability ends with zero cooldown leave the state untouched. _buffAdded
 * records which half of the cycle is next, and Unequip removes a pending buff so it does not
 * outlive the passive.
 */
using UnityEngine;

public class PlayerEnemyAbility_Passive_Int_Clarity : PlayerEnemyAbility_Passive {
	// FIXED VALUE
	const int ENERGY_RESTORATION = 10;

	/// <summary>
	/// True exactly while this ability's "Clarity_CD" buff has been added and not yet removed.
	/// </summary>
	bool _buffAdded;
	
	public PlayerEnemyAbility_Passive_Int_Clarity(PlayerEnemy owner) {
		_owner					= owner;
		_abilityStat			= AbilStat.INTELLIGENCE;
		_name					= Localization.instance.Get("clarity_name");
		_key					= "Clarity";
		_iconName				= "pylon_GUI_icon_Clarity";
		_statCoefficient		= 0.02f;
	}
	
	// Modified by LevelUp
	float GetCooldownReduction( int breakpoint ) {
		switch ( breakpoint )
		{
			case 0: return 25; // 25%	Total: 25%
			case 1: return 30; // +5%	Total 30%
			case 2: return 35; // +5%	Total: 35%
			case 3: return 40; // +5%	Total: 40%
			case 4: return 45; // +5%	Total: 45%
			case 5: return 50; // +5%	Total: 50%
			default: return 25;
		}
	}
	
	// Modified by LevelUp
	int GetEnergyRestored( int breakpoint ) {
		switch ( breakpoint )
		{
			case 0: return 5; // Total: 5
			case 1: return 6; // +1 Total: 6
			case 2: return 7; // +1 Total: 7
			case 3: return 8; // +1 Total: 8
			case 4: return 9; // +1 Total: 9
			// The level-5 value is the ENERGY_RESTORATION constant, 10.
			case 5: return ENERGY_RESTORATION; // +1 Total: 10
			default: return 5;
		}
	}

	public override void Equip() {
		base.Equip();
		
		_owner.onAbilityEndEvent += OnAbilityEnded;
	}
	
	public override void Unequip() {
		base.Unequip();
		
		_owner.onAbilityEndEvent -= OnAbilityEnded;
		if(_buffAdded) {
			StatusEffectManager.GetInstance().RemoveBuff(_owner, "Clarity_CD");
			_buffAdded = false;
		}
	}

	public void OnAbilityEnded( PlayerEnemyAbility_Active ability ) {
		if(_buffAdded) {
			if(ability.Cooldown > 0.0f) {
				// For example, level 0 with Intelligence 100 gives 5 + 100 × 0.02 = 7 energy.
				float energyRestored = (float)GetEnergyRestored(CurrentLevel) + (_owner.Stats.Intelligence * _statCoefficient);
				_owner.AddEnergy(energyRestored);
				StatusEffectManager.GetInstance().RemoveBuff(_owner, "Clarity_CD");
				_buffAdded = false;
			}
		}
		else {
			if(ability.Cooldown > 0.0f) {
				// No duration is passed, so this buff lasts until RemoveBuff is called here or in
				// Unequip.
				StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("Clarity_CD", _owner, LootManager.AffixType.Cooldown_Reduction, GetCooldownReduction(CurrentLevel), false));
				_buffAdded = true;
			}
		}
	}
}
