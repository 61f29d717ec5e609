/*
 * Magical intelligence ability whose per-level tables set damage multiplier, energy cost and
 * cooldown at activation time. OnActivate spends energy and plays a weapon-specific cast
 * animation; the first ActiveTick with no trigger delay left spawns the storm effect, damages the
 * current target if within 12 units, and knocks it back 8 units, with a stun applied when the
 * knockback ends. _triggered keeps the hit to once per activation until OnDeactivate clears it.
 */
using UnityEngine;

using static DelegateBank;

public class PlayerEnemyAbility_Active_Int_Windstorm : PlayerEnemyAbility_Active
{
	/// <summary>
	/// Levels outside 0–5 fall back to the level 0 multiplier.
	/// </summary>
	private float GetDamageAmount( int breakpoint ) {
		switch ( breakpoint ) {
		case 0:
			return .75f;
		case 1:
			return .8f;
		case 2:
			return .85f;
		case 3:
			return 1;
		case 4:
			return 1.25f;
		case 5:
			return 1.5f;
		default:
			return .75f;
		}
	}

	/// <summary>
	/// Copied into _energyCost on every activation, so the constructor's 25 only matters before the
	/// first use.
	/// </summary>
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

	/// <summary>
	/// Copied into _cooldown in OnDeactivate before the base applies cooldown reduction, e.g. level
	/// 4 gives 5s, or 4s with 20% reduction.
	/// </summary>
	private float GetCooldown( int breakpoint ) {
		switch ( breakpoint ) {
		case 0:
			return 10;
		case 1:
			return 9;
		case 2:
			return 8;
		case 3:
			return 7;
		case 4:
			return 5f;
		case 5:
			return 3;
		default:
			return 10;
		}
	}
	
	private const float KNOCKBACK_DIST = 8;
	
	private const float HIT_RANGE = 12;
	
	public PlayerEnemyAbility_Active_Int_Windstorm( PlayerEnemy owner )
	{
		_abilityStat = AbilStat.INTELLIGENCE;
		_damageType = DmgType.MAGICAL;
		
		_owner = owner;
		_name = Localization.instance.Get("windstorm_name");
		_key = "Wind Storm";
		
		_iconName = "pylon_GUI_icon_windStorm";
		
		_animationName = "DW_Cast";
       	_triggerDelay = 0.2f;
        _wpnDmgMod = 1;
        _energyCost = 25;
        _mvmtSpdMod = 1;
        // Doubles AbilitySpeed, which sets the cast animation's playback speed.
        _atkSpdCoeff = 2f;
       	
       	_triggerParticleReference = "Particles/Jane_Windstorm";
       	_impactParticleReference = "Particles/Jane_Windstorm_OnHit";
	}
	
	public override float MaxRange 
	{
		get 
		{
			return HIT_RANGE;
		}
	}
	
	// Ability prefers to be this far away from target
	public override float DesiredRange 
	{
		get
		{
			// 9 units keeps the preferred position 3 units inside the 12-unit hit range.
			return HIT_RANGE - 3;
		}
	}
	
	// Positive values make the ability more likely to be used
	//  Return negative to indicate ability should remain unused
	public override float ShouldBeUsed
	{
		get
		{
			// Counts as usable within 5 energy of the cost and within 2s of cooldown, e.g. level 2
			// needs 35 energy; a stunned target scores 0, not a negative value.
			if ( _owner.GetCurrentEnergy () >= (GetEnergyCost( CurrentLevel ) - 5) && _currentCooldown <= 2 ) { 
			
				if ( !StatusEffectManager.GetInstance().ActorHasDebuff( _owner.Target, Debuff.DebuffType.STUN ) )
					return 1;
				else 
					return 0;
			} 
			return 0;
		}
	}
	
	public override void OnActivate()
	{		
		// Set before the base call so the base spends the per-level cost rather than the
		// constructor value.
		_energyCost = GetEnergyCost( CurrentLevel );		
		
		base.OnActivate();
			
		// With none of the three weapon flags set, the previously stored animation name is reused.
		if ( _owner.PlayerEnemyStats.IsDualWielding ) 
		{
			_animationName = "DW_Cast";
		}
		else if ( _owner.PlayerEnemyStats.IsUsingSwordAndShield ) 
		{
			_animationName = "1H_Cast";
		}
		else if ( _owner.PlayerEnemyStats.IsUsingTwoHander ) 
		{
			_animationName = "2H_Cast";
		}
		
		// The speed is set before the cross-fade so the clip starts at the ability's speed.
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		_owner.AnimationComponent.CrossFade( _animationName, 0.1f );
		AudioManager.GetInstance().PlaySound( _owner.transform, (AudioClip)ResourceManager.GetResource( "Sounds/Jane/Int Abilities/Jane_Ability_sfx_windstorm_01" ) );
		
		_isFinished = false;
	}

	public override void OnDeactivate()
	{	
		_cooldown = GetCooldown( CurrentLevel );
		base.OnDeactivate();
		_triggered = false;
	}
	
	public override void ActiveTick( float deltaTime )
	{
		// The effect fires on the first tick where the delay is at or below zero; otherwise the
		// tick only counts it down.
		if( _currentTriggerDelay <= 0 )
        {
			// If we haven't played our triggered effect...
			if ( !_triggered )
			{
				ParticleManager.GetInstance().SpawnParticle( _triggerParticleReference, 
																		_owner.transform.position, 
																		Quaternion.identity, true, _owner.transform, true );
				
				HitEnemies();	
				
				// Blocks a second hit on later ticks until OnDeactivate resets it.
				_triggered = true;
				// Animation Finished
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
		// Only the owner's current target is tested, not every actor inside the range.
		if ( _owner.DistanceToTarget <= HIT_RANGE )
		{
			OnEnemyHit( _owner.Target );
		}
	}
	
	protected void OnEnemyHit( CombatActor actor )
	{
		if ( actor != null && !actor.IsDead() )
		{				
			bool isCrit;
			// The level multiplier replaces _wpnDmgMod, e.g. level 4 scales damage by 1.25.
			int dmg = CalculateDamage( GetDamageAmount( CurrentLevel ), out isCrit );
			if ( actor.WillTakeDamage( _owner, dmg, true, true ) )
			{
				_owner.OnDamageInflicted( actor, this, ref dmg, isCrit, 1.0f );
							
				ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true, actor.transform, true );
				// Pushes the actor along the direction from the owner to the actor;
				// OnKnockbackFinished receives the actor when the push ends.
				actor.Knockback( (Vector3.Normalize( actor.transform.position - _owner.transform.position )), KNOCKBACK_DIST, 0.2f, OnKnockbackFinished, true );
			}
		}
	}
	
	protected void OnKnockbackFinished( CombatActor actor )
	{
		StatusEffectManager.GetInstance().AddDebuff( actor, 
				Debuff.DebuffType.STUN, 
				null,
				null );
	}
}
