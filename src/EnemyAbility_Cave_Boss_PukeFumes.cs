/*
 * Makes the cave boss spew a poison cloud for about two seconds and poisons the target once if it
 * stands close and in front during that time. While puking, the boss cannot move and resists stuns
 * but still turns slowly at speed 0.8. OnDeactivate restores movement, stun behaviour and a turn
 * speed of 5.
 */
using UnityEngine;

public class EnemyAbility_Cave_Boss_PukeFumes : EnemyAbility_Active
{
    private const float HIT_RADIUS = 9f;

    /// <summary>
    /// Limits the poison to one application per activation; reset in OnActivate.
    /// </summary>
    private bool _addedDebuff;
    /// <summary>
    /// Wait after the puke starts before the target can be poisoned; set when the loop begins.
    /// </summary>
    private float _poisonDelay;

    #region Constructors

    public EnemyAbility_Cave_Boss_PukeFumes(Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;
        _name = "Puke";
        _description = "Basic melee strike.";
        _triggerDelay = 0.46666667f;
        _cooldown = 6f;
        _wpnDmgMod = 3f;
        _animationName = "PukeStart";
        _atkSpdCoeff = 1f;
        _triggerParticleReference = "Particles/CaveBoss_Puke_Poison";
        _impactParticleReference = null;
    }

    #endregion Constructors

    #region Overrides

    public override void OnActivate()
    {
        base.OnActivate();
        _owner.AnimationComponent[_animationName].time = 0f;
        _owner.AnimationComponent[_animationName].speed = 1f;
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);

        _owner.FreezeMovement(true);
        _owner.SetStunImmunity(true);
        _owner.SetRotateSpeed(0.8f);

        _currentTriggerDelay = _triggerDelay;
        _isFinished = false;
        _addedDebuff = false;

        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Cave/Boss/cave_boss_sfx_belch"));
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        _triggered = false;

        _owner.FreezeMovement(false);
        _owner.SetStunImmunity(false);
        _owner.SetRotateSpeed(5f);
    }

    public override void ActiveTick(float deltaTime)
    {
        if (_isFinished == true)
        {
            return;
        }

        // Poison player
        if (_triggered == true)
        {
            if (_poisonDelay <= 0f)
            {
                // The target must be within 9 units, with a dot product against the boss's facing
                // of at least 0.7. This is checked every tick from 0.3 s after the puke starts
                // until the loop ends.
                if (_owner.DistanceToTarget <= HIT_RADIUS && _owner.TargetDotProduct >= 0.7f && _addedDebuff == false)
                {
                    // Poison strength grows with the boss's Strength: with Strength 50 it is 3 +
                    // 50/100 = 3.5.
                    StatusEffectManager.GetInstance().AddDebuff(_owner, _owner.GetTarget(), Debuff.DebuffType.POISON, 10.05f, _wpnDmgMod + (_owner.Stats.Strength / 100f));
                    _addedDebuff = true;
                }
            }
            else
            {
                _poisonDelay -= deltaTime;
            }
        }

        if (_currentTriggerDelay <= 0f)
        {
            if (_triggered == false)
            {
                _triggered = true;
                _owner.AnimationComponent.CrossFade("PukeLoop", 0.2f);
                ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, ((MeleeEnemy_Cave_Boss)_owner).pukeTransform.position, ((MeleeEnemy_Cave_Boss)_owner).pukeTransform.rotation, true, ((MeleeEnemy_Cave_Boss)_owner).pukeTransform);
                // Reuses the trigger timer as the length of the puke loop. When it runs out again,
                // the else branch plays PukeEnd and finishes.
                _currentTriggerDelay = 2f;
                _poisonDelay = 0.3f;
            }
            else
            {
                _owner.AnimationComponent.CrossFade("PukeEnd", 0.2f);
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
        if (actor != null && actor is PlayerActor)
        {
            ((PlayerActor)actor).ConsumeEnergy(30);
            _owner.OnTargetHit();
        }
    }

    #endregion Overrides
}
