/*
 * Runs one enemy punch. OnActivate starts the clip and arms the trigger countdown. ActiveTick then
 * runs each frame to count it down, resolve a single hit and wait for the clip to end, and
 * OnDeactivate re-arms the swing. _triggered and _isFinished carry this state between calls, so
 * each activation needs a matching deactivation before the next one. A landed hit may also freeze
 * the target.
 */
using UnityEngine;

public class EnemyAbility_Arctic_Alpha_RightPunch : EnemyAbility_Active
{
    public EnemyAbility_Arctic_Alpha_RightPunch(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;
        _name = "Right Punch";
        _description = "Basic melee strike.";
        _triggerDelay = 0.333333335f;
        _cooldown = 0.5f;
        _wpnDmgMod = 1.3f;
        _animationName = "AttackRight";
        _atkSpdCoeff = 1f;
        _triggerParticleReference = null;
        _impactParticleReference = "Particles/Arctic_IceDamage";
    }

    //====================================================================================================================//

    public override void Equip()
    {
        base.Equip();
        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
    }

    //====================================================================================================================//

    public override void OnActivate()
    {
        base.OnActivate();

        // Overrides the constructor's 0.5 on every activation. For example, AbilitySpeed 1.5 gives
        // a 3 / 1.5 = 2 second cooldown, and the trigger delay below becomes 0.333 / 1.5 ≈ 0.22
        // seconds.
        _cooldown = 3f / AbilitySpeed;
        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;

        // Rewinds a clip that is still playing, so a back-to-back punch starts from its first
        // frame instead of resuming mid-swing.
        if (_owner.AnimationComponent.IsPlaying(_animationName))
        {
            _owner.AnimationComponent[_animationName].time =0;
        }
		
		_owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        _currentTriggerDelay = _triggerDelay / AbilitySpeed;
        _isFinished = false;
    }

    //====================================================================================================================//

    public override void OnDeactivate()
    {
        base.OnDeactivate();

        _triggered = false;
    }

    //====================================================================================================================//

    public override void ActiveTick(float deltaTime)
    {
        if (_isFinished == true)
            return;

        // The tick that takes the delay to zero or below only subtracts; the hit is resolved on
        // the following tick.
        if (_currentTriggerDelay <= 0f)
        {
            if (_triggered == false)
            {
                // Set before the target check, so a swing with no target is still spent and later
                // ticks only wait for the clip.
                _triggered = true;

                if (_owner.GetTarget() == null)
                    return;

                float distToTarget = _owner.DistanceToTarget;

                // Within 1 unit the punch always lands. Up to MaxRange it lands only when the dot
                // with forward is not negative, meaning the target is not behind the enemy.
                if (distToTarget <= 1f)
                {
                    OnEnemyHit(_owner.GetTarget());
                }
                else if (distToTarget <= _owner.MaxRange)
                {
                    float normalDot = Vector3.Dot(_owner.transform.forward, _owner.DirectionToTarget);
                    if (normalDot >= 0f)
                    {
                        OnEnemyHit(_owner.GetTarget());
                    }
                }
            }
            else
            {
                 // Finishes once the clip is 90% through or has stopped, whichever happens first.
                 if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || _owner.AnimationComponent.IsPlaying(_animationName) == false)
                {
                    _isFinished=true;
                }
            }
        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }
    }

    //====================================================================================================================//

    protected void OnEnemyHit(CombatActor actor)
    {
        if (actor != null)
        {
            bool crit = false;
            int dmgAmount = CalculateDamage(out crit);

            // Damage is rolled before WillTakeDamage, so a refused hit still uses the roll but
            // applies no damage, effect or freeze.
            if (actor.WillTakeDamage(_owner, dmgAmount, true))
            {
                actor.TakeDamage(_owner, dmgAmount, _damageType, crit);
                _owner.OnTargetHit();
            ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true, null);
                if (SoldaTia.RollForSuccess(0.5f))
                {
                    StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.FROZEN, 1f);
                }
            }
        }
    }
}
