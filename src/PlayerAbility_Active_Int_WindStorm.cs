/*
 * Intelligence-based magical area ability that hits everything around the owner once. OnActivate
 * reads the level's energy cost before the base class spends it, draws weapons, picks a cast
 * animation for the weapon setup, sets that animation's speed from AbilitySpeed and plays a sound.
 * ActiveTick waits out the trigger delay. It then spawns the trigger particle in a single frame,
 * damages and knocks back each enemy within 12 units (each one is stunned later), smashes
 * breakables in the same radius and marks itself finished. OnDeactivate loads the level's cooldown
 * before the base class applies reduction, and re-arms the trigger.
 */
using System;
using UnityEngine;

public class PlayerAbility_Active_Int_WindStorm : PlayerAbility_Active
{
    #region Variables
    /// <summary>
    /// Knockback distance for each hit actor; the STUN_DURATION stun is applied only when that
    /// knockback completes.
    /// </summary>
    private const float KNOCKBACK_DIST = 8f;
    private const float STUN_DURATION = 2f;

    /// <summary>
    /// Radius around the owner used for both enemies and breakables.
    /// </summary>
    private float _hitRange;
    #endregion

    #region Constructor
    /// <summary>
    /// _energyCost set here is overwritten from the level table before it is spent, and the
    /// cooldown comes only from the table in OnDeactivate; the hit passes its own table multiplier
    /// instead of _wpnDmgMod.
    /// </summary>
    public PlayerAbility_Active_Int_WindStorm(PlayerActor owner)
    {
        _abilityStat = AbilStat.INTELLIGENCE;
        _damageType = DmgType.MAGICAL;
        _owner = owner;
        _minimumLevelRequired = 7;
        _name = Localization.instance.Get("windstorm_name");
        _key = "Wind Storm";
        _iconName = "pylon_GUI_icon_windStorm";
        _animationName = "DW_Cast";
        _triggerDelay = 0.2f;
        _wpnDmgMod = 1f;
        _energyCost = 25;
        _mvmtSpdMod = 1f;
        _atkSpdCoeff = 2f;
        _triggerParticleReference = "Particles/Jane_Windstorm";
        _impactParticleReference = "Particles/Jane_Windstorm_OnHit";
        _hitRange = 12f;
    }
    #endregion

    #region Properties
    public override string Description
    {
        get
        {
            return Localization.instance.Get("windstorm_desc");
        }
    }

    /// <summary>
    /// Shows Intelligence as a percentage, matching the Intelligence-percent bonus that
    /// BaseCalculateDamage adds for this ability's stat.
    /// </summary>
    public override string ModifiedByAmount
    {
        get
        {
            {
                return "(+" + _owner.Stats.Intelligence.ToString("N0") + "%)";
            }
        }
    }

    public override string Header1_Title
    {
        get
        {
            return Localization.instance.Get("abilityWeaponDmg");
        }
    }
    public override string Header1_Current
    {
        get
        {
            // A locked ability shows dashes; otherwise the multiplier is shown as a percent, so
            // level 3's 1.0 becomes 100%.
            return _unlocked ? (GetDamageAmount(CurrentLevel) * 100f).ToString("N0") + "%" : "---";
        }
    }
    public override string Header1_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                // The next level's value gets a green color tag only when it improves on the
                // current one; the energy and cooldown rows use the same pattern with a less-than
                // test.
                if (GetDamageAmount(NextLevel) > GetDamageAmount(CurrentLevel))
                {
                    return "[00FF00]" + (GetDamageAmount(NextLevel) * 100f).ToString("N0") + "%[-]";
                }

