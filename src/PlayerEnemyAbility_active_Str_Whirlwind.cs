/*
 * A channelled spin attack for a PlayerEnemy. OnActivate locks the owner's facing, blocks energy
 * regen, grants slow and stun immunity, picks an animation for the weapon setup, and starts a
 * looping sound and the particle. Each ActiveTick then turns the owner, drains energy per second,
 * and calls HitEnemies once per hit interval, which damages the current target if it is within 6
 * units. The spin marks itself finished when energy runs out, or when the target is out of range
 * once the first interval has passed. OnDeactivate clears the owner flags, and Equip/Unequip
 * create and destroy the particle.
 */
using UnityEngine;

public class PlayerEnemyAbility_Active_Str_Whirlwind : PlayerEnemyAbility_Active {
	const float _hitRange = 6.0f;

	// TWEAK
	float BASE_SPIN_SPEED = 720.0f;
	float _spinSpeed;
	// END TWEAK
	float _tickIntervalCoefficient = 1.5f;
	// PRIVATE
	float _currentTickInterval;
	ReuseableParticle _particle;

	public PlayerEnemyAbility_Active_Str_Whirlwind(PlayerEnemy owner) {
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.PHYSICAL;
		_owner				= owner;
		_name				= Localization.instance.Get("whirlwind_name");
		_key				= "Whirlwind";
		_iconName			= "pylon_GUI_icon_whirlwind";
		_triggerDelay		= 0.0f;
		_cooldown			= 0.0f;
		_mvmtSpdMod   		= 1.2f;
		_atkSpdCoeff		= 1.0f;
		_triggerParticleReference = "Particles/Jane_Whirlwind";
		_impactParticleReference = null;
	}

	public override float MaxRange { get { return _hitRange; } }
	public override float DesiredRange { get { return 4.0f; } }
	public override bool CanUseAbility { get { return _owner.GetCurrentEnergy() >= _CostPerSpin; } }
	/// <summary>
	/// Energy for one hit interval. At level 0 with AbilitySpeed 1, the interval is 1 / 1.5 ≈ 0.667
	/// s, so this is 15 × 0.667 = 10. CanUseAbility requires at least that much energy.
	/// </summary>
	float _CostPerSpin { get { return GetEnergyCost(CurrentLevel) * (_TickInterval / _tickIntervalCoefficient); } }
	/// <summary>
	/// Seconds per base cycle. A higher AbilitySpeed shortens it: speed 2 gives 0.5 s, and the
	/// coefficient makes hits land every 0.333 s.
	/// </summary>
	float _TickInterval { get { return (1.0f / AbilitySpeed); } }

	public override float ShouldBeUsed {
		get {
			if(OwnerHasEnoughEnergy && TargetIsInRange) {
				// Passes current energy to the fuzzy score with the per-spin cost and max energy
				// as bounds. The score is 0 whenever energy or range rules the spin out.
				return AI.FuzzyLogic.IsItMax(_owner.GetCurrentEnergy(), _CostPerSpin, _owner.PlayerEnemyStats.MaxEnergy);
			}
			return 0.0f;
		}
	}

	// Modified by LevelUp
	float GetDamageAmount( int breakpoint ) {
		// Levels 0–5 map to multipliers from 0.85 to 1.5. Any other level falls back to the
		// level-0 value.
		switch ( breakpoint )
		{
			case 0: return .85f;
			case 1: return .95f;
			case 2: return 1.05f;
			case 3: return 1.15f;
			case 4: return 1.25f;
			case 5: return 1.5f;
			default: return .85f;
		}
	}

	// Modified by LevelUp
	int GetEnergyCost( int breakpoint ) {
		// Energy drained per second of spinning, from 15 at level 0 down to 10 at level 5.
		switch ( breakpoint )
		{
			case 0: return 15;
			case 1: return 14;
			case 2: return 13;
			case 3: return 12;
			case 4: return 11;
			case 5: return 10;
			default: return 15;
		}
	}

