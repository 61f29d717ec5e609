/*
 * A passive that adds damage by ref to both direct and damage-over-time hits, scaled through fuzzy
 * logic on the owner's current health. The bonus cap is the level's fraction plus Strength × 0.02
 * / 100 of the hit. DoT hits go through the same handler with a null ability. Equip and Unequip
 * pair the two subscriptions.
 */
using UnityEngine;

public class PlayerEnemyAbility_Passive_Str_Bloodlust : PlayerEnemyAbility_Passive {
	public PlayerEnemyAbility_Passive_Str_Bloodlust(PlayerEnemy owner) {
		_owner = owner;
		_abilityStat = AbilStat.STRENGTH;
		_name = Localization.instance.Get("bloodlust_name");
		_key = "Bloodlust";
		_iconName = "pylon_GUI_icon_BloodLust";
		_statCoefficient = 0.02f; // Every X strength gives a 1% buff
	}
	
	// Modified by LevelUp
	float GetBonusDamage( int breakpoint ) {
		switch ( breakpoint )
		{
			case 0: return .25f; // 25%	Total: 25%
			case 1: return .30f; // +5%	Total 30%
			case 2: return .35f; // +5%	Total: 35%
			case 3: return .40f; // +5%	Total: 40%
			case 4: return .45f; // +5%	Total: 45%
			case 5: return .50f; // +5%	Total: 50%
			default: return .25f;
		}
	}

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

	// Allows extra damage to be done while having low life.
	public void OnDamageInflicted( CombatActor actorHit, PlayerEnemyAbility_Active abilityUsed, ref int dmg, bool wasCrit ) {
		// For example, level 0 with Strength 100 gives 0.25 + 0.02 = 0.27, which caps the extra at
		// 27 on a 100-damage hit.
		float bonus = GetBonusDamage(CurrentLevel) + ((_owner.Stats.Strength * _statCoefficient) / 100f);
		// Current health is scored against the range 0 to max health. Defuzzify maps that score
		// onto 0 to dmg × bonus, and the result is rounded to an int.
		int buff = Mathf.RoundToInt(AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMin(_owner.GetCurrentHealth(), 0.0f, _owner.PlayerEnemyStats.MaxHealth), 0f, dmg * bonus));
		dmg = dmg + buff;
	}

	public void OnDotDamageInflicted( CombatActor actorHit, ref int dmg, bool wasCrit ) {
		// The ability argument is not read by the handler, so null is passed.
		OnDamageInflicted(actorHit, null, ref dmg, wasCrit);
	}
}
