/*
 * A melee claw attack that swings twice per activation. OnActivate restarts the attack clip at
 * ability speed, arms the trigger countdown and plays the swipe sound. ActiveTick counts down and
 * resolves one hit check per swing. When the first swing's clip ends, it rewinds the clip and
 * rearms the countdown for a second swing. _firstHit is reset by OnDeactivate and records that the
 * first swing has finished, so the next clip completion ends the ability.
 */
using UnityEngine;

public class EnemyAbility_Arctic_Pack_DoubleSwipe : EnemyAbility_Active
{
	private bool _firstHit;

	public EnemyAbility_Arctic_Pack_DoubleSwipe(Enemy owner)
	{
		_owner = owner;
		_abilityStat = AbilStat.DEXTERITY;
		_damageType = DmgType.PHYSICAL;
		_name = "Double Swipe";
		_description = "Basic melee strike.";
		_triggerDelay = 0.73333335f;
		_cooldown = 3f;
		_wpnDmgMod = 1f;
		_animationName = "Attack";
		_atkSpdCoeff = 2f;
		_triggerParticleReference = null;
		_impactParticleReference = null;
	}

	public override void OnActivate()
	{
		base.OnActivate();
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		if (_owner.AnimationComponent.IsPlaying(_animationName))
		{
			_owner.AnimationComponent[_animationName].time = 0f;
		}
		_owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME, PlayMode.StopSameLayer);
		// Scaling by speed keeps the strike in step with the faster clip: 0.7333 s at speed 2
		// becomes about 0.367 s.
		_currentTriggerDelay = _triggerDelay / AbilitySpeed;
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Pack/cave_pack_sfx_clawSwipe"), 1f, 1f, 0f);
		_isFinished = false;
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();
		_triggered = false;
		_firstHit = false;
	}

	public override void ActiveTick(float deltaTime)
	{
		if (_isFinished)
		{
			return;
		}
		if (!(_currentTriggerDelay <= 0f))
		{
			_currentTriggerDelay -= deltaTime;
		}
		else if (!_triggered)
		{
			_triggered = true;
			// With no target the swing is spent, but the clip still plays out, so the second swing
			// or the finish still follows.
			if (_owner.GetTarget() == null)
			{
				return;
			}
			// A target within 1 unit is hit regardless of facing. Farther out, it must be within
			// MaxRange and have a non-negative dot product with forward, meaning it is not behind
			// the owner.
			float distanceToTarget = _owner.DistanceToTarget;
			if (distanceToTarget <= 1f)
			{
				OnEnemyHit(_owner.GetTarget());
			}
			else
			{
				if (!(distanceToTarget <= _owner.MaxRange))
				{
					return;
				}
				float dot = Vector3.Dot(_owner.transform.forward, _owner.DirectionToTarget);
				if (dot >= 0f)
				{
					OnEnemyHit(_owner.GetTarget());
				}
			}
		}
		else if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying(_animationName))
		{
			if (!_firstHit)
			{
				_owner.AnimationComponent[_animationName].time = 0f;
				_owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
				_currentTriggerDelay = _triggerDelay / AbilitySpeed;
				_triggered = false;
				_firstHit = true;
			}
			else
			{
				_isFinished = true;
			}
		}
	}

	protected void OnEnemyHit(CombatActor actor)
	{
		if (!(actor != null))
		{
			return;
		}
		bool isCritical = false;
		int damage = CalculateDamage(out isCritical);
		// Damage doubles against an actor for which ActorHasDebuff returns true with these debuff
		// types; 40 becomes 80.
		if (StatusEffectManager.GetInstance().ActorHasDebuff(actor, Debuff.DebuffType.ROOT, Debuff.DebuffType.FROZEN, Debuff.DebuffType.SLOW, Debuff.DebuffType.STUN))
		{
			damage *= 2;
		}
		if (actor.WillTakeDamage(_owner, damage, true, true))
		{
			actor.TakeDamage(_owner, damage, _damageType, isCritical, false, 0.35f);
			ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
			_owner.OnTargetHit();
		}
	}

	public void Enrage(bool tf)
	{
		if (tf)
		{
			_wpnDmgMod = 1.75f;
			_atkSpdCoeff = 1.25f;
		}
		else
		{
			_wpnDmgMod = 1.3f;
			_atkSpdCoeff = 1f;
		}
	}
}
