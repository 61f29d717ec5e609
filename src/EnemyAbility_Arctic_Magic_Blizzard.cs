/*
 * Casts a blizzard at the owner's target. After a fixed delay of about 0.33 s, it spawns the
 * blizzard particle at the target's position, and at that spot a sphere trigger that lasts 3
 * seconds, registered with AoEManager under this instance's id. AoEEnter and AoEExit keep the
 * manager's victim list in step with the trigger, and OnDotHit, registered with a 0.5 s interval,
 * damages and slows each victim. ActiveTick ends the ability once the cast animation nears its
 * end.
 */
using UnityEngine;

public class EnemyAbility_Arctic_Magic_Blizzard : EnemyAbility_Active
{
    const float _blizzardRadius = 15f;
    const float _tickInterval = .5f;


    /// <summary>
    /// A shared counter that gives each instance its own AoE id, e.g. "arctic_magic_blizzard_0" for
    /// the first one created.
    /// </summary>
    static int _instanceNum = 0;
    string _aoeId;

    public EnemyAbility_Arctic_Magic_Blizzard (Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.INTELLIGENCE;
        _damageType = DmgType.MAGICAL;

        _name = "Blizzard";
        _description = "Basic ranged attack.";

        // 0.1 / 0.3 ≈ 0.333 s. OnActivate uses this value as is, without dividing by AbilitySpeed.
        _triggerDelay = 0.1f / 0.3f;
        _cooldown = 6f;
        _wpnDmgMod = .3f;
        _animationName = "Blizzard";
        _atkSpdCoeff = 1f;

        _triggerParticleReference = "Particles/Arctic_Magic_Blizzard";
        _impactParticleReference = "Particles/Arctic_IceDamage";

        _aoeId = "arctic_magic_blizzard_" + _instanceNum;
        ++_instanceNum;
    }

    public override void   OnActivate ()
    {
        base.OnActivate();

        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        _currentTriggerDelay = _triggerDelay;

        _isFinished = false;
    }
    public override void    OnDeactivate ()
    {
        base.OnDeactivate();

        _triggered = false;
    }

    public override void    ActiveTick   (float deltaTime)
    {
        if(_currentTriggerDelay <= 0f)
        {
            if(!_triggered)
            {
                // Set before the target check, so if there is no target the cast is skipped for
                // this activation rather than retried.
                _triggered = true;

                if(_owner.GetTarget())
                {
                    CastBlizzard();
                }
            }
            else
            {
                // Finishes at 90% of the clip, or as soon as the clip is no longer playing.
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

    /// <summary>
    /// Needs a target; ActiveTick only calls it after GetTarget() returned one. The target's
    /// position is read once, so the blizzard stays where the target stood even if the target moves
    /// away.
    /// </summary>
    void    CastBlizzard ()
    {
        /* Create Sparkle Thingy */
        GameObject sparkleSpawn = ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.GetTarget().transform.position, Quaternion.LookRotation(_owner.transform.forward), true);

        /* Create AoE Trigger */
        GameObject trigger = Object.Instantiate(_sphereTrigger, sparkleSpawn.transform.position, Quaternion.identity) as GameObject;
        // Unlike the whirlwind, this trigger is not parented, so it stays at the particle's spawn
        // point for its 3 s life.
        trigger.GetComponent<AbilityTrigger>().Activate(
            AoEEnter,
            null,
            AoEExit,
            new Vector3 (_blizzardRadius, _blizzardRadius, _blizzardRadius),
            new Vector3 (_blizzardRadius, _blizzardRadius, _blizzardRadius),
            3f,
            Constants.ENEMY_ATTACK_LAYER
        );

        AoEManager.GetInstance().AddAoE(_aoeId, OnDotHit, _tickInterval, true);
        AoEManager.GetInstance().AddColliderToAoE(_aoeId, trigger);
    }

    protected void OnDotHit (CombatActor actor)
    {
        bool isCrit = false;
        int dmg = CalculateDamage(out isCrit);

        if(actor.WillTakeDamage(_owner, dmg, true, true))
        {
            actor.TakeDamage(_owner, dmg, DmgType.MAGICAL, isCrit);
            // Every tick that deals damage also adds a SLOW debuff to that victim.
            StatusEffectManager.GetInstance().AddDebuff(_owner, actor, Debuff.DebuffType.SLOW, 2f, 30f);
            ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true, actor.chest, true);
        }
    }

    protected void AoEEnter (GameObject obj)
    {
        // Only objects that carry a CombatActor become victims of this instance's AoE.
        if(obj == null) { return; }

        CombatActor victim = obj.GetComponent<CombatActor>();
        if(victim)
        {
            AoEManager.GetInstance().AddVictimToAoE(_aoeId, victim, true);
        }
    }
    protected void AoEExit (GameObject obj)
    {
        if(obj == null) { return; }

        CombatActor victim = obj.GetComponent<CombatActor>();
        if(victim)
        {
            AoEManager.GetInstance().RemoveVictimFromAoE(_aoeId, victim);
        }
    }
}
