/*
 * A passive that, while equipped, gives the owner a Damage stat buff keyed "RiddleOfSteel". The
 * buff equals armor times a level percentage plus Strength × 0.01 / 100. It is recomputed whenever
 * a stats-changed event lists Armor, and Unequip removes it by key along with the subscription.
 */
using UnityEngine;

public class PlayerEnemyAbility_Passive_Str_RiddleOfSteel : PlayerEnemyAbility_Passive {	
	public PlayerEnemyAbility_Passive_Str_RiddleOfSteel(PlayerEnemy owner) {
		_owner = owner;
		_abilityStat = AbilStat.STRENGTH;
		_name = Localization.instance.Get("riddleOfSteel_name");
		_key = "Riddle of Steel";
		_iconName = "pylon_GUI_icon_RiddleOfSteel";
		_statCoefficient = 0.01f; // Every X strength gives a 1% buff
	}

	// Modified by LevelUp
	float GetArmorPercentage(int breakpoint) {
		// Armor fractions from 0.01 to 0.06 by level. Unknown levels use 0.01.
		switch ( breakpoint )
		{
			case 0: return .01f;
			case 1: return .02f;
			case 2: return .03f;
			case 3: return .04f;
			case 4: return .05f;
			case 5: return .06f;
			default: return .01f;
		}
	}
	
	public override void Equip() {
		base.Equip();
		
		_owner.onStatsChangedEvent += OnStatsChanged;
		// For example, level 2 with Strength 100 gives 0.03 + 0.01 = 0.04, so 500 armor yields a
		// 20 damage buff.
		float physicalDamage = GetArmorPercentage(CurrentLevel) + ((_owner.Stats.Strength * _statCoefficient) / 100f);
		StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("RiddleOfSteel", _owner, LootManager.AffixType.Damage, _owner.PlayerEnemyStats.Armor * physicalDamage, false));
	}
	
	public override void Unequip() {
		base.Unequip();
		
		_owner.onStatsChangedEvent -= OnStatsChanged;
		StatusEffectManager.GetInstance().RemoveBuff(_owner, "RiddleOfSteel");
	}
	
	// Keeps damage up to date with current armor levels
	public void OnStatsChanged( LootManager.AffixType[] stats ) {
		// A null or empty list changes nothing.
		if(stats != null && stats.Length > 0) {
			for(int i = 0; i < stats.Length; ++i) {
				if(stats[i] == LootManager.AffixType.Armor) {
					float bonus = GetArmorPercentage(CurrentLevel) + ((_owner.Stats.Strength * _statCoefficient) / 100f);
					// Re-adds the buff under the same key using the current armor.
					StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("RiddleOfSteel", _owner, LootManager.AffixType.Damage, _owner.PlayerEnemyStats.Armor * bonus, false));
					// Stops after the first Armor entry, so a list naming Armor twice still
					// triggers only one recompute.
					break;
				}
			}
		}
	}
}
