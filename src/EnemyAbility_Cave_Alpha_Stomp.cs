/*
 * A ground slam that hits everything in a large sphere in front of the owner. After a speed-scaled
 * countdown, ActiveTick shakes the camera. If there is a target, it also spawns a short-lived
 * sphere trigger 4 units ahead, parented to the owner, along with the slam effect and sound. The
 * trigger calls OnEnemyHit for each object it reports, which damages the actor and knocks it away
 * from the owner. The ability ends when the clip reaches 90% or stops.
 */
using UnityEngine;

public class EnemyAbility_Cave_Alpha_Stomp : EnemyAbility_Active
{
	public EnemyAbility_Cave_Alpha_Stomp(Enemy owner)
	{
		_owner = owner;
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.PHYSICAL;
		_name = "Ground Slam";
		_description = "Basic melee strike.";
		_triggerDelay = 0.3333333f;
		_cooldown = 3f;
		_wpnDmgMod = 1.3f;
		_animationName = "GroundSlam";
		_atkSpdCoeff = 1f;
		_triggerParticleReference = "Particles/Global_Alpha_GroundSlam";
		_impactParticleReference = null;
	}

	public override void Equip()
	{
		base.Equip();
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
	}

	public override void OnActivate()
	{
		base.OnActivate();
		_cooldown = 3f / AbilitySpeed;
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
			// The shake comes before the target check, so it happens even when there is no target.
			CameraManager.GetInstance().ShakeCamera(4, 0.25f, 0.1f);
			if (_owner.GetTarget() == null)
			{
				return;
			}
			Vector3 position = _owner.transform.position + _owner.transform.forward * 4f;
			GameObject trigger = (GameObject)Object.Instantiate(_sphereTrigger, position, Quaternion.identity);
			// Parenting keeps the trigger 4 units ahead of the owner if the owner moves during its
			// brief life.
			trigger.transform.parent = _owner.transform;
			// The trigger lasts 0.2 s divided by speed, so 0.1 s at speed 2.
			trigger.GetComponent<AbilityTrigger>().Activate(OnEnemyHit, null, null, new Vector3(10f, 10f, 10f), new Vector3(10f, 10f, 10f), 0.2f / AbilitySpeed, Constants.ENEMY_ATTACK_LAYER);
			ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, position, Quaternion.identity, true, null, true);
			AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jungle/Alpha/jungle_alpha_sfx_groundSmash_01"), 1f, 1f, 0f);
		}
		else if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying(_animationName))
		{
			_isFinished = true;
		}
	}

	protected void OnEnemyHit(GameObject obj)
	{
		if (!(obj == null))
		{
			CombatActor victim = obj.GetComponent<CombatActor>();
			if (victim != null)
			{
				bool isCritical = false;
				int damage = CalculateDamage(out isCritical);
				if (victim.WillTakeDamage(_owner, damage, true, true))
				{
					victim.TakeDamage(_owner, damage, _damageType, isCritical, false, 0f);
					ParticleManager.GetInstance().SpawnBloodParticle(victim.chest.position);
					_owner.OnTargetHit();
					// The knockback direction runs from the owner to the victim and is normalized,
					// so it does not depend on distance.
					victim.Knockback(Vector3.Normalize(victim.transform.position - _owner.transform.position), 10f, 0.3f, null, true);
				}
			}
		}
	}
}
