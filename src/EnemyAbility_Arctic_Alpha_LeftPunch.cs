/*
 * Runs one melee attack for an Enemy. On activation it plays the attack animation and starts a
 * trigger delay scaled by ability speed. Each tick counts the delay down, then makes a single hit
 * check against the owner's target, and later ticks end the ability once the animation is nearly
 * done or has stopped. A landed hit applies damage, spawns an impact effect and may heal the owner
 * for a tenth of its maximum health. _triggered makes the hit check run once per activation, and
 * OnDeactivate clears it for the next use.
 */
using UnityEngine;

public class EnemyAbility_Arctic_Alpha_LeftPunch : EnemyAbility_Active
{

    public EnemyAbility_Arctic_Alpha_LeftPunch(Enemy owner)
    {
        _owner = owner;

        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;
        _name = "Left Punch";
        _description = "Basic melee strike.";
        _triggerDelay = 0.3333333f;
        _cooldown = 0.5f;

        _wpnDmgMod = 1.3f;

        _animationName = "AttackLeft";

        _atkSpdCoeff = 1.0f;

        _triggerParticleReference = "Particles/Arctic_Alpha_Heal";
        _impactParticleReference = "Particles/Arctic_IceDamage";
    }

    public override void Equip()
    {
        base.Equip();

        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        // Cooldown and trigger delay both shrink as AbilitySpeed grows; at AbilitySpeed 1.5 the
        // cooldown is 2 and the delay is 0.3333333/1.5, about 0.222.
        _cooldown = (3f / AbilitySpeed);

        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;

        // Rewinding a clip that is already playing makes the crossfade restart it from the
        // beginning instead of resuming midway.
        if (_owner.AnimationComponent.IsPlaying(_animationName))
        {
            _owner.AnimationComponent[_animationName].time = 0f;
        }
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);

        _currentTriggerDelay = (_triggerDelay / AbilitySpeed);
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
        if (_currentTriggerDelay <= 0)
        {
            if (!_triggered)
            {
                // Set before the target checks, so a missing or out-of-reach target still uses up
                // this activation's single hit attempt.
                _triggered = true;

                //only trigger melee if target is in range
                if (_owner.GetTarget() == null)
                {
                    return;
                }
                float dist = _owner.DistanceToTarget;

                if (dist <= 1f)
                {
                    // if our target is very close, let's just try to hit 'em
                    OnEnemyHit(_owner.GetTarget());
                }
                else
                {
                    if (dist <= _owner.MaxRange)
                    {
                        // A non-negative dot product means the target is not behind the owner,
                        // that is, within 90 degrees either side of its facing.
                        float angle = Vector3.Dot(_owner.transform.forward, _owner.DirectionToTarget);
                        if (angle >= 0.0f)
                        {
                            /*
                             * If the player is within range and is
                             * within the dot product angle of
                             * the owner's transform.forward, then
                             * fire the attack.
                             */
                            OnEnemyHit(_owner.GetTarget());
                        }
                    }
                }
            }
            else
            {
                // Only reached on ticks after the hit check, so the ability ends at least one tick
                // after the hit.
                if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying(_animationName))
                {
                    _isFinished = true;
                }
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
            bool critical = false;
            int damageApplied = CalculateDamage(out critical);
            // Damage, the impact effect and the chance to heal all depend on WillTakeDamage
            // accepting the hit.
            if (actor.WillTakeDamage(_owner, damageApplied, true, true))
            {
                actor.TakeDamage(_owner, damageApplied, _damageType, critical);
                _owner.OnTargetHit();

                ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true);
                if(SoldaTia.RollForSuccess(0.5f)){
                    // For example, MaxHealth 250 gives 25 healed, rounded to the nearest whole
                    // number.
                    int healAmt = Mathf.RoundToInt(_owner.Stats.MaxHealth * 0.1f);
                    _owner.ReceiveHealing(_owner, healAmt);
                    ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.chest.position, Quaternion.identity, true, _owner.chest);
                }
            }
        }
    }
}
