/*
 * Performs a short melee bite. After a delay scaled by AbilitySpeed, it checks the target's
 * distance and facing once; if the check passes, it deals damage, adds an ARMOR debuff and plays
 * blood effects and a sound. When the owner's nav agent is moving fast, the attack clip is limited
 * to the chest and its children, so the bite can play over running.
 */
using UnityEngine;

public class EnemyAbility_Arctic_Melee_Bite : EnemyAbility_Active
{
    /// <summary>
    /// Tracks whether the chest mixing transform is on the clip, so it is added and removed only
    /// once rather than on every activation.
    /// </summary>
    bool _addedMixingTransform = false;

    public EnemyAbility_Arctic_Melee_Bite (Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;

        _name = "Bite";
        _description = "Basic melee strike.";

        _triggerDelay = 0.1f / 0.3f;
        _cooldown = .5f;
        _wpnDmgMod = 1.3f;
        _animationName = "Attack";
        _atkSpdCoeff = 1f;

        _triggerParticleReference = null;
        _impactParticleReference = null;
    }

    public override void   OnActivate ()
    {
        base.OnActivate();

        // The cooldown shrinks with AbilitySpeed; for example, 0.5 / 2 = 0.25 s.
        _cooldown = 0.5f / AbilitySpeed;

        // Above speed 5 the clip drives only the chest and its children, leaving the rest of the
        // body to other animations. At 5 or below the mixing transform is removed, so the whole
        // body plays the bite.
        if(_owner.NavAgentSpeed > 5f)
        {
            if(!_addedMixingTransform)
            {
                _owner.AnimationComponent[_animationName].AddMixingTransform(_owner.chest);
                _addedMixingTransform = true;
            }
        }
        else
        {
            if(_addedMixingTransform)
            {
                _owner.AnimationComponent[_animationName].RemoveMixingTransform(_owner.chest);
                _addedMixingTransform = false;
            }
        }

        // Rewinding makes a repeated bite start from the first frame.
        _owner.AnimationComponent[_animationName].time = 0f;
        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        _currentTriggerDelay = _triggerDelay / AbilitySpeed;

        _isFinished = false;
    }
    public override void    OnDeactivate ()
    {
        base.OnDeactivate();
        _triggered = false;
    }

    public override void    ActiveTick   (float deltaTime)
    {
        if (_isFinished) { return; }

        if(_currentTriggerDelay <= 0f)
        {
            if(!_triggered)
            {
                // Set before the null check, so a missing target means no hit for this activation.
                _triggered = true;

                if(_owner.GetTarget() == null)
                    return;

                float distToTarget = _owner.DistanceToTarget;

                // Within 1 unit the bite always lands. From 1 to 6 units it lands only when the
                // target is not behind the owner (dot ≥ 0). Beyond 6 units it misses.
                if(distToTarget <= 1f)
                {
                    OnEnemyHit(_owner.GetTarget());
                }
                else if(distToTarget <= 6f)
                {
                    float dot = Vector3.Dot(_owner.transform.forward, _owner.DirectionToTarget);

                    if(dot >= 0f)
                    {
                        OnEnemyHit(_owner.GetTarget());
                    }
                }
            }
            else
            {
                if(_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying(_animationName))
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

    protected void OnEnemyHit (CombatActor actor)
    {
        if (actor != null)
        {
            bool isCrit = false;
            int dmg = CalculateDamage(out isCrit);

            if(actor.WillTakeDamage(_owner, dmg, true, true))
            {
                actor.TakeDamage(_owner, dmg, _damageType, isCrit);
                _owner.OnTargetHit();

                StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.ARMOR, 4f, null);

                ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);

                // The number is appended after "_0" in the clip path; for example, 1 gives
                // "..._01".
                int bloodSound = NGUITools.RandomRange(1, 2);
                AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + bloodSound), 1f, Random.Range(0.85f, 1.15f), 0f);
            }
        }
    }
}
