/*
 * A melee sting that slows and chills its target. Equip and OnActivate both set the clip speed.
 * OnActivate also rewinds or cross-fades the clip and arms a speed-scaled countdown. ActiveTick
 * then makes one hit check and ends the ability when the clip stops. A landed hit deals damage,
 * applies a SLOW debuff and spawns the ice impact effect.
 */
using UnityEngine;

public class EnemyAbility_Arctic_Swarm_Sting : EnemyAbility_Active
{
	public EnemyAbility_Arctic_Swarm_Sting(Enemy owner)
	{
		_owner = owner;
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.PHYSICAL;
		_name = "Sting";
		_description = "Basic melee strike.";
		_triggerDelay = 0.7f;
		_cooldown = 0f;
		_wpnDmgMod = 1.5f;
		_animationName = "Attack";
		_atkSpdCoeff = 1f;
		_triggerParticleReference = null;
		_impactParticleReference = "Particles/Arctic_IceDamage";
	}

	public override void Equip()
	{
		base.Equip();
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
	}

	public override void OnActivate()
	{
		base.OnActivate();
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		if (_owner.AnimationComponent.IsPlaying(_animationName))
		{
			_owner.AnimationComponent[_animationName].time = 0f;
		}
		else
		{
			_owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME, PlayMode.StopSameLayer);
		}
		// At speed 2, the 0.7 s delay becomes 0.35 s.
		_currentTriggerDelay = _triggerDelay / AbilitySpeed;
		_isFinished = false;
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();
		_triggered = false;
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
			// With no target, the ability ends at once instead of waiting for the clip to stop.
			if (_owner.GetTarget() == null)
			{
				_isFinished = true;
				return;
			}
			float distanceToTarget = _owner.DistanceToTarget;
			// Within 1 unit the target is always hit. Farther out, it must be within MaxRange and
			// in front of or beside the owner.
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
		else if (!_owner.AnimationComponent.IsPlaying(_animationName))
		{
			_isFinished = true;
		}
	}

	protected void OnEnemyHit(CombatActor actor)
	{
		if (actor != null)
		{
			bool isCritical = false;
			int damage = CalculateDamage(out isCritical);
			if (actor.WillTakeDamage(_owner, damage, true, true))
			{
				actor.TakeDamage(_owner, damage, _damageType, isCritical, false, 0f);
				_owner.OnTargetHit();
				StatusEffectManager.GetInstance().AddDebuff(_owner, actor, Debuff.DebuffType.SLOW, 1f, 10f, null, null);
				ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true, actor.chest, true);
			}
		}
	}
}
