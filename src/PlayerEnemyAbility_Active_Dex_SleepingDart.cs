/*
 * Fires a single homing dart that puts the actor it hits to sleep, for an AI-controlled enemy.
 * OnActivate loads this level's energy cost and starts a triple-speed throw. The first ActiveTick
 * launches the dart, the next marks the ability finished, and OnDeactivate stores this level's
 * cooldown before the base teardown. Impacts go through OnTriggerCollision to OnDartImpact, which
 * plays effects and adds a sleep debuff but deals no damage.
 */
using UnityEngine;

public class PlayerEnemyAbility_Active_Dex_SleepingDart : PlayerEnemyAbility_Active
{

    public PlayerEnemyAbility_Active_Dex_SleepingDart(PlayerEnemy owner)
    {
        _abilityStat = BaseAbility.AbilStat.DEXTERITY;
        _damageType = BaseAbility.DmgType.PHYSICAL;
        _owner = owner;
        _name = Localization.instance.Get("sleepingDart_name");
        _key = "Sleeping Dart";
        _iconName = "pylon_GUI_icon_sleepingDart";
        _animationName = "Throw";
        _triggerDelay = 0.0f;
        // OnDeactivate overwrites this with the level table's value, 15 down to 10.
        _cooldown = 10.0f;
        _wpnDmgMod = 0.0f;
        // OnActivate overwrites this with GetEnergyCost for the current level.
        _energyCost = 35;
        _mvmtSpdMod = 1.0f;
        _atkSpdCoeff = 1.0f;
        _triggerParticleReference = "Particles/Jane_SleepingDart";
        _impactParticleReference = "Particles/Jane_SleepingDart_Impact";
    }
    
    public override float MaxRange
    {
        get { return 25.0f; }
    }

    public override float DesiredRange
    {
        get { return 15.0f; }
    }

    public override float ShouldBeUsed
    {
        get
        {
            // Scores 1 only when energy is within 5 of this level's cost, at most 2 seconds of
            // cooldown remain and the target isn't already asleep. For example, level 4 costs 30,
            // so 25 energy passes.
            if(_owner.GetCurrentEnergy()>=GetEnergyCost(CurrentLevel)-5 && _currentCooldown <=2.0f)
            {
                if (!StatusEffectManager.GetInstance().ActorHasDebuff(_owner.Target, Debuff.DebuffType.SLEEP))
                    return 1.0f;
                else
                    return 0.0f;
            }
            else
            {
                return 0.0f;
            }
        }
    }

    /// <summary>
    /// Sleep lasts 5 seconds at level 0 plus one per level, up to 10; other levels get 5.
    /// </summary>
    public float GetSleepDuration(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 5.0f;
            case 1:
                return 6.0f;
            case 2:
                return 7.0f;
            case 3:
                return 8.0f;
            case 4:
                return 9.0f;
            case 5:
                return 10.0f;
            default:
                return 5.0f;
        }
    }
    /// <summary>
    /// Energy cost by level, 50 down to 25; other levels cost 50.
    /// </summary>
    public int GetEnergyCost(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 50;
            case 1:
                return 45;
            case 2:
                return 40;
            case 3:
                return 35;
            case 4:
                return 30;
            case 5:
                return 25;
            default:
                return 50;
        }
    }
    /// <summary>
    /// Cooldown seconds 15 down to 10; other levels get 15.
    /// </summary>
    public float GetCooldown(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 15;
            case 1:
                return 14;
            case 2:
                return 13;
            case 3:
                return 12;
            case 4:
                return 11;
            case 5:
                return 10;
            default:
                return 15;
        }
    }
    public override void Equip()
    {
        base.Equip();
    }
    public override void OnActivate()
    {
        // Refreshed before the base call, so any use of _energyCost there sees this level's cost
        // rather than the constructor's 35.
        _energyCost = GetEnergyCost(CurrentLevel);
        base.OnActivate();
        _owner.AnimationComponent[_animationName].speed = 3.0f;
        _owner.AnimationComponent.CrossFade(_animationName, 0.2f);
        _currentTriggerDelay = _triggerDelay;
        _isFinished = false;
    }

    public override void OnDeactivate()
    {
        _cooldown = GetCooldown(CurrentLevel);
        base.OnDeactivate();
        _triggered = false;
    }

    public override void ActiveTick(float deltaTime)
    {
        if (!_isFinished)
        {
            if (_currentTriggerDelay <= 0.0f)
            {
                // Throwing and finishing fall on consecutive ticks, so the ability runs for one
                // extra tick after the launch.
                if (!_triggered)
                {
                    ShootDart();
                    _triggered = true;
                }
                else
                {
                    _isFinished = true;
                    return;
                }
            }
            else
            {
                _currentTriggerDelay -= deltaTime;
            }
        }
    }

    private void ShootDart()
    {
        AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_sleepingDart_toss_01"));
        // Homes only on a target within the 0.5 dot cone ahead, with a steering factor of 0.7, and
        // it spawns right at the chest with no forward offset.
        CombatActor _homingTarget = _owner.TargetDotProduct >= 0.5f ? _owner.Target : null;
        HomingProjectile proj = ProjectileManager.LaunchHomingProjectile(_homingTarget, 0.7f, _owner.chest.position, Quaternion.LookRotation(_owner.transform.forward), _triggerParticleReference, _owner.transform.forward, 24.0f, OnTriggerCollision, false, Constants.ENEMY_ATTACK_LAYER);
        proj.gameObject.layer = Constants.ENEMY_ATTACK_LAYER;
    }

    protected void OnTriggerCollision(GameObject obj)
    {
        if (obj.GetComponent<CombatActor>())
        {
            OnDartImpact(obj.GetComponent<CombatActor>());
        }
    }

    void OnDartImpact(CombatActor actor)
    {
        if (actor)
        {
            ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true, null);
            AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_sleepingDart_impact_01"));
            // Sleep goes on any CombatActor the dart touches, with no damage roll, no
            // WillTakeDamage check and no source actor passed.
            StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.SLEEP, GetSleepDuration(CurrentLevel));
        }
    }
}
