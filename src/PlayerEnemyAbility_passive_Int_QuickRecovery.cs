/*
 * A passive that, on each attack the owner blocks, grants an energy-regen buff. The buff is worth
 * 15–20 by level and lasts 5 seconds plus Intelligence × 0.005. Equip and Unequip add and remove
 * the block handler.
 */
using UnityEngine;

public class PlayerEnemyAbility_Passive_Int_QuickRecovery : PlayerEnemyAbility_Passive {
	// TWEAK
	const float DURATION = 5.0f;
	// END TWEAK
	public PlayerEnemyAbility_Passive_Int_QuickRecovery(PlayerEnemy owner) {
		_owner				= owner;
		_abilityStat		= AbilStat.INTELLIGENCE;
		_name				= Localization.instance.Get("recovery_name");
		_key				= "Recovery";
		_iconName			= "pylon_GUI_icon_QuickRecovery";
		_statCoefficient	= 0.005f;
	}
	
	// Modified by LevelUp
	public int GetEnergyRegen( int breakpoint ) {
		switch ( breakpoint )
		{
			case 0: return 15;
			case 1: return 16; // +1
			case 2: return 17; // +1
			case 3: return 18; // +1
			case 4: return 19; // +1
			case 5: return 20; // +1
			default: return 15;
		}
	}
	
	public override void Equip() {
		base.Equip();
		
		_owner.onAttackBlockedEvent += OnAttackBlocked;
	}
	
	public override void Unequip() {
		base.Unequip();
		
		_owner.onAttackBlockedEvent -= OnAttackBlocked;
	}
	
	void OnAttackBlocked( PlayerActor assailant ) {
		// For example, Intelligence 200 × 0.005 = 1, so the buff lasts 6 seconds.
		float duration = DURATION + (_owner.Stats.Intelligence * _statCoefficient);
		StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.ENERGY_REGEN, duration, GetEnergyRegen(CurrentLevel));
	}
}
