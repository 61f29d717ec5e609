/*
 * A ranged spit. OnActivate scales animation speed, cooldown and trigger delay by AbilitySpeed. It
 * also limits the attack clip to the chest when the enemy moves fast, and starts a coroutine that
 * plays the spit sound after the scaled delay. ActiveTick launches one projectile from just ahead
 * of the head toward the target's chest, then finishes once the animation stops. OnProjectileHit
 * applies damage and spawns the poison effect on each CombatActor the projectile reports.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Handles poison spit ranged attack for enemies.
/// </summary>
public class EnemyAbility_Desert_Ranged_PoisonSpit : EnemyAbility_Active
{
    #region Private Variables
    /// <summary>
    /// Records whether the chest mixing transform is attached, so Add and Remove are each called
    /// only when that state changes.
    /// </summary>
    private bool _addedMixingTransform;
    #endregion
    #region Public Methods
    public EnemyAbility_Desert_Ranged_PoisonSpit(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;
        _name = "Poison Spit";
        _description = "Basic ranged attack.";
        _triggerDelay = 0.8f;
        _cooldown = 0.5f;
        _wpnDmgMod = 1.5f;
        _animationName = "Attack";
        _atkSpdCoeff = 1.0f;
        _triggerParticleReference = "Particles/DesertRanged_PoisonSpit";
        _impactParticleReference = "Particles/PoisonDmgEffect";
    }
    public override void Equip()
    {
        base.Equip();
    }
    public override void OnActivate()
    {
        base.OnActivate();

        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
        // The cooldown becomes 0.5 divided by speed on every activation. For example, at speed 2
        // it is 0.25 s.
        _cooldown = (0.5f / AbilitySpeed);
        // Above a nav speed of 5, the attack clip is limited to the chest and its children, so the
        // rest of the body keeps its movement animation.
        if (_owner.NavAgentSpeed > 5)
        {
            if (!_addedMixingTransform)
            {
                _owner.AnimationComponent[_animationName].AddMixingTransform(_owner.chest);
                _addedMixingTransform = true;
            }
        }
        else
        {
            // At lower speeds the mixing transform is removed, so the clip drives the whole body
            // again.
            if (_addedMixingTransform)
            {
                _owner.AnimationComponent[_animationName].RemoveMixingTransform(_owner.chest);
                _addedMixingTransform = false;
            }
        }
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        // For example, at speed 2 the 0.8 s delay becomes 0.4 s.
        _currentTriggerDelay = _triggerDelay / AbilitySpeed;

        // The sound coroutine waits the same scaled delay, so the spit sound lines up with the
        // projectile launch.
        ManagedCoroutine.Create(DelayedSFX(_currentTriggerDelay));
        _isFinished = false;
    }

    IEnumerator DelayedSFX(float delay)
    {
        yield return new WaitForSeconds(delay);

        // The sound is played at the player's transform.
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Desert/desert_ranged_sfx_spit"));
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
                // The flag is set even without a target, so at most one projectile is launched per
                // activation.
                _triggered = true;
                // The projectile starts one unit ahead of the head and travels at speed 24. Both
                // its orientation and its direction run from the head to the target's chest.
                if (_owner.GetTarget() != null)
                    ProjectileManager.LaunchProjectile(_triggerParticleReference, _owner.head.position + _owner.transform.forward * 1f, Quaternion.LookRotation(Vector3.Normalize(_owner.GetTarget().chest.position - _owner.head.position)),
                        Vector3.Normalize(_owner.GetTarget().chest.position - _owner.head.position), 24f, OnProjectileHit, false, Constants.ENEMY_ATTACK_LAYER);
            }
            // queue animation done
            else if (!_owner.AnimationComponent.IsPlaying(_animationName))
            {
                // The ability finishes only after the clip stops, even when nothing was launched.
                _isFinished = true;
            }
        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }
    }

    protected void OnProjectileHit(GameObject obj)
    {
        // Damage applies only when the reported object carries a CombatActor.
        CombatActor actor = obj.GetComponent<CombatActor>();

        if (actor != null)
        {
            bool isCriticalHit = false;
            // Damage is rolled at impact time.
            int dmg = CalculateDamage(out isCriticalHit);

            if (actor.WillTakeDamage(_owner, dmg, true))
            {
                actor.TakeDamage(_owner, dmg, _damageType, isCriticalHit);
                
                ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity);
                _owner.OnTargetHit();
            }
        }
    }
    #endregion
}
