/*
 * A ranged ice-spear throw. OnActivate plays the attack clip, limits it to the upper body while
 * the owner moves fast, arms the throw countdown, and schedules the throw sound for when that
 * countdown should expire. When the countdown runs out, ActiveTick launches one projectile from
 * the main hand toward the target's chest, then finishes once the clip stops. OnProjectileHit
 * damages whatever actor the projectile reaches, applies FROZEN and spawns the ice impact effect.
 * Elite owners get a different projectile effect.
 */
using System.Collections;
using UnityEngine;

public class EnemyAbility_Arctic_Ranged_FrozenSpear : EnemyAbility_Active
{
	/// <summary>
	/// Tracks whether the chest mixing transform is on the clip, so it is added only once and
	/// removed only if present.
	/// </summary>
	private bool _addedMixingTransform;

	public EnemyAbility_Arctic_Ranged_FrozenSpear(Enemy owner)
	{
		_owner = owner;
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.PHYSICAL;
		_name = "Frozen Spear";
		_description = "Basic ranged attack.";
		_triggerDelay = 1.266666f;
		_cooldown = 3f;
		_wpnDmgMod = 1.5f;
		_animationName = "Attack";
		_atkSpdCoeff = 1f;
		if (_owner.difficulty == Enemy.EnemyDifficulty.Normal)
		{
			_triggerParticleReference = "Particles/Arctic_Ranged_IceSpear";
		}
		else
		{
			_triggerParticleReference = "Particles/Arctic_Ranged_IceSpear_Elite";
		}
		_impactParticleReference = "Particles/Arctic_IceDamage";
	}

	public override void OnActivate()
	{
		base.OnActivate();
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		// Above a nav speed of 5, the clip is restricted to the chest and its children, leaving
		// the rest of the body to whatever other animation is playing.
		if (_owner.NavAgentSpeed > 5f)
		{
			if (!_addedMixingTransform)
			{
				_owner.AnimationComponent[_animationName].AddMixingTransform(_owner.chest);
				_addedMixingTransform = true;
			}
		}
		else if (_addedMixingTransform)
		{
			_owner.AnimationComponent[_animationName].RemoveMixingTransform(_owner.chest);
			_addedMixingTransform = false;
		}
		_owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
		// The countdown divides by the owner's stat attack speed, and the sound coroutine waits
		// the same time; 1.2667 s at attack speed 2 gives about 0.633 s.
		_currentTriggerDelay = _triggerDelay / _owner.Stats.AttackSpeed;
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
		if (_currentTriggerDelay <= 0f)
		{
			if (!_triggered)
			{
				_triggered = true;
				// The throw is skipped if no target exists once the delay runs out.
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
				StatusEffectManager.GetInstance().AddDebuff(victim, Debuff.DebuffType.FROZEN, 1f, null, null);
				ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, victim.chest.position, Quaternion.identity, true, null, true);
			}
		}
	}
}
