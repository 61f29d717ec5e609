/*
 * Abstract base for active abilities owned by a PlayerEnemy: subclass constructors fill the tuning
 * fields, and the properties here score, range-check and cost-check an ability for use. The
 * lifecycle is shared state: OnActivate spends energy, ActiveTick advances the ability until a
 * subclass sets _isFinished, OnDeactivate starts the cooldown, and IdleTick counts that cooldown
 * down. The damage helpers roll from the owner's damage range, scale by the ability's stat and
 * damage type, apply a weapon multiplier and optionally a crit.
 */
using UnityEngine;

using AI;
using static DelegateBank;

public abstract class PlayerEnemyAbility_Active : PlayerEnemyAbility
{
	protected string _animationName;
	
    protected bool _triggered;
    protected float _triggerDelay;

    /// <summary>
    /// Counted down by subclass ActiveTick implementations; nothing in this base class sets it.
    /// </summary>
    protected float _currentTriggerDelay;
    protected float _cooldown;
    
    /// <summary>
    /// Seconds left before reuse; IdleTick lowers it with no floor, so it can go below zero.
    /// </summary>
    protected float _currentCooldown;
    
    protected float _mvmtSpdMod;
    protected float _atkSpdCoeff;

    protected int _energyCost;

    protected float _wpnDmgMod;

    protected DmgType _damageType;
	
	protected bool _isFinished;
	
	protected PlayerEnemyAbility_Active()
	{
	}
	
	public string AnimationName { 
		get{ return _animationName;	} 
		set{ _animationName = value;} 
	}
	
	public float TriggerDelay { get{ return _triggerDelay; }}
	
	public int EnergyCost { get{ return _energyCost; } }
	public float Cooldown { get{ return _cooldown; }}
	
	/// <summary>
	/// Any value at or below zero counts as ready, which absorbs the negative overshoot from
	/// IdleTick.
	/// </summary>
	public bool IsOffCooldown { get{ return (_currentCooldown <= 0); }}
	
	public float RemainingCooldown { 
		get {
			return _currentCooldown;
		}
		set {
			_currentCooldown = value;
		}
	}
	
	public float MovementSpeedCoeffecient { get{ return _mvmtSpdMod; } }
	public float AttackSpeedCoefficient { get{ return _atkSpdCoeff; } }
	public float WeaponDamageCoefficient { get{ return _wpnDmgMod;	} }

    public DmgType DamageType { get { return _damageType; } }
	
	public bool IsFinished { get { return _isFinished; } }
	
	protected float AbilitySpeed
	{
		get
		{
			if ( DamageType == DmgType.PHYSICAL ) 
			{
				// The type-specific speed stat is a percentage added to the base attack speed,
				// e.g. AttackSpeed 1, PhysicalAttackSpeed 50, coefficient 2 gives (1 + 0.5) * 2 =
				// 3.
				return ( _owner.PlayerEnemyStats.AttackSpeed + ( _owner.PlayerEnemyStats.PhysicalAttackSpeed / 100 ) ) * _atkSpdCoeff;
			}
			else if ( DamageType == DmgType.MAGICAL )
			{
				return ( _owner.PlayerEnemyStats.AttackSpeed + ( _owner.PlayerEnemyStats.MagicAttackSpeed / 100 ) ) * _atkSpdCoeff;
			}
			else return _owner.PlayerEnemyStats.AttackSpeed * _atkSpdCoeff;
		}
	}
	
	public virtual bool CanUseAbility
	{
		get
		{
			// All three checks must pass; subclasses may add conditions by combining with this
			// result.
			return 
				IsOffCooldown &&
				OwnerHasEnoughEnergy &&
				TargetIsInRange;
		}
	}
	
	public virtual bool OwnerHasEnoughEnergy
	{
		get
		{
			return _owner.GetCurrentEnergy() >= _energyCost;
		}
	}
	
	public bool TargetIsInRange
	{
		get
		{
			// Only the upper bound is checked here; MinRange plays no part in usability.
			return _owner.DistanceToTarget <= MaxRange;
		}
	}
	
	public virtual float MinRange { get { return 0; } }
	public virtual float MaxRange { get { return 3; } }
	
	// Ability prefers to be this far away from target
	public virtual float DesiredRange
	{
		get
		{
			return 3;
		}
	}
	
	// Positive values make the ability more likely to be used
	//  Return negative to indicate ability should remain unused
	public virtual float ShouldBeUsed
	{
		get
		{
			return 1;
		}
	}
	
	public virtual void IdleTick( float deltaTime )
	{
		_currentCooldown -= deltaTime;
	}
	
    public virtual void OnActivate()
	{
		// EnergyReduction is a percentage converted to a fraction before FuzzyLogic.NOT scales the
		// full cost.
		_owner.ConsumeEnergy( ( _energyCost ) * FuzzyLogic.NOT( _owner.PlayerEnemyStats.EnergyReduction / 100.0f ) );
	}
	