	public override void Equip() {
		base.Equip();

		// The particle is spawned once at the dead zone, parented to the owner, and kept stopped
		// until OnActivate plays it.
		if(!_particle) {
			GameObject particleObj = ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, Constants.Instance.deadZone.position, Quaternion.identity, false, _owner.transform, true);
			_particle = particleObj != null ? particleObj.GetComponent<ReuseableParticle>() : null;
			if(_particle) {
				_particle.Stop();
			}
		}
	}

	public override void Unequip() {
		base.Unequip();

		if(_particle) {
			GameObject.Destroy(_particle.gameObject);
			_particle = null;
		}
	}

	public override void OnActivate() {
		_owner.FreezeRotation(true);
		_owner.DisableEnergyRegen(true);
		_owner.SetSlowImmunity(true);
		_owner.SetStunImmunity(true);
		// Both counters start at one hit interval. The first hit therefore waits that long, and
		// the range check is skipped for the same span.
		_currentTickInterval = _TickInterval / _tickIntervalCoefficient;
		_currentTriggerDelay = _TickInterval / _tickIntervalCoefficient;

		// Degrees per second. For example, AbilitySpeed 1.2 gives 720 × 1.2 = 864.
		_spinSpeed = BASE_SPIN_SPEED * AbilitySpeed;
		if(_owner.PlayerEnemyStats.IsDualWielding) {
			_animationName = "DW_Whirlwind";
		}
		else if(_owner.PlayerEnemyStats.IsUsingSwordAndShield) {
			_animationName = "1H_Whirlwind";
		}
		else if(_owner.PlayerEnemyStats.IsUsingTwoHander) {
			_animationName = "2H_Whirlwind";
		}
		// If no weapon flag matches, _animationName keeps whatever value it already held.
		_owner.AnimationComponent[_animationName].speed = 1.0f;
		_owner.AnimationComponent.CrossFade(_animationName, .2f);
		AudioManager.GetInstance().PlaySound_Looping(_owner.transform, ResourceManager.GetResource("Sounds/Jane/Str Abilities/Jane_Ability_sfx_whirlwind_01") as AudioClip, .4f);

		if(_particle) {
			_particle.Play(_owner.transform, Vector3.zero);
		}
		
		_isFinished = false;
	}
	
	public override void OnDeactivate() {
		base.OnDeactivate();

		_triggered = false;
		_owner.FreezeRotation(false);
		_owner.DisableEnergyRegen(false);
		
		// A nav speed above 3 returns the owner to the movement animation; otherwise it returns to
		// idle.
		if(_owner.NavAgent.speed > 3.0f) {
			_owner.AnimationComponent.CrossFade(_owner.MovementAnim, 0.2f, PlayMode.StopAll);
		}
		else {
			_owner.AnimationComponent.CrossFade(_owner.IdleAnim, .2f, PlayMode.StopAll);
		}

		_owner.SetSlowImmunity(false);
		_owner.SetStunImmunity(false);
		// The spin leaves the owner facing an arbitrary direction, so facing is reset toward the
		// target.
		_owner.SetRotation(Quaternion.LookRotation(_owner.DirectionToTarget), false);
		AudioManager.GetInstance().StopSound_Looping("Jane_Ability_sfx_whirlwind_01");

		if(_particle) {
			_particle.Stop();
		}
	}
	
	public override void ActiveTick(float deltaTime) {	
		if(_isFinished) {
			return;
		}

		Vector3 eulerAngles = _owner.transform.rotation.eulerAngles;
		_owner.SetRotation(Quaternion.Euler(eulerAngles.x, eulerAngles.y + (_spinSpeed * deltaTime), eulerAngles.z), true);
		// Drains cost × deltaTime each frame (15 × 1/60 = 0.25 at 60 fps at level 0). A failed
		// drain ends the spin before any hit.
		if(!_owner.ConsumeEnergy(GetEnergyCost(CurrentLevel) * deltaTime)) {
			_isFinished = true;
			return;
		}
		// When the counter reaches zero, a hit fires and the counter resets to a full interval.
		// Any overshoot past zero is dropped.
		if(_currentTickInterval <= 0.0f) {
			HitEnemies();
			_currentTickInterval = _TickInterval / _tickIntervalCoefficient;
		}
		else {
			_currentTickInterval -= deltaTime;
		}
		
		// Grace period: until the first interval ends, a target out of range does not end the
		// spin.
		if(_currentTriggerDelay > 0.0f) {
			_currentTriggerDelay -= deltaTime;
		} else if(!TargetIsInRange) {
			_isFinished = true;
			return;
		}
	}
	
	void HitEnemies() {
		if(_owner.DistanceToTarget <= _hitRange) {
			OnEnemyHit(_owner.Target);
			
			int randomSound = NGUITools.RandomRange(1, 2);
			AudioManager.GetInstance().PlaySound(_owner.transform, ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0"+randomSound) as AudioClip, 1f, Random.Range(0.85f, 1.15f));
		}
	}

	protected void OnEnemyHit( CombatActor actor ) {
		if ( actor != null && !actor.IsDead() ) {
			bool wasCrit = false;
			// Per-hit damage is divided by the same 1.5 that shortens the interval. At level 5
			// this gives 1.5 / 1.5 = 1.0 per hit.
			int dmg = CalculateDamage(GetDamageAmount(CurrentLevel) / _tickIntervalCoefficient, out wasCrit);
			// Only when the target accepts the damage is the owner notified (with dmg passed by
			// ref) and blood spawned.
			if(actor.WillTakeDamage(_owner, dmg, true)) {
				_owner.OnDamageInflicted(actor, this, ref dmg, wasCrit);
				ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
			}
		}
	}
}
