/*
 * Plays the cave boss's heavy club swing. After the trigger delay it checks the target once, and a
 * target that is close by or in front of the boss takes damage and is knocked away. The ability
 * then waits for the swing animation to nearly finish before it reports itself finished.
 */
using UnityEngine;

public class EnemyAbility_Cave_Boss_KnockbackSwing : EnemyAbility_Active
{
    #region Constructors

    public EnemyAbility_Cave_Boss_KnockbackSwing(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;
        _name = "Attack";
        _description = "Basic melee strike.";
        _triggerDelay = 0.3333333f;
        _cooldown = 4f;
        _wpnDmgMod = 1.5f;
        _animationName = "Swing";
        _atkSpdCoeff = 1f;
        _triggerParticleReference = null;
        _impactParticleReference = null;
    }

    #endregion Constructors

    #region Overrides

    public override void OnActivate()
    {
        base.OnActivate();
        _owner.AnimationComponent[_animationName].time = 0f;
        _owner.AnimationComponent[_animationName].speed = 1.5f;
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        _currentTriggerDelay = _triggerDelay;

        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Boss/cave_boss_sfx_clubSwing"));

        _isFinished = false;
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        _triggered = false;
    }

    public override void ActiveTick(float deltaTime)
    {
        if (_isFinished == true)
        {
            return;
        }

        if (_currentTriggerDelay <= 0f)
        {
            if (_triggered == false)
            {
                // Set before the null check, so a missing target uses up the swing instead of
                // retrying every tick. The next tick falls through to the end-of-animation check.
                _triggered = true;

                if (_owner.GetTarget() == null)
                {
                    return;
                }

                float distFromFront = _owner.DistanceToTarget;
                // Within 1 unit the hit lands regardless of facing. From 1 to 10 units the target
                // must not be behind the boss: the dot product of the boss's forward with the
                // direction to the target must be zero or more.
                if (distFromFront <= 1f)
                {
                    OnEnemyHit(_owner.GetTarget());
                }
                else if (distFromFront <= 10f)
                {
                    float frontDotProduct = Vector3.Dot(_owner.transform.forward, _owner.DirectionToTarget);
                    if (frontDotProduct >= 0f)
                    {
                        OnEnemyHit(_owner.GetTarget());
                    }
                }
            }
            else if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || _owner.AnimationComponent.IsPlaying(_animationName) == false)
            {
                // Ends once the swing is 90% through or has stopped playing.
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
            bool isCrit;
            int dmg = CalculateDamage(out isCrit);
            // Damage, knockback, blood and sound apply only when the target reports that it will
            // take this damage.
            if (actor.WillTakeDamage(_owner, dmg))
            {
                actor.TakeDamage(_owner, dmg, _damageType, isCrit);
                // Pushes along the line from the boss to the target, so the push direction does
                // not depend on the boss's facing.
                actor.Knockback((actor.transform.position - _owner.transform.position).normalized, 8f, 0.2f);
                ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
                _owner.OnTargetHit();
                int selectScream = NGUITools.RandomRange(1, 2);
                // Picks one of the numbered hit sounds and passes a random factor between 0.85 and
                // 1.15.
                AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + selectScream), 1f, Random.Range(0.85f, 1.15f));
            }
        }
    }

    #endregion Overrides
}
