/*
 * Fires a volley of homing projectiles, one from each orb point on the owner, after a trigger
 * delay scaled by AbilitySpeed. ActiveTick starts OrbRoutine once the delay runs out. The routine
 * plays the cast animation, waits 0.2 s, then launches toward the target's chest, and each
 * projectile that connects deals damage through OnProjectileCollide. OnDeactivate kills a routine
 * that is still waiting, so no volley leaves after the ability ends.
 */
using System.Collections;
using UnityEngine;

public class EnemyAbility_Cave_Magic_Orb : EnemyAbility_Active
{
	private ManagedCoroutine _orbRoutine;

	public EnemyAbility_Cave_Magic_Orb(Enemy owner)
	{
		_owner = owner;
		_abilityStat = AbilStat.INTELLIGENCE;
		_damageType = DmgType.MAGICAL;
		_name = "Orb";
		_description = "Basic ranged attack.";
		_triggerDelay = 0.3333333f;
		_cooldown = 2f;
		_wpnDmgMod = 0.5f;
		_animationName = "Projectile";
		_atkSpdCoeff = 1f;
		_triggerParticleReference = "Particles/CaveMagic_Orb";
		_impactParticleReference = "Particles/CaveMagic_Orb_Impact";
	}

	public override void OnActivate()
	{
		base.OnActivate();
		// For example, AbilitySpeed 1.5 turns the 0.333 s delay into 0.222 s.
		_currentTriggerDelay = _triggerDelay / AbilitySpeed;
		_isFinished = false;
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();
		_triggered = false;
		if (_orbRoutine != null)
		{
			_orbRoutine.Kill();
			_orbRoutine = null;
		}
	}

	public override void ActiveTick(float deltaTime)
	{
		if (_currentTriggerDelay <= 0f)
		{
			if (!_triggered)
			{
				_triggered = true;
				AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Magic/cave_magic_sfx_attackOrbFire_01"));
				_orbRoutine = ManagedCoroutine.Create(OrbRoutine());
			}
		}
		else
		{
			_currentTriggerDelay -= deltaTime;
		}
	}

	private IEnumerator OrbRoutine()
	{
		// The animation starts only here, after the trigger delay, with its playback speed matched
		// to AbilitySpeed.
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		_owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
		yield return new WaitForSeconds(0.2f);
		if (_owner.GetTarget() == null)
		{
			_isFinished = true;
			yield break;
		}
		// The owner must be a RangedEnemy_Cave_Magic, or this cast throws. An empty orbPoints
		// array launches nothing but still finishes the ability.
		int points = ((RangedEnemy_Cave_Magic)_owner).orbPoints.Length;
		for (int i = 0; i < points; i++)
		{
			ProjectileManager.LaunchHomingProjectile(_owner.GetTarget().chest, 1f, ((RangedEnemy_Cave_Magic)_owner).orbPoints[i].position, Quaternion.identity, _triggerParticleReference, Vector3.Normalize(_owner.GetTarget().transform.position - ((RangedEnemy_Cave_Magic)_owner).orbPoints[i].transform.position), 12f, OnProjectileCollide, legacyParticles: false, Constants.ENEMY_ATTACK_LAYER);
		}
		_isFinished = true;
	}

	protected void OnProjectileCollide(GameObject obj)
	{
		CombatActor target = obj.GetComponent<CombatActor>();
		if (!(target != null))
		{
			return;
		}
		bool outIsCrit = false;
		// Damage and crit are rolled per projectile, so hits from one volley can differ.
		int damage = CalculateDamage(out outIsCrit);
		if (target.WillTakeDamage(_owner, damage, showPopup: true, doAccuracyCheck: true))
		{
			target.TakeDamage(_owner, damage, _damageType, outIsCrit);
			ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, target.chest.position, Quaternion.identity, doAutoRemove: true);
			_owner.OnTargetHit();
		}
	}
}
