/*
 * A passive that listens to the owner's damage-inflicted event and puts a bleed on the hit actor,
 * but only for primary abilities. Bleed duration runs from 5 to 10 seconds by level. Bleed
 * strength is the level's weapon fraction plus 1 percent per point of dexterity and of physical
 * damage. Unequip unsubscribes before calling the base, the reverse of Equip's order.
 */
using UnityEngine;

public class PlayerEnemyAbility_Passive_Dex_OpenWounds : PlayerEnemyAbility_Passive {
	public PlayerEnemyAbility_Passive_Dex_OpenWounds(PlayerEnemy owner) {
		_owner					= owner;
		_abilityStat			= AbilStat.DEXTERITY;
		_name					= Localization.instance.Get("openWounds_name");
		_key					= "Open Wounds";
		_iconName				= "pylon_GUI_icon_OpenWounds";
	}
	
	// Modified by LevelUp
	float GetWeaponDamage( int breakpoint ) {
		switch ( breakpoint )
		{
			// Fractions of weapon damage, from 0.5 at level 0 to 1.0 at level 5. Unknown levels
			// use 0.5.
			case 0: return .50f; // 50%	Total: 50%
			case 1: return .60f; // +10%	Total: 60%
			case 2: return .70f; // +10%	Total: 70%
			case 3: return .80f; // +10%	Total: 80%
			case 4: return .90f; // +10%	Total: 90%
			case 5: return 1.00f; // +10%	Total: 100%
			default: return .50f;
		}
	}
	// Modified by LevelUp
	float GetDuration( int breakpoint ) {
		switch ( breakpoint )
		{
			case 0: return 5f;
			case 1: return 6f;
			case 2: return 7f;
			case 3: return 8f;
			case 4: return 9f;
			case 5: return 10f;
			default: return 5f;
		}
	}

	
	public override void Equip() {
		base.Equip();
		_owner.onDamageInflictedEvent += OnDamageInflicted;
	}
	
	public override void Unequip() {
		_owner.onDamageInflictedEvent -= OnDamageInflicted;
		base.Unequip();
	}

	public void OnDamageInflicted( CombatActor actorHit, PlayerEnemyAbility_Active abilityUsed, ref int dmg, bool wasCrit ) {
		// Only primary abilities can get this effect
		if(abilityUsed is PlayerEnemyAbility_Active_Primary) {
			// For example, level 0 with Dexterity 20 and PhysicalDamage 30 gives 0.5 + 0.2 + 0.3 =
			// 1.0. A null abilityUsed fails the type test and applies nothing.
			StatusEffectManager.GetInstance().AddDebuff(_owner, actorHit, Debuff.DebuffType.BLEED, GetDuration(CurrentLevel), GetWeaponDamage(CurrentLevel) + (_owner.Stats.Dexterity * 0.01f) + (_owner.PlayerEnemyStats.PhysicalDamage * 0.01f));
		}
	}
}
