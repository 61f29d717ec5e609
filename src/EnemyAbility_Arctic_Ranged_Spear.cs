/*
 * A basic ranged spear throw. OnActivate rescales the cooldown and clip speed by ability speed,
 * rewinds or cross-fades the attack clip, arms the throw countdown and schedules the throw sound
 * for the same moment. When the countdown expires, ActiveTick launches one projectile from the
 * main hand at the target's chest, and the ability ends once the clip stops. OnProjectileHit
 * damages the actor it strikes and spawns the ice impact effect.
 */
using System.Collections;
using UnityEngine;

public class EnemyAbility_Arctic_Ranged_Spear : EnemyAbility_Active
{
	public EnemyAbility_Arctic_Ranged_Spear(Enemy owner)
	{
		_owner = owner;
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.PHYSICAL;
		_name = "Throw Spear";
		_description = "Basic ranged attack.";
		_triggerDelay = 1.266666f;
		_cooldown = 0.5f;
		_wpnDmgMod = 1.5f;
		_animationName = "Attack";
		_atkSpdCoeff = 1f;
		if (_owner.difficulty == Enemy.EnemyDifficulty.Normal)
		{
			_triggerParticleReference = "Particles/Arctic_Ranged_Spear";
		}
		else
		{
			_triggerParticleReference = "Particles/Arctic_Ranged_Spear_Elite";
		}
		_impactParticleReference = "Particles/Arctic_IceDamage";
	}

	public override void OnActivate()
	{
		base.OnActivate();
		// The cooldown is recomputed on each activation from the base 0.5 s, so a speed of 2 gives
		// 0.25 s.
		_cooldown = 0.5f / AbilitySpeed;
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		// A clip that is already playing is rewound in place; otherwise the clip fades in from the
		// current animation.
		if (_owner.AnimationComponent.IsPlaying(_animationName))
		{
			_owner.AnimationComponent[_animationName].time = 0f;
		}
		else
		{
			_owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME, PlayMode.StopSameLayer);
		}
		_currentTriggerDelay = _triggerDelay / AbilitySpeed;
		ManagedCoroutine.Create(DelayedSFX(_currentTriggerDelay));
		_isFinished = false;
	}

	private IEnumerator DelayedSFX(float delay)
	{
		yield return new WaitForSeconds(delay);
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jungle/Ranged/jungle_archer_sfx_throw_01"), 1f, 1f, 0f);
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();
		_triggered = false;
	}

	public override void ActiveTick(float deltaTime)
	{
		// The launch comes one tick after the countdown reaches zero, because decrementing and
		// launching are separate branches.
		if (_currentTriggerDelay <= 0f)
		{
			if (!_triggered)
			{
				_triggered = true;
				// The throw is skipped if no target exists at launch time.
				if (_owner.GetTarget() != null)
					ProjectileManager.LaunchProjectile(_triggerParticleReference, _owner.mainHand.position, Quaternion.LookRotation(Vector3.Normalize(_owner.GetTarget().chest.position - _owner.mainHand.position)), Vector3.Normalize(_owner.GetTarget().chest.position - _owner.mainHand.position), 24f, OnProjectileHit, false, Constants.ENEMY_ATTACK_LAYER, false, Constants.MAX_PROJECTILE_DISTANCE);
			}
			else if (!_owner.AnimationComponent.IsPlaying(_animationName))
			{
				_isFinished = true;
			}
		}
		else
		{
			_currentTriggerDelay -= deltaTime;
		}
	}

	protected void OnProjectileHit(GameObject obj)
	{
		CombatActor victim = obj.GetComponent<CombatActor>();
		if (victim != null)
		{
			bool isCritical = false;
			int damage = CalculateDamage(out isCritical);
			if (victim.WillTakeDamage(_owner, damage, true, true))
			{
				victim.TakeDamage(_owner, damage, _damageType, isCritical, false, 0f);
				_owner.OnTargetHit();
				ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, victim.chest.position, Quaternion.identity, true, null, true);
			}
		}
	}
}
