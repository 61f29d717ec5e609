/*
 * Fires a homing slow projectile at the target. Activation plays the cast animation and sound and
 * scales the cooldown and trigger delay by AbilitySpeed. ActiveTick launches the projectile once
 * when the delay expires, and OnProjectileHit applies damage, a slow debuff and a hit particle.
 * The ability finishes once its animation reaches 90% or stops.
 */
using UnityEngine;

public class EnemyAbility_Wizardactyl_Slow : EnemyAbility_Active
{
	public EnemyAbility_Wizardactyl_Slow(Enemy owner) : base()
	{
		this._owner = owner;
		this._abilityStat = AbilStat.INTELLIGENCE;
		this._damageType = DmgType.MAGICAL;
		this._name = "Slow";
		this._description = "Basic ranged attack.";
		this._triggerDelay = 0.3333333f;
		this._cooldown = 0.5f;
		this._wpnDmgMod = 1.1f;
		this._animationName = "Slow";
		this._atkSpdCoeff = 1f;
		this._triggerParticleReference = "Particles/JungleMagic_Slow";
	    this._impactParticleReference = "Particles/JungleMagic_Slow_HitEffect";
	}

	public override void OnActivate()
	{
		base.OnActivate();

		_cooldown = 0.5f / AbilitySpeed;

		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		// The clip is always crossfaded, with no rewind when it is already playing.
		_owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
	    _currentTriggerDelay = _triggerDelay / AbilitySpeed;

	    AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jungle/Magic/jungle_magic_sfx_lightningBall"), 0.6f);
		_isFinished = false;
	}
	public override void OnDeactivate()
	{
		base.OnDeactivate();
		_triggered = false;
	}

	public override void ActiveTick(float deltaTime)
	{
		// There is no early return on _isFinished here, so after finishing, each tick keeps
		// re-testing the animation and setting the flag again.
		if (_currentTriggerDelay <= 0)
        {
            if (!_triggered)
            {
                _triggered = true;
                // Skipped if no target exists; the projectile starts 1.5 units in front of the
                // owner's chest.
                if (_owner.GetTarget() != null)
                    ProjectileManager.LaunchHomingProjectile(_owner.GetTarget().chest, 0.7f, _owner.chest.position + (_owner.transform.forward * 1.5f)
						, Quaternion.identity, _triggerParticleReference, _owner.transform.forward, 14, OnProjectileHit);
			}
			else
			{
				if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying(_animationName)) { _isFinished = true; }
			}
		}
		else
		{
			_currentTriggerDelay -= deltaTime;
		}
	}

	protected void OnProjectileHit(GameObject obj)
    {
        CombatActor actor = obj.GetComponent<CombatActor>();
        if (actor != null)
        {
            bool isCrit;
            int dmg = CalculateDamage(out isCrit);

            // Damage is rolled before WillTakeDamage sees it, and the debuff and hit particle
            // follow only an accepted hit.
            if (actor.WillTakeDamage(_owner, dmg, true, true))
            {
                actor.TakeDamage(_owner, dmg, _damageType, isCrit);

                StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.SLOW);
                _owner.OnTargetHit();
                
                ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity);
            }
        }
    }
}
