/*
 * A melee sting with no cooldown. OnActivate restarts the attack clip, rewinding it if it is still
 * playing and crossfading otherwise, and plays the sting sound. ActiveTick waits the speed-scaled
 * trigger delay and resolves one hit by distance and facing. It finishes when the clip passes 90
 * percent or stops. Hits spawn blood, notify the owner and play a random bloody hit sound.
 */
using UnityEngine;

/// <summary>
/// Handles sting melee attack for enemies.
/// </summary>
public class EnemyAbility_Desert_Swarm_Sting : EnemyAbility_Active
{
    #region Public Methods
    public EnemyAbility_Desert_Swarm_Sting(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;
        _name = "Sting";
        _description = "Basic melee strike.";
        _triggerDelay = 0.70f;
        // With zero cooldown, the sting can repeat as soon as the base class allows another
        // activation.
        _cooldown = 0.0f;
        _wpnDmgMod = 1.3f;
        _animationName = "Attack";
        _atkSpdCoeff = 1.0f;
        _triggerParticleReference = null;
        _impactParticleReference = "Particles/JungleSwarm_HitEffect";
    }

    public override void Equip()
    {
        base.Equip();
        // The clip speed is also set at equip time, before any activation.
        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
        if (_owner.AnimationComponent.IsPlaying(_animationName))
        {
            // Rewinding an already playing clip restarts back-to-back stings from frame zero
            // instead of blending the clip into itself.
            _owner.AnimationComponent[_animationName].time = 0.0f;
        }
        else
        {
            _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        }
        // For example, at AbilitySpeed 2 the 0.7 s delay becomes 0.35 s.
        _currentTriggerDelay = _triggerDelay / AbilitySpeed;
        _isFinished = false;

        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Desert/desert_swarm_sfx_spit_01"));
    }
    public override void OnDeactivate()
    {
        base.OnDeactivate();

        _triggered = false;
    }
    public override void ActiveTick(float deltaTime)
    {
        if (_isFinished)
            return;

        if (_currentTriggerDelay <= 0f)
        {

            if (!_triggered)
            {
                _triggered = true;

                // With no target, this returns with _triggered already set. Later ticks then reach
                // the animation check, so the ability still finishes when the clip ends.
                if (_owner.GetTarget() == null)
                {
                    return;
                }

                float distance = _owner.DistanceToTarget;
                // At 1 unit or closer the hit lands whatever the owner's facing.
                if (distance <= 1f)
                {
                    OnEnemyHit(_owner.GetTarget());
                }
                else if (distance <= _owner.MaxRange)
                {
                    // if the enemy was facing the player, then lets do the hit.
                    if (Vector3.Dot(_owner.transform.forward, _owner.DirectionToTarget) >= 0f)
                    {
                        // Beyond 1 unit, the hit lands only up to the owner's MaxRange and only
                        // with the target inside the forward half-plane.
                        OnEnemyHit(_owner.GetTarget());
                    }
                }
            }
            // queue animation done
            else if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying(_animationName))
            {
                // normalizedTime of 0.9 means 90 percent through the clip, whatever its length or
                // speed.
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
        if (actor != null)
        {
            bool isCriticalHit = false;
            // Damage is rolled once per hit with the inherited CalculateDamage.
            int dmg = CalculateDamage(out isCriticalHit);

            if (actor.WillTakeDamage(_owner, dmg, true))
            {
                actor.TakeDamage(_owner, dmg, _damageType, isCriticalHit);

                ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
                _owner.OnTargetHit();

                // Picks the numeric suffix of the bloody hit sound variant.
                int bloodySound = NGUITools.RandomRange(1, 2);
                AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource(
                    "Sounds/Global/all_action_sfx_bloodyHitSound_0" + bloodySound), 1f, Random.Range(0.85f, 1.15f));
            }
        }
    }
    #endregion
}
