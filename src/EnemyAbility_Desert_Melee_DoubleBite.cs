/*
 * A melee bite that plays its attack animation twice, with one hit attempt per play. ActiveTick
 * first counts down the trigger delay, then resolves a single hit. After that it waits for the
 * animation to near its end. At the first completion it rewinds the animation, resets the delay
 * and clears the trigger flag. At the second completion it finishes. A hit always lands within 1
 * unit. Between 1 and 6 units it lands only when the target is in front of the owner.
 */
using UnityEngine;

/// <summary>
/// Handles double bite melee attack for enemies.
/// </summary>
public class EnemyAbility_Desert_Melee_DoubleBite : EnemyAbility_Active
{
    #region Private Variables
    private bool _addedMixingTransform;
    /// <summary>
    /// Set when the first bite's cycle has restarted the animation, so the next completion finishes
    /// the ability instead of repeating. OnActivate clears it.
    /// </summary>
    private bool _firstHit;
    #endregion
    #region Public Methods
    public EnemyAbility_Desert_Melee_DoubleBite(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;
        _name = "Attack";
        _description = "Basic melee strike.";
        _triggerDelay = 0.333333333333333f;
        _cooldown = 3f;
        _wpnDmgMod = 1.0f;
        _animationName = "Attack";
        _atkSpdCoeff = 2.5f;
        _triggerParticleReference = null;
        _impactParticleReference = null;
    }
    public override void OnActivate()
    {
        base.OnActivate();
        _firstHit = false;
        // Rewinding before the crossfade makes each activation start the clip from frame zero.
        _owner.AnimationComponent[_animationName].time = 0.0f;
        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        // The delay is scaled by speed. For example, at AbilitySpeed 2 the 0.333 s delay becomes
        // about 0.167 s.
        _currentTriggerDelay = _triggerDelay / AbilitySpeed;
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Melee/cave_melee_sfx_bite02"));
        _isFinished = false;
    }
    public override void OnDeactivate()
    {
        base.OnDeactivate();
        _triggered = false;
    }

    public override void IdleTick(float deltaTime)
    {
        base.IdleTick(deltaTime);
    }

    public override void ActiveTick(float deltaTime)
    {
        if (_isFinished)
            return;

        if (_currentTriggerDelay <= 0f)
        {
            if (!_triggered)
            {
                // The flag is set before the target check, so each bite resolves at most once per
                // cycle.
                _triggered = true;

                AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Melee/cave_melee_sfx_bite02"));

                // If the target is gone when the bite lands, the ability ends at once and skips
                // the second bite.
                if (_owner.GetTarget() == null)
                {
                    _isFinished = true;
                    return;
                }

                float distance = _owner.DistanceToTarget;
                if (distance <= 1f)
                {
                    // At 1 unit or closer the hit lands whatever the owner's facing.
                    OnEnemyHit(_owner.GetTarget());
                }
                else if (distance <= 6f)
                {
                    // if the enemy was facing the player, then lets do the hit.
                    if (Vector3.Dot(_owner.transform.forward, _owner.DirectionToTarget) >= 0f)
                    {
                        // A dot product of zero or more means the target is within 90 degrees of
                        // the owner's forward direction.
                        OnEnemyHit(_owner.GetTarget());
                    }
                }
            }
            // queue animation done
            else if (_owner.AnimationComponent[_animationName].time >= 0.89f || !_owner.AnimationComponent.IsPlaying(_animationName))
            {
                // Reached when the clip time passes 0.89 s (an absolute time, not a normalized
                // one) or the clip has stopped playing.
                if (!_firstHit)
                {
                    _owner.AnimationComponent[_animationName].time = 0.0f;
                    _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
                    // The same speed-scaled delay as OnActivate applies, so the second bite lands
                    // after the same wait as the first.
                    _currentTriggerDelay = _triggerDelay / AbilitySpeed;
                    _triggered = false;
                    _firstHit = true;
                }
                else
                {
                    // The second completion ends the ability. OnDeactivate then clears _triggered
                    // for the next activation.
                    _isFinished = true;
                }
            }
        }
        else
        {
            // The countdown uses frame time. Any overshoot below zero is ignored, because the
            // branch only tests for zero or less.
            _currentTriggerDelay -= deltaTime;
        }
    }

    private void OnEnemyHit(CombatActor actor)
    {
        if (actor != null)
        {
            bool isCriticalHit = false;
            // Damage and the critical flag are rolled by the inherited CalculateDamage when the
            // hit is resolved.
            int dmg = CalculateDamage(out isCriticalHit);

            // Nothing is applied unless the target agrees it will take this damage. That includes
            // the blood effect, the owner notification and the sound.
            if (actor.WillTakeDamage(_owner, dmg, true))
            {
                actor.TakeDamage(_owner, dmg, _damageType, isCriticalHit);

                ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
                _owner.OnTargetHit();

                // Picks the numeric suffix of the bloody hit sound variant.
                int bloodySound = NGUITools.RandomRange(1, 2);
                AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource(
                    "Sounds/Global/all_action_sfx_bloodyHitSound_0" + bloodySound),1f, UnityEngine.Random.Range(0.85f, 1.15f));
            }
        }
    }
    #endregion
}
