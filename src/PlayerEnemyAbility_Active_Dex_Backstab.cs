/*
 * An enemy-controlled dexterity ability that teleports its owner behind a target within 20 units
 * and strikes it once. OnActivate picks the target, sets the energy cost, runs the base
 * activation, freezes both actors and picks a weapon-specific animation. ActiveTick then runs
 * three stages, each gated by _currentTriggerDelay: warp and animate, then one hit check, then
 * wait for the animation to end. OnDeactivate releases the target and owner and takes the cooldown
 * from the level table. The damage, energy and cooldown tables are keyed by CurrentLevel, and any
 * level outside 0–5 falls back to the level 0 value.
 */
using UnityEngine;

public class PlayerEnemyAbility_Active_Dex_Backstab : PlayerEnemyAbility_Active {

	#region Private Constants

	private const float MAX_RANGE = 20.0f;

	#endregion

	#region Private Fields

	/// <summary>
	/// Set once the hit check in ActiveTick has run, whether or not damage landed, so later ticks
	/// move on to waiting for the animation.
	/// </summary>
	private bool _hitTarget;
	/// <summary>
	/// Held from OnActivate until OnDeactivate so the frozen target can be released; null here
	/// marks an activation that found no target.
	/// </summary>
	private CombatActor _target;

	#endregion

	#region Constructors

	public PlayerEnemyAbility_Active_Dex_Backstab(PlayerEnemy owner) {
		_abilityStat = AbilStat.DEXTERITY;
		_damageType = DmgType.PHYSICAL;
		_owner = owner;
		_name = Localization.instance.Get("backstab_name");
		_key = "Backstab";
		_iconName = "pylon_GUI_icon_BackStab";
		// Seconds between the warp and the hit check; ActiveTick divides it by AbilitySpeed, so an
		// AbilitySpeed of 2 gives about 0.217 s.
		_triggerDelay = 1.3f / 3f;
		_cooldown = 5;
		_wpnDmgMod = 2;
		_energyCost = 40;
		_mvmtSpdMod = 1f;
		_atkSpdCoeff = 1.0f;
		_triggerParticleReference = "Particles/Jane_Backstab";
		_impactParticleReference = null;
	}

	#endregion

	#region Properties

	public override float MaxRange { get { return MAX_RANGE; } }
	public override float DesiredRange { get { return MAX_RANGE - 5.0f; } }
	public override float ShouldBeUsed { 
		get {
			// Binary score: 1 once energy is within 5 of the level's cost and the cooldown is at
			// most 5 s. At level 2 the cost is 40, so 35 energy already qualifies.
			if(_owner.GetCurrentEnergy() >= GetEnergyCost(CurrentLevel)-5 && _currentCooldown <= 5.0f) {
				return 1.0f;
			}

			return 0.0f;
		}
	}

	#endregion

	#region Getters

	/// <summary>
	/// Weapon damage multiplier handed to CalculateDamage in OnEnemyHit.
	/// </summary>
	private float GetDamageAmount(int breakpoint) {
		switch(breakpoint) {
		case 0:
			return 1.25f;
		case 1:
			return 1.5f;
		case 2:
			return 2f;
		case 3:
			return 2.5f;
		case 4:
			return 3f;
		case 5:
			return 3.5f;
		default:
			return 1.25f;
		}
	}

	private int GetEnergyCost(int breakpoint) {
		switch(breakpoint) {
		case 0:
			return 50;
		case 1:
			return 45;
		case 2:
			return 40;
		case 3:
			return 35;
		case 4:
			return 30;
		case 5:
			return 25;
		default:
			return 50;
		}
	}

	private float GetCooldown(int breakpoint) {
		switch(breakpoint) {
		case 0:
			return 10;
		case 1:
			return 9;
		case 2:
			return 8;
		case 3:
			return 6;
		case 4:
			return 4;
		case 5:
			return 2;
		default:
			return 10;
		}
	}
	#endregion

	#region Public Methods

	public override void Equip () {
		base.Equip ();
	}

	public override void Unequip () {
		base.Unequip ();
	}
	
	public override void OnActivate () {
		_target = (_owner.DistanceToTarget <= MAX_RANGE) ? _owner.Target : null;
		
		// With no target in range, this returns before the energy cost is set and before
		// base.OnActivate runs, leaving a zero cooldown.
		if(_target == null) {
			_cooldown = 0;
			_isFinished = true;
			return;
		}

		_energyCost = GetEnergyCost(CurrentLevel);

		base.OnActivate();

		_owner.FreezeMovement(true);
		_owner.DisableEnergyRegen(true);
		_owner.CannotBeHit = true;

		// If none of the three weapon setups match, _animationName keeps whatever value it already
		// held.
		if(_owner.PlayerEnemyStats.IsDualWielding) {
			_animationName = "Backstab_DW";
		}
		else if(_owner.PlayerEnemyStats.IsUsingSwordAndShield) {
			_animationName = "Backstab_1H";
		}
		else if(_owner.PlayerEnemyStats.IsUsingTwoHander) {
			_animationName = "Backstab_2H";
		}


		// The target stays frozen in place and rotation while the owner warps behind it. Its
		// obstacle avoidance is switched off here, and OnDeactivate sets it to low quality.
		_target.FreezeMovement(true);
		_target.FreezeRotation(true);		
		if(_target.NavAgent) {
			_target.NavAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
		}
		
		ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.chest.position, Quaternion.identity, true, null, true);
		
