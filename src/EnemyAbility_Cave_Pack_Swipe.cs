/*
 * A claw swipe that lands once per activation when the target is within 1 unit, or within MaxRange
 * and in front. It fires after a delay of 11/15 s divided by AbilitySpeed and deals damage
 * directly, with a 50% bonus against rooted targets. Enrage switches the weapon modifier and
 * attack-speed coefficient between a normal set and an enraged set.
 */
using UnityEngine;

public class EnemyAbility_Cave_Pack_Swipe : EnemyAbility_Active
{
	private bool _addedMixingTransform;

	public EnemyAbility_Cave_Pack_Swipe(Enemy owner)
	{
		_owner = owner;
		_abilityStat = AbilStat.DEXTERITY;
		_damageType = DmgType.PHYSICAL;
		_name = "Raptor Claw";
		_description = "Basic melee strike.";
		_triggerDelay = 11f / 15f;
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
		// Above nav speed 5 the clip drives only the character center and its children, so
		// movement keeps the rest. The flag prevents a double add or remove.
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
		int damage = CalculateDamage(out outIsCrit);
		// Rooted targets take half as much again, added before WillTakeDamage so the check sees
		// the larger number. Mathf.RoundToInt rounds .5 to even, so 37 becomes 37 + 18 = 55.
		if (StatusEffectManager.GetInstance().ActorHasDebuff(actor, Debuff.DebuffType.ROOT))
		{
			damage += Mathf.RoundToInt((float)damage * 0.5f);
		}
		if (actor.WillTakeDamage(_owner, damage, showPopup: true, doAccuracyCheck: true))
		{
			actor.TakeDamage(_owner, damage, _damageType, outIsCrit);
			ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
			_owner.OnTargetHit();
			int soundIndex = NGUITools.RandomRange(1, 2);
			AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + soundIndex), 1f, Random.Range(0.85f, 1.15f));
		}
	}

	/// <summary>
	/// True sets the enraged values (1.75 modifier, 1.25 coefficient). False restores exactly the
	/// constructor values, so the toggle can be undone.
	/// </summary>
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
