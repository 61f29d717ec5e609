/*
 * Base for player abilities that are triggered, spend energy and go on cooldown. OnActivate spends
 * energy, OnDeactivate starts the cooldown, IdleTick counts it down, and CanUseAbility checks both
 * cooldown and energy; ActiveTick is left empty for subclasses to fill. Subclasses set the
 * protected fields in their constructors. The damage helpers turn the owner's damage range, the
 * ability's stat, its damage type and a weapon multiplier into an integer hit, with or without a
 * crit roll. Equip and Unequip fetch and clear the two particle resources by path.
 */
using System;
using AI;
using UnityEngine;

public abstract class PlayerAbility_Active : PlayerAbility
{
    #region Variables
    protected string _animationName;
    /// <summary>
    /// WindStorm sets this when its effect fires and clears it on deactivate, so an effect fires
    /// once per activation.
    /// </summary>
    protected bool _triggered;

    protected float _triggerDelay;
    /// <summary>
    /// _triggerDelay is the configured delay; _currentTriggerDelay is the value a subclass counts
    /// down in ActiveTick.
    /// </summary>
    protected float _currentTriggerDelay;

    /// <summary>
    /// Resource paths for particles; null or empty means none, and Equip and Unequip skip those.
    /// </summary>
    protected string _triggerParticleReference;
    protected string _impactParticleReference;

    protected float _cooldown;
    /// <summary>
    /// _currentCooldown is the remaining time; zero or below means the ability is ready.
    /// </summary>
    protected float _currentCooldown;

    protected float _mvmtSpdMod;
    protected float _atkSpdCoeff;
    /// <summary>
    /// Base cost before the owner's EnergyReduction is applied in OnActivate.
    /// </summary>
    protected int _energyCost;

    protected float _wpnDmgMod;

    protected DmgType _damageType;

    protected bool _isFinished;
    #endregion

    #region Properties
    /// <summary>
    /// Each read asks ResourceManager for the path again; nothing is cached in this class.
    /// </summary>
    protected UnityEngine.Object _triggerParticleResource
    {
        get
        {
            return ResourceManager.GetResource(_triggerParticleReference);
        }
    }

    protected UnityEngine.Object _impactParticleResource
    {
        get
        {
            return ResourceManager.GetResource(_impactParticleReference);
        }
    }

    public string AnimationName
    {
        get
        {
            return _animationName;
        }
        set
        {
            _animationName = value;
        }
    }

    public float TriggerDelay
    {
        get
        {
            return _triggerDelay;
        }
    }

    public int EnergyCost
    {
        get
        {
            return _energyCost;
        }
    }

    public float Cooldown
    {
        get
        {
            return _cooldown;
        }
    }

    public bool IsOffCooldown
    {
        get
        {
            return _currentCooldown <= 0f;
        }
    }

    public float RemainingCooldown
    {
        get
        {
            return _currentCooldown;
        }
        set
        {
            _currentCooldown = value;
        }
    }

    public float MovementSpeedCoeffecient
    {
        get
        {
            return _mvmtSpdMod;
        }
    }

    public float AttackSpeedCoefficient
    {
        get
        {
            return _atkSpdCoeff;
        }
    }

    public float WeaponDamageCoefficient
    {
        get
        {
            return _wpnDmgMod;
        }
    }

    public DmgType DamageType
    {
        get
        {
            return _damageType;
        }
    }

    public bool IsFinished
    {
        get
        {
            return _isFinished;
        }
    }

    /// <summary>
    /// Playback speed for the ability. Physical and magical abilities add their type-specific
    /// attack speed, read as a percentage, to the general attack speed before scaling by
    /// _atkSpdCoeff. Example: AttackSpeed 1, PhysicalAttackSpeed 20, coefficient 2 gives (1 + 0.2)
    /// * 2 = 2.4.
    /// </summary>
    protected float AbilitySpeed
    {
        get
        {
            if (DamageType == DmgType.PHYSICAL)
            {
                return (_owner.PlayerStats.AttackSpeed + _owner.PlayerStats.PhysicalAttackSpeed/100f) * _atkSpdCoeff;
            }
            else if (DamageType == DmgType.MAGICAL)
            {
                return (_owner.PlayerStats.AttackSpeed + _owner.PlayerStats.MagicAttackSpeed / 100f) * _atkSpdCoeff;
            }

            // Any other damage type uses the general attack speed alone.
            return _owner.PlayerStats.AttackSpeed * _atkSpdCoeff;
        }
    }

    public virtual bool CanUseAbility
    {
        get
        {
            // Both conditions must hold; subclasses may override either one.
            return IsOffCooldown && OwnerHasEnoughEnergy;
        }
    }

    public virtual bool OwnerHasEnoughEnergy
    {
        get
        {
            // Compares against the base cost before EnergyReduction, so the amount spent in
            // OnActivate can be lower than the amount this check requires.
            return _owner.GetCurrentEnergy() >= _energyCost;
        }
    }
    #endregion

    #region Constructors
    protected PlayerAbility_Active()
    {

    }
    #endregion

    #region Ability Logic
    /// <summary>
    /// No floor is applied, so the cooldown may go below zero; the &lt;= 0 test in IsOffCooldown
    /// still treats that as ready, but RemainingCooldown can return a negative value.
    /// </summary>
    public virtual void IdleTick(float deltaTime)
    {
        _currentCooldown -= deltaTime;
    }