		// A zero delay makes the first ActiveTick run the warp stage at once.
		_triggered = false;
		_hitTarget = false;
		_currentTriggerDelay = 0.0f;
		_isFinished = false;
	}
	
	public override void OnDeactivate () {
		if(_target == null) {
			_cooldown = 0;
		}
		else {
			_cooldown = GetCooldown(CurrentLevel);
		
			if(_target.NavAgent) {
				_target.NavAgent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
			}
			
			_target.FreezeMovement(false);
			_target.FreezeRotation(false);

			_target = null;
		}
		base.OnDeactivate ();
		_owner.FreezeMovement(false);
		_owner.CannotBeHit = false;
		_owner.DisableEnergyRegen(false);
	}
	
	public override void ActiveTick (float deltaTime) {
		if(_isFinished)
			return;

		if(_currentTriggerDelay <= 0) {
			if(!_triggered) {
				if(_target == null || _target.IsDead()) {
					_isFinished = true;
					return;
				}

				// The spot 2 units behind the target, along the target's facing.
				Vector3 posBehindTarget = _target.transform.position - (_target.transform.forward * 2.0f);

				// Warps only when the owner is more than 1 unit from that spot.
				if(Vector3.Distance(_owner.transform.position, posBehindTarget) > 1.0f) {
					_owner.NavAgent.Warp(posBehindTarget);
				}
				
				_owner.SetRotation(Quaternion.LookRotation(Vector3.Normalize(_owner.transform.position - _target.transform.position)), true);
				_owner.AnimationComponent.CrossFade(_animationName, 0.2f);
				_currentTriggerDelay = _triggerDelay / AbilitySpeed;

				ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.chest.position, Quaternion.identity, true, null, true);
				
				_triggered = true;
			}
			else if(!_hitTarget) {
				if(_target != null && !_target.IsDead()) {
					// Damage lands only if the target's collider bounds are within 5 units of the
					// owner. A miss is not retried, because _hitTarget is set either way.
					if(Vector3.Distance(_target.collider.ClosestPointOnBounds(_owner.transform.position), _owner.transform.position) <= 5.0f) {
						OnEnemyHit(_target);
					}
				}

				_hitTarget = true;
			}
			else if(!_owner.AnimationComponent.IsPlaying(_animationName)) {
				_isFinished = true;
				_cooldown = 5.0f;
			}
		}
		else {
			_currentTriggerDelay -= deltaTime;
		}
	}

	protected void OnEnemyHit(CombatActor actor) {
		if(actor != null) {
			bool isCrit = false;
			int totalDamage = CalculateDamage(GetDamageAmount(CurrentLevel), out isCrit);

			if(actor.WillTakeDamage(_owner, totalDamage)) {
				if(actor is Enemy) {
					ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position, (Enemy)actor);
				}
				_owner.OnDamageInflicted(actor, this, ref totalDamage, isCrit);
				AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_backStab"), 1f, 1f, 0f);
				int bloodSoundIdx = NGUITools.RandomRange(1, 2);
				AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + bloodSoundIdx), 1f, Random.Range(0.85f, 1.15f));

				if(Constants.ENABLE_BLOOD) {
					// The first blood trail is parented to the main hand, with its local pose
					// reset so it sits on the hand. Dual wielders get a second trail on the off
					// hand.
					GameObject bloodLeft = ParticleManager.GetInstance().SpawnParticle("Particles/Jane_Backstab_BloodTrail_Right", _owner.mainHand.position, Quaternion.identity, true, _owner.mainHand, true);
					if(bloodLeft) {
						bloodLeft.transform.localRotation = Quaternion.identity;
						bloodLeft.transform.localPosition = Vector3.zero;

						if(_owner.PlayerEnemyStats.IsDualWielding) {
							bloodLeft = ParticleManager.GetInstance().SpawnParticle("Particles/Jane_Backstab_BloodTrail_Left", _owner.offHand.position, Quaternion.identity, true, _owner.offHand, true);
							bloodLeft.transform.localRotation = Quaternion.identity;
							bloodLeft.transform.localPosition = Vector3.zero;
						}
					}
				}
			}
		}
	}

	#endregion

}