                return (GetDamageAmount(NextLevel) * 100f).ToString("N0") + "%";
            }

            return "N/A";
        }
    }

    public override string Header2_Title
    {
        get
        {
            return Localization.instance.Get("abilityRadius");
        }
    }
    public override string Header2_Current
    {
        get
        {
            return _unlocked ? Localization.instance.Get("abilRadius_medium") : "---";
        }
    }
    public override string Header2_Upgrade
    {
        get
        {
            return !IsFullyUpgraded ? Localization.instance.Get("abilRadius_medium") : "N/A";
        }
    }

    public override string Header6_Current
    {
        get
        {
            return _unlocked ? GetEnergyCost(CurrentLevel).ToString() : "---";
        }
    }
    public override string Header6_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetEnergyCost(NextLevel) < GetEnergyCost(CurrentLevel))
                {
                    return "[00FF00]" + GetEnergyCost(NextLevel) + "[-]";
                }

                return GetEnergyCost(NextLevel).ToString();
            }

            return "N/A";
        }
    }

    public override string Header7_Current
    {
        get
        {
            return _unlocked ? GetCooldown(CurrentLevel).ToString() : "---";
        }
    }
    public override string Header7_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetCooldown(NextLevel) < GetCooldown(CurrentLevel))
                {
                    return "[00FF00]" + GetCooldown(NextLevel) + "[-]";
                }

                return GetCooldown(NextLevel).ToString();
            }

            return "N/A";
        }
    }
    #endregion

    #region Helper Functions
    /// <summary>
    /// Weapon damage multipliers for levels 0 to 5; any other level falls back to level 0's 0.75.
    /// </summary>
    private float GetDamageAmount(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                {
                    return 0.75f;
                }
            case 1:
                {
                    return 0.8f;
                }
            case 2:
                {
                    return 0.85f;
                }
            case 3:
                {
                    return 1f;
                }
            case 4:
                {
                    return 1.25f;
                }
            case 5:
                {
                    return 1.5f;
                }
        }

        return 0.75f;
    }

    /// <summary>
    /// Energy cost by level, from 50 down to 25; out-of-range levels cost 50.
    /// </summary>
    private int GetEnergyCost(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                {
                    return 50;
                }
            case 1:
                {
                    return 45;
                }
            case 2:
                {
                    return 40;
                }
            case 3:
                {
                    return 35;
                }
            case 4:
                {
                    return 30;
                }
            case 5:
                {
                    return 25;
                }
        }

        return 50;
    }

    /// <summary>
    /// Cooldown in seconds by level, from 10 down to 3; out-of-range levels use 10.
    /// </summary>
    private float GetCooldown(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                {
                    return 10;
                }
            case 1:
                {
                    return 9;
                }
            case 2:
                {
                    return 8;
                }
            case 3:
                {
                    return 7;
                }
            case 4:
                {
                    return 5;
                }
            case 5:
                {
                    return 3;
                }
        }

        return 10;
    }
    #endregion

    #region Ability Logic
    public override void OnActivate()
    {
        // This must come before base.OnActivate, which spends _energyCost.
        _energyCost = GetEnergyCost(CurrentLevel);

        base.OnActivate();
        _owner.DrawWeapons();
        // If none of the three weapon setups match, the previous animation name is reused.
        if (_owner.PlayerStats.IsDualWielding)
        {
            _animationName = "DW_Cast";
        }
        else if (_owner.PlayerStats.IsUsingSwordAndShield)
        {
            _animationName = "1H_Cast";
        }
        else if (_owner.PlayerStats.IsUsingTwoHander)
        {
            _animationName = "2H_Cast";
        }

        // Sets the named animation's playback speed before crossfading into it over 0.1 s.
        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
        _owner.AnimationComponent.CrossFade(_animationName, 0.1f);

        AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Int Abilities/Jane_Ability_sfx_windstorm_01"), 1f, 1f, 0f);

        _isFinished = false;
    }

    public override void OnDeactivate()
    {
        // This must come before base.OnDeactivate, which derives the remaining cooldown from
        // _cooldown.
        _cooldown = GetCooldown(CurrentLevel);

        base.OnDeactivate();

        // Clearing _triggered lets ActiveTick fire again on the next activation.
        _triggered = false;
    }

    public override void ActiveTick(float deltaTime)
    {
        // Counts the delay down until it reaches zero, then fires once; _triggered keeps later
        // ticks in the same activation from hitting again.
        if (_currentTriggerDelay <= 0f)
        {
            if (!_triggered)
            {
                // The trigger particle is spawned at the owner and given the owner's transform;
                // enemies and breakables are hit in the same frame.
                ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.transform.position, Quaternion.identity, true, _owner.transform);
                HitEnemies();
                HitObjects();

                _triggered = true;
                _isFinished = true;
            }
        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }
    }

    private void HitEnemies()
    {
        CombatActor[] enemiesInRange = ActorManager.GetInstance().GetAllEnemiesInRange(_owner.transform.position, _hitRange);

        // A null or empty result means no hits.
        if (enemiesInRange != null && enemiesInRange.Length > 0)
        {
            for (int i = 0; i < enemiesInRange.Length; ++i)
            {
                OnEnemyHit(enemiesInRange[i]);
            }
        }
    }

    /// <summary>
    /// Null or dead actors are skipped. Damage and crit are rolled separately for each target using
    /// the current level's multiplier, and the effects apply only when WillTakeDamage accepts the
    /// hit.
    /// </summary>
    protected void OnEnemyHit(CombatActor actor)
    {
        if (actor != null && !actor.IsDead())
        {
            bool isCrit = false;
            int damage = CalculateDamage(GetDamageAmount(CurrentLevel), out isCrit);

            if (actor.WillTakeDamage(_owner, damage, true))
            {
                // damage is passed by ref, so the owner's handler may change it.
                _owner.OnDamageInflicted(actor, this, ref damage, isCrit,1f);

                ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true, actor.transform);

                // Pushes the actor directly away from the owner over 0.2 s; OnKnockbackFinished is
                // the completion callback that applies the stun.
                actor.Knockback(Vector3.Normalize(actor.transform.position - _owner.transform.position), KNOCKBACK_DIST, 0.2f, OnKnockbackFinished, true);
            }
        }
    }

    protected void OnKnockbackFinished(CombatActor actor)
    {
        StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.STUN, STUN_DURATION);
    }

    /// <summary>
    /// Breakables within the same radius around the owner are passed to the owner to smash.
    /// </summary>
    private void HitObjects()
    {
        _owner.SmashBreakables(ObjectManager.GetInstance().GetAllBreakablesInRange(_owner.transform.position, _hitRange));
    }
    #endregion
}
