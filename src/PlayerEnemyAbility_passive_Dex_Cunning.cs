/*
 * A passive that, while equipped, reacts to each attack the owner dodges. It grants a timed
 * energy-reduction buff and a timed cooldown-reduction stat buff keyed "Cunning_CD", then shows a
 * notification text. Both buffs last 5 seconds plus a dexterity bonus and use the current level's
 * percentage. Equip subscribes and Unequip unsubscribes, so the two must be paired to avoid
 * duplicate handlers.
 */
using UnityEngine;

public class PlayerEnemyAbility_Passive_Dex_Cunning : PlayerEnemyAbility_Passive {
	const float AURA_RANGE = 40.0f;
	// TWEAK
	const float DURATION = 5.0f;
	// END TWEAK
	GameObject _trigger;
	int _numStacks;
	float _lastApplyTime;

	public PlayerEnemyAbility_Passive_Dex_Cunning(PlayerEnemy owner) {
		_owner					= owner;
		_abilityStat			= AbilStat.DEXTERITY;
		_name					= Localization.instance.Get("cunning_name");
		_key					= "Cunning";
		_iconName				= "pylon_GUI_icon_Cunning";
		_statCoefficient		= 0.005f;
	}

	// Modified by LevelUp
	float GetEnergyReduction( int breakpoint ) {
		// Levels 0–5 give 25 to 50 percent in steps of 5. Any other level falls back to 25.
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
	float GetCooldownReduction( int breakpoint ) {
		// Same 25–50 table as the energy reduction, applied as cooldown reduction.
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

	public override void Equip() {
		base.Equip();
		
		_owner.onAttackDodgedEvent += OnAttackDodged;
	}
	
	public override void Unequip() {
		base.Unequip();
		
		_owner.onAttackDodgedEvent -= OnAttackDodged;
	}

	public void OnAttackDodged( PlayerActor assailant ) {
		// For example, Dexterity 200 × 0.005 = 1, so the buffs last 6 seconds.
		float duration = DURATION + (_owner.Stats.Dexterity * _statCoefficient);
		StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.ENERGY_REDUCTION, duration, GetEnergyReduction(CurrentLevel));
		StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("Cunning_CD", _owner, duration, LootManager.AffixType.Cooldown_Reduction, GetCooldownReduction(CurrentLevel), false));
		InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, _owner, Localization.instance.Get("combatText16"), false);
	}
}