    public virtual void OnActivate()
    {
        // EnergyReduction is a percentage passed through FuzzyLogic.NOT before it scales the cost;
        // subclasses must set _energyCost before calling this.
        _owner.ConsumeEnergy(_energyCost * FuzzyLogic.NOT(_owner.PlayerStats.EnergyReduction/100f));
    }

    public virtual void OnDeactivate()
    {
        // CooldownReduction is a percentage of the base cooldown: 10 s with 30 takes 3 s off, so 7
        // s remain. Reductions of 100 or more clamp to 0 instead of going negative.
        float reduction = _cooldown * (_owner.PlayerStats.CooldownReduction / 100f);

        _currentCooldown = Mathf.Max(_cooldown - reduction, 0f);
    }

    public virtual void ActiveTick(float deltaTime)
    {

    }
    #endregion

    #region Inherited Members
    /// <summary>
    /// Fetches each particle path on equip; Unequip clears the same paths, so any new reference
    /// field must be added to both.
    /// </summary>
    public override void Equip()
    {
        base.Equip();

        if (!string.IsNullOrEmpty(_triggerParticleReference))
        {
            ResourceManager.GetResource(_triggerParticleReference);
        }
        
        if (!string.IsNullOrEmpty(_impactParticleReference))
        {
            ResourceManager.GetResource(_impactParticleReference);
        }
    }

    public override void Unequip()
    {
        base.Unequip();

        if (!string.IsNullOrEmpty(_triggerParticleReference))
        {
            ResourceManager.ClearResource(_triggerParticleReference);
        }
        
        if (!string.IsNullOrEmpty(_impactParticleReference))
        {
            ResourceManager.ClearResource(_impactParticleReference);
        }
    }

    /// <summary>
    /// Rolls base damage, floors it at 1, then rolls a crit with CritChance read as a percentage.
    /// On a crit the floored value is scaled by CritDamage as a percentage and rounded: 40 with
    /// CritDamage 150 becomes 60.
    /// </summary>
    protected int CalculateDamage(float wpnDmgMod, out bool isCrit)
    {
        int damage = Mathf.Max(BaseCalculateDamage(wpnDmgMod), 1);

        isCrit = SoldaTia.RollForSuccess(_owner.Stats.CritChance/100f);
        if (isCrit)
        {
            damage = Mathf.RoundToInt(damage * (_owner.Stats.CritDamage/100f));
        }

        return damage;
    }

    /// <summary>
    /// These overloads take no multiplier and use the ability's own _wpnDmgMod.
    /// </summary>
    protected int CalculateDamage(out bool isCrit)
    {
        return CalculateDamage(_wpnDmgMod, out isCrit);
    }

    /// <summary>
    /// Applies the same floor of 1 but skips the crit roll.
    /// </summary>
    protected int CalculateDamage_NoCrit(float wpnDmgMod)
    {
        int damage = Mathf.Max(BaseCalculateDamage(wpnDmgMod), 1);
        return damage;
    }

    protected int CalculateDamage_NoCrit()
    {
        return CalculateDamage_NoCrit(_wpnDmgMod);
    }

    /// <summary>
    /// Rolls a float between the owner's minimum and maximum damage (x and y), then adds the
    /// ability-stat and damage-type bonuses as percentages on top, so the two compound. Example:
    /// roll 20 with Intelligence 50 gives 30, MagicDamage 20 gives 36, and multiplier 1.25 gives
    /// 45. The rounded result can be 0 or below; the callers apply the floor.
    /// </summary>
    protected int BaseCalculateDamage(float wpnDmgMod)
    {
        Vector2 dmg = _owner.Stats.Damage;

        float dmgNum = UnityEngine.Random.Range(dmg.x, dmg.y);

        // An ability with no matching stat gets no stat bonus.
        switch (_abilityStat)
        {
            case AbilStat.STRENGTH:
                {
                    dmgNum += dmgNum * (_owner.Stats.Strength* 0.01f);
                    break;
                }
            case AbilStat.DEXTERITY:
                {
                    dmgNum += dmgNum * (_owner.Stats.Dexterity * 0.01f);
                    break;
                }
            case AbilStat.INTELLIGENCE:
                {
                    dmgNum += dmgNum * (_owner.Stats.Intelligence * 0.01f);
                    break;
                }
            default:
                {
                    break;
                }
        }

        if (DamageType == DmgType.PHYSICAL)
        {
            dmgNum += dmgNum*(_owner.PlayerStats.PhysicalDamage*0.01f);
        }
        else if (DamageType == DmgType.MAGICAL)
        {
            dmgNum += dmgNum*(_owner.PlayerStats.MagicDamage*0.01f);
        }

        dmgNum *= wpnDmgMod;

        return Mathf.RoundToInt(dmgNum);
    }

    /// <summary>
    /// Sets the remaining cooldown to zero so IsOffCooldown becomes true at once.
    /// </summary>
    public void EndCooldown()
    {
        _currentCooldown = 0f;
    }

    /// <summary>
    /// Hook called when another ability is queued; it does nothing here.
    /// </summary>
    public virtual void OnQueuedOtherAbility(PlayerAbility_Active _otherAbility = null)
    {

    }
    #endregion
}
