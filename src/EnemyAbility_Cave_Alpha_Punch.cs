/*
 * A melee punch that picks a hand at random and can enrage the owner on a critical hit. OnActivate
 * picks the left or right attack clip and attaches a trail effect to the matching hand. It also
 * restricts both clips to the character center while the owner moves fast, restarts the chosen
 * clip at ability speed, and plays a punch sound with random pitch. ActiveTick makes one
 * range-and-facing hit check after the countdown and ends the ability when the clip stops.
 * OnEnemyHit deals damage with hit sounds, and a critical hit calls an owner enrage method chosen
 * by which hand struck.
 */
using UnityEngine;

public class EnemyAbility_Cave_Alpha_Punch : EnemyAbility_Active
{
	private bool _addedMixingTransform;

	/// <summary>
	/// Records which hand the current activation uses; OnEnemyHit reads it to pick the enrage
	/// reaction.
	/// </summary>
	private bool _isLeftAttack;

	public EnemyAbility_Cave_Alpha_Punch(Enemy owner)
	{
		_owner = owner;
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.PHYSICAL;
		_name = "Punch";
		_description = "Basic melee strike.";
		_triggerDelay = 0.3333333f;
		_cooldown = 0.5f;
		_wpnDmgMod = 1.3f;
		_atkSpdCoeff = 1f;
		_triggerParticleReference = "Particles/Global_Alpha_Trail";
		_impactParticleReference = null;
	}

	public override void OnActivate()
	{
		base.OnActivate();
		// The cooldown is the base 0.5 s divided by speed on each activation; speed 1.25 gives 0.4
		// s.
		_cooldown = 0.5f / AbilitySpeed;
		// The integer Random.Range excludes its upper bound, so side is 0 (right, main hand) or 1
		// (left, off hand) with equal chance.
		int side = Random.Range(0, 2);
		if (side == 0)
		{
			_isLeftAttack = false;
			_animationName = "AttackRight";
			ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.mainHand.position, Quaternion.identity, true, _owner.mainHand, true);
		}
		else if (side == 1)
		{
			_isLeftAttack = true;
			_animationName = "AttackLeft";
			ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.offHand.position, Quaternion.identity, true, _owner.offHand, true);
		}
		// Both clips get the same mixing transform, so whichever side is chosen later plays only
		// on the character center and its children while nav speed exceeds 5.
		if (_owner.NavAgentSpeed > 5f)
		{
			if (!_addedMixingTransform)
			{
				_addedMixingTransform = true;
				_owner.AnimationComponent["AttackLeft"].AddMixingTransform(_owner.characterCenter);
				_owner.AnimationComponent["AttackRight"].AddMixingTransform(_owner.characterCenter);
			}
		}
		else if (_addedMixingTransform)
		{
			_addedMixingTransform = false;
			_owner.AnimationComponent["AttackLeft"].RemoveMixingTransform(_owner.characterCenter);
			_owner.AnimationComponent["AttackRight"].RemoveMixingTransform(_owner.characterCenter);
		}
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		if (_owner.AnimationComponent.IsPlaying(_animationName))
		{
			_owner.AnimationComponent[_animationName].time = 0f;
		}
		else
		{
			_owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME, PlayMode.StopSameLayer);
		}
		_currentTriggerDelay = _triggerDelay / AbilitySpeed;
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Alpha/cave_alpha_sfx_punch"), 1f, Random.Range(0.85f, 1.15f), 0f);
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
		if (!(actor != null))
		{
			return;
		}
		bool isCritical = false;
		int damage = CalculateDamage(out isCritical);
		if (actor.WillTakeDamage(_owner, damage, true, true))
		{
			actor.TakeDamage(_owner, damage, _damageType, isCritical, false, 0f);
			ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
			_owner.OnTargetHit();
			AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bluntHitSound_02"), 1f, 1f, 0f);
			int soundIndex = NGUITools.RandomRange(1, 2);
			AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + soundIndex), 1f, Random.Range(0.85f, 1.15f), 0f);
			// A left-hand critical calls the owner's Enrage and a right-hand one calls EnragePack.
			// Both casts require the owner to be a MeleeEnemy_Cave_Alpha.
			if (isCritical)
			{
				if (_isLeftAttack)
				{
					((MeleeEnemy_Cave_Alpha)_owner).Enrage();
				}
				else
				{
					((MeleeEnemy_Cave_Alpha)_owner).EnragePack();
				}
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
