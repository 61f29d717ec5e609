/*
 * On each enemy the owner kills, a passive buffs the owner's attack speed for 3 seconds plus a
 * dexterity bonus and adds a HUD icon. It then spawns a sphere trigger around the owner on the
 * enemy attack layer. Every actor entering the sphere gets an attack-speed debuff of the same
 * percentage and duration. Any earlier trigger is killed first, so at most one sphere from this
 * ability exists at a time. Equip and Unequip add and remove the kill handler.
 */
using UnityEngine;

public class PlayerEnemyAbility_Passive_Dex_DeathDance : PlayerEnemyAbility_Passive {	
	const float AURA_RANGE = 40.0f;
	// TWEAK
	const float DURATION = 3.0f;
	// END TWEAK
	AbilityTrigger _trigger;
	int _numStacks;
	float _lastApplyTime;
	
	public PlayerEnemyAbility_Passive_Dex_DeathDance(PlayerEnemy owner) {
		_owner					= owner;
		_abilityStat			= AbilStat.DEXTERITY;
		_name					= Localization.instance.Get("deathDance_name");
		_key					= "Death Dance";
		_iconName				= "pylon_GUI_icon_DeathDance";
		_statCoefficient		= 0.005f;
	}
	
	// Modified by LevelUp
	float GetRadius_Internal( int breakpoint ) {
		// Radius grows in pairs of levels: 10 for levels 0–1, 15 for 2–3, 20 for 4–5, and 10 for
		// anything else.
		switch ( breakpoint )
		{
			case 0: 
			case 1: return 10.0f;
			case 2: 
			case 3: return 15.0f;
			case 4:
			case 5: return 20.0f;
			default: return 10.0f;
		}
	}

	// Modified by LevelUp
	float GetAttackSpeedAmount( int breakpoint ) {
		// Percent values from 25 to 50. The same value serves as the owner's buff and the enemies'
		// debuff.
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
		
		_owner.onEnemyKilledEvent += OnEnemyKilled;
	}
	
	public override void Unequip() {
		base.Unequip();
		
		_owner.onEnemyKilledEvent -= OnEnemyKilled;
	}
	
	public void OnEnemyKilled( CombatActor enemy ) {
		float duration = DURATION + (_owner.Stats.Dexterity * _statCoefficient);
		StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.ATTACK_SPEED, duration, GetAttackSpeedAmount(CurrentLevel));
		InterfaceManager.GetInstance().HUD.AddPlayerBuffIcon(Buff.BuffType.ATTACK_SPEED, "pylon_GUI_icon_DeathDance", duration);

		// Removes the previous sphere so repeated kills replace it instead of piling up triggers.
		if(_trigger) {
			_trigger.Kill();
		}
		
		_trigger = ((GameObject)Object.Instantiate(_sphereTrigger, _owner.transform.position, Quaternion.identity)).GetComponent<AbilityTrigger>();
		// Both size vectors are the diameter (radius × 2), so level 2 gives 30 on each axis. The
		// sphere lives for the buff duration and only the enter callback is set.
		_trigger.Activate(TriggerEnter, null, null, new Vector3(GetRadius_Internal( CurrentLevel ) * 2.0f, GetRadius_Internal( CurrentLevel ) * 2.0f, GetRadius_Internal( CurrentLevel ) * 2.0f), new Vector3(GetRadius_Internal( CurrentLevel ) * 2.0f, GetRadius_Internal( CurrentLevel ) * 2.0f, GetRadius_Internal( CurrentLevel ) * 2.0f), duration, Constants.ENEMY_ATTACK_LAYER);
		// Parenting makes the sphere follow the owner as it moves.
		_trigger.transform.parent = _owner.transform;
	}

	public void TriggerEnter( GameObject obj ) {
		if(obj == null) {
			return;
		}

		// Objects without a CombatActor are ignored.
		CombatActor actor = obj.GetComponent<CombatActor>();
		if(actor) {
			float duration = DURATION + (_owner.Stats.Dexterity * _statCoefficient);
			StatusEffectManager.GetInstance().AddDebuff(_owner, actor, Debuff.DebuffType.ATTACK_SPEED, duration, GetAttackSpeedAmount(CurrentLevel));
		}
	}
}
