/*
 * A melee bite that lands at most once per activation, decided by distance and facing after a
 * delay scaled by AbilitySpeed. OnActivate restarts the clip, masks it to the chest when the owner
 * moves fast, and plays one of two bite sounds. ActiveTick then checks range once and ends the
 * ability when the clip is 90% through or stops.
 */
using UnityEngine;

public class EnemyAbility_Cave_Melee_Bite : EnemyAbility_Active
{
	private bool _addedMixingTransform;

	public EnemyAbility_Cave_Melee_Bite(Enemy owner)
	{
		_owner = owner;
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.PHYSICAL;
		_name = "Attack";
		_description = "Basic melee strike.";
		_triggerDelay = 0.3333333f;
		_cooldown = 0.5f;
		_wpnDmgMod = 1.3f;
		_animationName = "Attack";
		_atkSpdCoeff = 1f;
		_triggerParticleReference = null;
		_impactParticleReference = null;
	}

	public override void OnActivate()
	{
		base.OnActivate();
		// The cooldown shrinks with speed: AbilitySpeed 2 gives 0.25 s.
		_cooldown = 0.5f / AbilitySpeed;
		// Above nav speed 5 the clip drives only the chest transform and its children, leaving the
		// lower body to the movement animation. The flag stops the transform from being added or
		// removed twice.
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
		// Rewinding to 0 makes a repeat bite start from its first frame instead of continuing the
		// previous play.
		_owner.AnimationComponent[_animationName].time = 0f;
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		_owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
		if (SoldaTia.RollForSuccess(0.5f))
		{
			AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Melee/cave_melee_sfx_bite01"));
		}
		else
		{
			AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Melee/cave_melee_sfx_bite02"));
		}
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
		if (_currentTriggerDelay <= 0f)
		{
			if (!_triggered)
			{
				// _triggered is set before the target check, so a bite with no target, or with the
				// target out of reach, misses. Later ticks then only wait for the clip to end.
				_triggered = true;
				if (_owner.GetTarget() == null)
				{
					return;
				}
				float distanceToTarget = _owner.DistanceToTarget;
				// Within 1 unit the bite always lands. Up to 6 units it lands only if the target
				// is in the front half; a target exactly to the side gives a dot of 0 and is still
				// hit.
				if (distanceToTarget <= 1f)
				{
					OnEnemyHit(_owner.GetTarget());
					return;
				}
				if (distanceToTarget <= 6f)
				{
					float facing = Vector3.Dot(_owner.transform.forward, _owner.DirectionToTarget);
					if (facing >= 0f)
					{
						OnEnemyHit(_owner.GetTarget());
						return;
					}
				}
			}
			else if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying(_animationName))
			{
				_isFinished = true;
			}
		}
		else
		{
			_currentTriggerDelay -= deltaTime;
		}
	}

	protected void OnEnemyHit(CombatActor actor)
	{
		if (!(actor != null))
		{
			return;
		}
		bool outIsCrit = false;
		int damage = CalculateDamage(out outIsCrit);
		if (actor.WillTakeDamage(_owner, damage, showPopup: true, doAccuracyCheck: true))
		{
			actor.TakeDamage(_owner, damage, _damageType, outIsCrit);
			ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
			_owner.OnTargetHit();
			int soundIndex = NGUITools.RandomRange(1, 2);
			AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + soundIndex), 1f, Random.Range(0.85f, 1.15f));
		}
	}
}
