/*
 * A tail sweep that damages every object reported by a short-lived sphere trigger around the
 * owner. OnActivate plays the clip and a particle on the off hand, and divides both cooldown and
 * delay by AbilitySpeed. After the delay, ActiveTick spawns the trigger once, and the ability ends
 * when the clip stops.
 */
using UnityEngine;

public class EnemyAbility_Cave_Melee_TailSwipe : EnemyAbility_Active
{
	public EnemyAbility_Cave_Melee_TailSwipe(Enemy owner)
	{
		_owner = owner;
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.PHYSICAL;
		_name = "Tail Swipe";
		_triggerDelay = 0.3333333f;
		_cooldown = 3f;
		_wpnDmgMod = 1.45f;
		// The percentage comes from _wpnDmgMod: 1.45 × 100 formatted with no decimals gives 145.
		_description = "Strikes at Jayne with its tail for " + (_wpnDmgMod * 100f).ToString("N0") + "% weapon damage.";
		_animationName = "TailSwipe";
		_atkSpdCoeff = 1f;
		_triggerParticleReference = "Particles/Global_Melee_TailSwipe";
		_impactParticleReference = null;
	}

	public override void OnActivate()
	{
		base.OnActivate();
		_cooldown = 3f / AbilitySpeed;
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		_owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
		_currentTriggerDelay = _triggerDelay / AbilitySpeed;
		// The particle is parented to the off hand, so it moves with that hand during the clip.
		ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.offHand.position, Quaternion.identity, doAutoRemove: true, _owner.offHand);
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
				GameObject trigger = (GameObject)Object.Instantiate(BaseAbility._sphereTrigger, _owner.transform.position, Quaternion.identity);
				// Parenting the trigger to the owner keeps it centred on the owner if the owner
				// moves. The timing argument shrinks with speed; for example, AbilitySpeed 2 gives
				// 0.1.
				trigger.transform.parent = _owner.transform;
				trigger.GetComponent<AbilityTrigger>().Activate(OnEnemyHit, null, null, new Vector3(12f, 12f, 12f), new Vector3(12f, 12f, 12f), 0.2f / AbilitySpeed, Constants.ENEMY_ATTACK_LAYER);
				AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Melee/cave_melee_sfx_tailWhip"));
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

	protected void OnEnemyHit(GameObject obj)
	{
		// This method has no facing or range test, so each object the trigger reports gets its own
		// damage and crit roll.
		if (!(obj == null))
		{
			CombatActor target = obj.GetComponent<CombatActor>();
			if (target != null)
			{
				bool outIsCrit = false;
				int damage = CalculateDamage(out outIsCrit);
				if (target.WillTakeDamage(_owner, damage, showPopup: true, doAccuracyCheck: true))
				{
					target.TakeDamage(_owner, damage, _damageType, outIsCrit);
					ParticleManager.GetInstance().SpawnBloodParticle(target.chest.position);
					_owner.OnTargetHit();
					int soundIndex = NGUITools.RandomRange(1, 2);
					AudioManager.GetInstance().PlaySound(target.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + soundIndex), 1f, Random.Range(0.85f, 1.15f));
				}
			}
		}
	}
}