	public virtual void OnDeactivate()
	{
		// CooldownReduction is a percentage of the full cooldown, e.g. 10s with 30 gives 3s off
		// and 7s remaining; reductions of 100 or more clamp to zero.
		float reducedTime = _cooldown * ( _owner.PlayerEnemyStats.CooldownReduction / 100.0f );
		
		_currentCooldown = Mathf.Max( _cooldown - reducedTime, 0.0f );
	}
	
	public virtual void ActiveTick( float deltaTime )
	{
	}
	
	/// <summary>
	/// Requests each configured particle resource from ResourceManager and discards the result;
	/// Unequip clears the same references, so the two lists must stay in step.
	/// </summary>
	public override void Equip()
	{
		base.Equip();
		
		if( !string.IsNullOrEmpty( _triggerParticleReference ) )
		{
			ResourceManager.GetResource( _triggerParticleReference );
		}
		if( !string.IsNullOrEmpty( _impactParticleReference ) )
		{
			ResourceManager.GetResource( _impactParticleReference );
		}
	}
	
	public override void Unequip()
	{
		base.Unequip();
		
		if( !string.IsNullOrEmpty( _triggerParticleReference ) )
		{
			ResourceManager.ClearResource( _triggerParticleReference );
		}
		if( !string.IsNullOrEmpty( _impactParticleReference ) )
		{
			ResourceManager.ClearResource( _impactParticleReference );
		}
	}

    protected int CalculateDamage( float wpnDmgMod, out bool isCrit )
    {
        // Base damage is floored at 1 before the crit roll, so a crit never multiplies zero or
        // negative damage.
        int dmg = Mathf.Max( BaseCalculateDamage( wpnDmgMod ), 1 );

        // CritChance and CritDamage are percentages; e.g. 40 damage with CritDamage 150 becomes
        // RoundToInt(40 * 1.5) = 60.
        isCrit = SoldaTia.RollForSuccess( _owner.Stats.CritChance / 100 );

        if ( isCrit )
            dmg = Mathf.RoundToInt( dmg * ( _owner.Stats.CritDamage / 100 ) );

        return dmg;
    }

    protected int CalculateDamage( out bool isCrit )
    {
        // Uses the ability's own _wpnDmgMod; subclasses pass per-level multipliers to the other
        // overload instead.
        return CalculateDamage( _wpnDmgMod, out isCrit );
    }

    protected int CalculateDamage_NoCrit( float wpnDmgMod )
    {
        int dmg = Mathf.Max( BaseCalculateDamage( wpnDmgMod ), 1 );

        return dmg;
    }

    protected int CalculateDamage_NoCrit()
    {
        return CalculateDamage_NoCrit( _wpnDmgMod );
    }

    protected int BaseCalculateDamage( float wpnDmgMod )
    {
        // x and y hold the low and high ends of the owner's damage roll.
        Vector2 dmgRange = _owner.Stats.Damage;
		
        float dmg = Random.Range( dmgRange.x, dmgRange.y );

        // Apply stat specific values
        switch(_abilityStat)
        {
            case AbilStat.STRENGTH:
                // First apply stat coefficiencts
                dmg += ( dmg * ( ( _owner.Stats.Strength ) * .01f ) );
                break;

            case AbilStat.DEXTERITY:
                dmg += ( dmg * ( ( _owner.Stats.Dexterity ) * .01f ) );
                break;

            case AbilStat.INTELLIGENCE:
                dmg += ( dmg * ( ( _owner.Stats.Intelligence ) * .01f ) );
                break;
        }

        // Next apply damage type coefficients
        if( DamageType == DmgType.PHYSICAL )
        {
            // The type bonus compounds on the stat-scaled value, e.g. 18 with PhysicalDamage 10
            // gives 19.8; NONE damage skips this step.
            dmg += ( dmg * ( _owner.PlayerEnemyStats.PhysicalDamage * 0.01f ) );
        }
        else if( DamageType == DmgType.MAGICAL )
        {
            dmg += ( dmg * ( _owner.PlayerEnemyStats.MagicDamage * 0.01f ) );
        }

        // The weapon multiplier is applied last, e.g. 19.8 * 0.75 = 14.85, rounded to 15.
        dmg *= wpnDmgMod;

        return Mathf.RoundToInt( dmg );
    }

    public void EndCooldown()
    {
        // Makes IsOffCooldown true immediately without waiting for IdleTick.
        _currentCooldown = 0;
    }
	
	/// <summary>
	/// Empty hook that subclasses may override.
	/// </summary>
	public virtual void OnQueuedOtherAbility( PlayerAbility_Active _otherAbility = null) 
	{
		
	}
}
