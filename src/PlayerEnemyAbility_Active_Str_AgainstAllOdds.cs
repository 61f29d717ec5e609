/*
 * Strength ability usable only at or below half health that, once per activation, spends its
 * per-level energy cost and grants the owner a 5-second damage buff and a healing buff. It has no
 * damage type, a fixed 30-second cooldown and a 20-unit range. _triggered blocks reapplying the
 * buffs, and _success gates whether OnDeactivate starts the cooldown and re-arms the ability.
 */
using UnityEngine;

public class PlayerEnemyAbility_Active_Str_AgainstAllOdds : PlayerEnemyAbility_Active
{
    /// <summary>
    /// Set true in TriggerBuff and not cleared in this class, so after the first use OnDeactivate
    /// always proceeds.
    /// </summary>
    private bool _success;
	
	/// <summary>
	/// Flat damage bonus per level before the Strength term is added in TriggerBuff.
	/// </summary>
	private float GetDamageAmount( int breakpoint ) {
		switch ( breakpoint ) {
		case 0:
			return 50f;
		case 1:
			return 60;
		case 2:
			return 70;
		case 3:
			return 80f;
		case 4:
			return 90f;
		case 5:
			return 100f;
		default:
			return 50f;
		}
	}
	
	private int GetEnergyCost( int breakpoint ) {
		switch ( breakpoint ) {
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
	
	private const float DURATION = 5;
	
	private const float HEALTH_RETURN = .15f;
	
	public PlayerEnemyAbility_Active_Str_AgainstAllOdds( PlayerEnemy owner )
	{
		_abilityStat = AbilStat.STRENGTH;
		// NONE makes AbilitySpeed use plain attack speed and skips the damage-type bonus.
		_damageType = DmgType.NONE;
		
		_owner = owner;
		_name = Localization.instance.Get("againstAllOdds_name");
		_key = "Against All Odds";
		
		_iconName = "pylon_GUI_icon_AgainstAllOdds";
       
		_triggerDelay = 0;
        // Fixed cooldown; unlike the other abilities here there is no per-level cooldown table.
        _cooldown = 30;

        _mvmtSpdMod = 1;
        _atkSpdCoeff = 1;
       	
		_triggerParticleReference = "Particles/Jane_AgainstAllOdds";
		_impactParticleReference = "Particles/Jane_AgainstAllOdds_Heal";
		
		_statCoefficient = .1f;
       
	}
    public override bool CanUseAbility
    {
        get
        {
            // Adds a health condition, e.g. 400 max health needs current health at 200 or less.
            return base.CanUseAbility && _owner.GetCurrentHealth() <= _owner.Stats.MaxHealth * .5f;
        }
    }
	
	public override float MaxRange 
	{
		get 
		{
			return 20;
		}
	}
		
	// Positive values make the ability more likely to be used
	//  Return negative to indicate ability should remain unused
	public override float ShouldBeUsed
	{
		get
		{
			// Within 10 energy of the cost and within 5s of cooldown, e.g. level 2 costs 40 so 30
			// energy is enough, and the same half-health rule as CanUseAbility applies.
			if ( _owner.GetCurrentEnergy () >= (GetEnergyCost( CurrentLevel ) - 10) && _currentCooldown <= 5 && _owner.GetCurrentHealth() <= _owner.Stats.MaxHealth * .5f )  
			{ 
				return 1;
			} 
			return 0;
		}
	}
	
	public override void Equip()
	{
		base.Equip();
	}
	
	public override void OnActivate()
	{		
		// A repeat call before OnDeactivate spends nothing and applies no buffs but still marks
		// the ability finished.
		if ( !_triggered )
		{
			// _energyCost is set from the current level so the base class spends the per-level cost.
			_energyCost = GetEnergyCost( CurrentLevel );
			base.OnActivate();
		
			TriggerBuff();
		
			_triggered = true;
		}
		
		// Animation Finished
		_isFinished = true;
	}
	
	public override void OnDeactivate()
	{
		if ( _success )
		{		
			base.OnDeactivate();
			_triggered = false;
		}
	}
	
	
	private void TriggerBuff()
	{
		AudioManager.GetInstance().PlaySound( _owner.transform, (AudioClip)ResourceManager.GetResource( "Sounds/Jane/Str Abilities/Jane_Ability_sfx_againstAllOdds_01" ) );
		
		// e.g. level 2 with Strength 50 gives 70 + 50 * 0.1 = 75 bonus damage.
		float newDmg = GetDamageAmount( CurrentLevel ) + _owner.Stats.Strength * _statCoefficient;
		
		StatusEffectManager.GetInstance().AddBuff( new Buff_Stat( "AgainstAllOdds_Damage", _owner, DURATION, LootManager.AffixType.Damage, newDmg, true, _triggerParticleReference, _owner.transform ) );
		
		// HEALTH_RETURN and the heal particle go to the healing buff, which lasts as long as the
		// damage buff.
		StatusEffectManager.GetInstance().AddBuff( new Buff_HealingBomb( "AgainstAllOdds_HealBomb", _owner, DURATION, HEALTH_RETURN, _impactParticleReference, _owner.transform ) );
		
		_success = true;
	}
}
