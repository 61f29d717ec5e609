/*
 * A frenzy claw that applies a BLEED debuff on a hit instead of dealing damage directly.
 * OnActivate plays the clip, masking it to the character center while the owner moves fast, and
 * plays the swipe sound immediately. After a delay of 11/15 s divided by AbilitySpeed, ActiveTick
 * checks range and facing once against MaxRange. OnDotHit is a separate public entry that deals
 * non-critical damage with blood and sound, without calling OnTargetHit.
 */
using UnityEngine;

public class EnemyAbility_Cave_Pack_Shred : EnemyAbility_Active
{
	private bool _addedMixingTransform;

	public EnemyAbility_Cave_Pack_Shred(Enemy owner)
	{
		_owner = owner;
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.PHYSICAL;
		_name = "Raptor Claw";
		_description = "Basic melee strike.";
		_triggerDelay = 11f / 15f;
		_cooldown = 3f;
		_wpnDmgMod = 1.3f;
		_animationName = "Frenzy";
		_atkSpdCoeff = 1f;
		_triggerParticleReference = null;
		_impactParticleReference = null;
	}

	public override void OnActivate()
	{
		base.OnActivate();
		if (_owner.NavAgentSpeed > 5f)
		{
			if (!_addedMixingTransform)
			{
				_addedMixingTransform = true;
				_owner.AnimationComponent[_animationName].AddMixingTransform(_owner.characterCenter);
			}
		}
		else if (_addedMixingTransform)
		{
			_addedMixingTransform = false;
			_owner.AnimationComponent[_animationName].RemoveMixingTransform(_owner.characterCenter);
		}
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		_owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
		// For example, AbilitySpeed 1.1 turns the 0.733 s delay into about 0.667 s. The 3 s
		// cooldown is not scaled.
		_currentTriggerDelay = _triggerDelay / AbilitySpeed;
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Pack/cave_pack_sfx_clawSwipe"));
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
				_triggered = true;
				if (_owner.GetTarget() == null)
				{
					return;
				}
				float distanceToTarget = _owner.DistanceToTarget;
				// Within 1 unit the claw always lands. Beyond that, the target must be within
				// MaxRange and in the owner's front half.
				if (distanceToTarget <= 1f)
				{
					OnEnemyHit(_owner.GetTarget());
					return;
				}
				if (distanceToTarget <= _owner.MaxRange)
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
		// Here the rolled damage only decides the WillTakeDamage check; the hit itself is the
		// BLEED debuff.
		int damage = CalculateDamage(out outIsCrit);
		if (actor.WillTakeDamage(_owner, damage, showPopup: true, doAccuracyCheck: true))
		{
			// The last argument grows with Strength: Strength 150 gives 2 + 1.5 = 3.5.
			StatusEffectManager.GetInstance().AddDebuff(_owner, actor, Debuff.DebuffType.BLEED, 10f, 2f + _owner.Stats.Strength / 100f);
			ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
			_owner.OnTargetHit();
			AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_weaponContact_01"), 2f);
		}
	}

	public void OnDotHit(CombatActor actor)
	{
		if (!(actor != null))
		{
			return;
		}
		// The damage comes from CalculateDamage_NoCrit and is passed to TakeDamage without a crit
		// flag.
		int damage = CalculateDamage_NoCrit();
		if (actor.WillTakeDamage(_owner, damage, showPopup: true, doAccuracyCheck: true))
		{
			actor.TakeDamage(_owner, damage, _damageType);
			ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
			int soundIndex = NGUITools.RandomRange(1, 2);
			AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + soundIndex), 1f, Random.Range(0.85f, 1.15f));
		}
	}
}
