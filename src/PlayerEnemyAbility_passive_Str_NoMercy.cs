/*
 * A passive that adds damage by ref to direct and damage-over-time hits, but only when the hit
 * actor carries a stun debuff. The added fraction is the level's table value plus Strength × 0.01
 * / 100. DoT hits reuse the direct handler.
 */
using UnityEngine;

public class PlayerEnemyAbility_Passive_Str_NoMercy : PlayerEnemyAbility_Passive {
	public PlayerEnemyAbility_Passive_Str_NoMercy(PlayerEnemy owner) {
		_owner = owner;
		_abilityStat = AbilStat.STRENGTH;
		_name = Localization.instance.Get("noMercy_name");
		_key = "No Mercy";
		_iconName = "pylon_GUI_icon_NoMercy";
		_statCoefficient = 0.01f; // Every X strength gives a 1% buff
	}
	
	// Modified by LevelUp
	float GetDamageAmount( int breakpoint ) {
		switch ( breakpoint )
		{
			case 0: return .20f; // 20%	Total: 20%
			case 1: return .25f; // +5%	Total 25%
			case 2: return .30f; // +5%	Total: 30%
			case 3: return .35f; // +5%	Total: 35%
			case 4: return .40f; // +5%	Total: 40%
			// The last step is +10 percent, unlike the +5 steps before it.
			case 5: return .50f; // +10%	Total: 50%
			default: return .20f;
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
	
	// Allows extra damage to be done against stunned targets.
	public void OnDamageInflicted( CombatActor actorHit, PlayerEnemyAbility_Active abilityUsed, ref int dmg, bool wasCrit ) {
		if(StatusEffectManager.GetInstance().ActorHasDebuff(actorHit, Debuff.DebuffType.STUN)) {
			// For example, level 5 with Strength 100 gives 0.50 + 0.01 = 0.51, so 200 damage
			// becomes 200 + 102 = 302.
			float buff = GetDamageAmount(CurrentLevel) + (((_owner.Stats.Strength * _statCoefficient) / 100f));
			dmg = dmg + Mathf.RoundToInt(dmg * buff);
		}
	}

	public void OnDotDamageInflicted( CombatActor actorHit, ref int dmg, bool wasCrit ) {
		OnDamageInflicted(actorHit, null, ref dmg, wasCrit);
	}
}
