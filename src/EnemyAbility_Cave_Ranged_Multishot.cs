/*
 * Throws three spears at once, one straight at the target's chest and two angled to either side,
 * each slowing the target it hits. OnActivate plays the clip at AbilitySpeed but divides the
 * trigger delay by the owner's AttackSpeed. It also starts a coroutine that plays the throw sound
 * after that same delay. ActiveTick launches the volley once and ends the ability when the clip
 * stops.
 */
using System.Collections;
using UnityEngine;

public class EnemyAbility_Cave_Ranged_Multishot : EnemyAbility_Active
{
	private const int PROJECTILE_SPEED = 24;

	public EnemyAbility_Cave_Ranged_Multishot(Enemy owner)
	{
		_owner = owner;
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.PHYSICAL;
		_name = "Throw Spear";
		_description = "Basic ranged attack.";
		_triggerDelay = 1.266666f;
		_cooldown = 3f * 1.5f;
		_wpnDmgMod = 1.5f;
		_animationName = "Attack";
		_atkSpdCoeff = 1f;
		_triggerParticleReference = "Particles/CaveRanged_Multishot";
		_impactParticleReference = "Particles/Global_Ranged_SpearImpact";
	}

	public override void OnActivate()
	{
		base.OnActivate();
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		_owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
		// For example, AttackSpeed 2 gives 1.266666 / 2 ≈ 0.633 s, and the sound coroutine waits
		// the same time, so the sound lines up with the throw.
		_currentTriggerDelay = _triggerDelay / _owner.Stats.AttackSpeed;
		ManagedCoroutine.Create(DelayedSFX(_currentTriggerDelay));
		_isFinished = false;
	}

	private IEnumerator DelayedSFX(float delay)
	{
		yield return new WaitForSeconds(delay);
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Ranged/cave_ranged_sfx_spearThrow"));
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
				// Without a target the volley is skipped and the ability ends.
				var target = _owner.GetTarget();
				if (target == null)
				{
					_isFinished = true;
					return;
				}
				Vector3 direction = Vector3.Normalize(target.chest.position - _owner.mainHand.position);
				// Cross(up, direction) is the horizontal right-hand side of the aim, e.g. (1, 0,
				// 0) when aiming along +z. If the target is straight above or below, it is zero
				// and all three spears share one path.
				Vector3 side = Vector3.Cross(Vector3.up, direction);
				ProjectileManager.LaunchProjectile(_triggerParticleReference, _owner.mainHand.position, Quaternion.LookRotation(direction), direction, PROJECTILE_SPEED, OnProjectileCollide, legacyParticles: false, Constants.ENEMY_ATTACK_LAYER, isPenetratingShot: false, Constants.MAX_PROJECTILE_DISTANCE);
				// Subtracting side leans this spear left, and the next line leans its spear right.
				// For direction (0, 0, 1) they aim along (-0.2, 0, 1.2) and (0.2, 0, 1.2), about
				// 9.5° off the centre spear.
				ProjectileManager.LaunchProjectile(_triggerParticleReference, _owner.mainHand.position, Quaternion.LookRotation(direction + (direction - side) * 0.2f), direction + (direction - side) * 0.2f, PROJECTILE_SPEED, OnProjectileCollide, legacyParticles: false, Constants.ENEMY_ATTACK_LAYER, isPenetratingShot: false, Constants.MAX_PROJECTILE_DISTANCE);
				ProjectileManager.LaunchProjectile(_triggerParticleReference, _owner.mainHand.position, Quaternion.LookRotation(direction + (direction + side) * 0.2f), direction + (direction + side) * 0.2f, PROJECTILE_SPEED, OnProjectileCollide, legacyParticles: false, Constants.ENEMY_ATTACK_LAYER, isPenetratingShot: false, Constants.MAX_PROJECTILE_DISTANCE);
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

	protected void OnProjectileCollide(GameObject obj)
	{
		CombatActor target = obj.GetComponent<CombatActor>();
		if (!(target != null))
		{
			return;
		}
		bool outIsCrit = false;
		// Each spear that connects rolls its own damage and crit and adds its own SLOW debuff.
		int damage = CalculateDamage(out outIsCrit);
		if (target.WillTakeDamage(_owner, damage, showPopup: true, doAccuracyCheck: true))
		{
			target.TakeDamage(_owner, damage, _damageType, outIsCrit);
			ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, target.chest.position, Quaternion.identity, doAutoRemove: true);
			_owner.OnTargetHit();
			StatusEffectManager.GetInstance().AddDebuff(target, Debuff.DebuffType.SLOW);
		}
	}
}
