/*
 * Performs the boss's tusk toss. After the scaled trigger delay, a single hit check runs against
 * the current target, and the ability ends when the clip nears its end or stops. A landed hit
 * deals damage and knocks the target along the boss's forward direction. It also passes
 * OnKnockbackFinished to Knockback, which stuns the actor it is handed.
 */
using UnityEngine;

public class EnemyAbility_Arctic_Boss_TuskSwipe : EnemyAbility_Active
{
    public EnemyAbility_Arctic_Boss_TuskSwipe(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;
        _name = "Tusk Toss";
        _description = "Basic melee strike.";
        _triggerDelay = 0.28f;
        _cooldown = 4f;
        _wpnDmgMod = 1.2f;
        _animationName = "TuskToss";
        _atkSpdCoeff = 1f;
        _triggerParticleReference = null;
        _impactParticleReference = null;
    }

    //====================================================================================================================//

    public override void OnActivate()
    {
        base.OnActivate();
        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        // For example, AbilitySpeed 2 gives 0.28 / 2 = 0.14 seconds before the hit check.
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

        if (_currentTriggerDelay <= 0f)
        {
            if (_triggered == false)
            {
                // Set even when there is no target, so the swing is spent and the remaining ticks
                // only wait for the clip.
                _triggered = true;

                if (_owner.GetTarget() == null)
                    return;

                float distToTarget = _owner.DistanceToTarget;

                // Within 3 units the hit always lands; from 3 to 8 units only if the target is not
                // behind the boss.
                if (distToTarget <= 3f)
                {
                    OnEnemyHit(_owner.GetTarget());
                }
                else if (distToTarget <= 8f)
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

            if (actor.WillTakeDamage(_owner, dmgAmount, true))
            {
                actor.TakeDamage(_owner, dmgAmount, _damageType, crit);
				_owner.OnTargetHit();
				
                // The stun is not applied here; it is left to OnKnockbackFinished, which is passed
                // to Knockback as its callback.
                actor.Knockback(_owner.transform.forward, 10f, 0.3f, OnKnockbackFinished);
                ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
            }
        }
    }
	
    //====================================================================================================================//

    private void OnKnockbackFinished (CombatActor actor)
    {
        // Applies STUN with value 2 to the actor that Knockback hands back.
        StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.STUN, 2f);
    }
}
