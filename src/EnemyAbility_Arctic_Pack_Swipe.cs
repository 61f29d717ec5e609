/*
 * A single melee claw swipe with no cooldown. OnActivate starts or rewinds the attack clip at
 * ability speed, sets the speed-scaled trigger countdown and plays the swipe sound. ActiveTick
 * counts down, makes one hit check when the countdown expires, and ends the ability once the clip
 * reaches 90% or stops. A landed hit deals damage, which is doubled against debuffed actors, and
 * may apply a slow. Enrage switches the damage and speed coefficients between an enraged and a
 * normal setting.
 */
using UnityEngine;

public class EnemyAbility_Arctic_Pack_Swipe : EnemyAbility_Active
{
	public EnemyAbility_Arctic_Pack_Swipe(Enemy owner)
	{
		_owner = owner;
		_abilityStat = AbilStat.DEXTERITY;
		_damageType = DmgType.PHYSICAL;
		_name = "Swipe";
		_description = "Basic melee strike.";
		_triggerDelay = 0.73333335f;
		_cooldown = 0f;
		_wpnDmgMod = 1.3f;
		_animationName = "Attack";
		_atkSpdCoeff = 1f;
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
		_currentTriggerDelay = _triggerDelay / AbilitySpeed;
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Pack/cave_pack_sfx_clawSwipe"), 1f, 1f, 0f);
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
			// Without a target no hit is attempted, but _triggered stays set, so the ability
			// finishes with its animation.
			if (_owner.GetTarget() == null)
			{
				return;
			}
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
				// Beyond 1 unit, a hit needs a non-negative dot product, meaning the target lies
				// in front of or beside the owner.
				float dot = Vector3.Dot(_owner.transform.forward, _owner.DirectionToTarget);
				if (dot >= 0f)
				{
					OnEnemyHit(_owner.GetTarget());
				}
			}
		}
		else if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying(_animationName))
		{
			_isFinished = true;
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
		if (StatusEffectManager.GetInstance().ActorHasDebuff(actor, Debuff.DebuffType.ROOT, Debuff.DebuffType.FROZEN, Debuff.DebuffType.SLOW, Debuff.DebuffType.STUN))
		{
			damage *= 2;
		}
		if (actor.WillTakeDamage(_owner, damage, true, true))
		{
			actor.TakeDamage(_owner, damage, _damageType, isCritical, false, 0f);
			ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
			_owner.OnTargetHit();
			// Only a landed hit can slow, and only when RollForSuccess(0.25f) succeeds.
			if (SoldaTia.RollForSuccess(0.25f))
			{
				StatusEffectManager.GetInstance().AddDebuff(_owner, actor, Debuff.DebuffType.SLOW, 1f, 50f, null, null);
			}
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
