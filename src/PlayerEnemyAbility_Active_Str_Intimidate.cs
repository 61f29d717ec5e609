/*
 * Strength roar that slows enemies and lowers their armor. OnActivate spends the per-level energy,
 * spawns a visual scaled to the level's area diameter, and places a sphere trigger on the owner
 * that grows to that diameter; each CombatActor the trigger reports gets a SLOW and an ARMOR
 * debuff. ActiveTick only waits out the 0.5-second trigger delay before marking the ability
 * finished, and OnDeactivate applies the per-level cooldown.
 */
using UnityEngine;

using AI;
using static DelegateBank;

public class PlayerEnemyAbility_Active_Str_Intimidate : PlayerEnemyAbility_Active
{
	private const float DURATION = 5;
	/// <summary>
	/// Slow amount passed to the SLOW debuff.
	/// </summary>
	private const float MOVEMENT_SPEED_REDUCTION = 50;
	
	/// <summary>
	/// Armor debuff amount per level; levels outside 0–5 use the level 0 value.
	/// </summary>
	public float GetArmorReduction( int breakpoint ) {
		switch ( breakpoint ) {
		case 0:
			return 25f;
		case 1:
			return 35f;
		case 2:
			return 45;
		case 3:
			return 55;
		case 4:
			return 65;
		case 5:
			return 75;
		default:
			return 25f;
		}
	}
	
	/// <summary>
	/// Levels outside 0–5 cost 80, more than any listed level.
	/// </summary>
	public int GetEnergyCost( int breakpoint ) {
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
			return 80;
		}
	}
	
	public float GetCooldown( int breakpoint ) {
		switch ( breakpoint ) {
		case 0:
			return 20;
		case 1:
			return 19;
		case 2:
			return 18;
		case 3:
			return 17;
		case 4:
			return 16;
		case 5:
			return 15;
		default:
			return 20;
		}
	}
	
	
	// determines the AoE
	private float GetRange_Internal( int breakpoint ) {
		// Levels pair up, so each range step covers two levels.
		switch ( breakpoint ) {
		case 0:
		case 1:
			return DISTANCE_SHORT;
		case 2:
		case 3:
			return DISTANCE_MEDIUM;
		case 4:
		case 5:
			return DISTANCE_LONG;
		default:
			return DISTANCE_SHORT;
		}
	}
	
	public PlayerEnemyAbility_Active_Str_Intimidate( PlayerEnemy owner )
	{
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.NONE;
		
		_owner = owner;
		_name = Localization.instance.Get("roar_name");
		_key = "Roar";
		
		_iconName = "pylon_GUI_icon_Roar";
		
		_animationName = null;
        _triggerDelay = .5f;       
        _wpnDmgMod = 1.0f;

        _mvmtSpdMod = 1;
        _atkSpdCoeff = 1;
       	
       	_triggerParticleReference = "Particles/Jane_Intimidate";

		_impactParticleReference = null;
		
		_statCoefficient = .01f; // 1% for every point of str
	}
	
	public override float MaxRange 
	{
		get 
		{
			return GetRange_Internal(CurrentLevel);
		}
	}
	
	// Ability prefers to be this far away from target
	public override float DesiredRange 
	{
		get
		{
			// e.g. an area of 10 gives a preferred distance of 7.
			return MaxRange - 3;
		}
	}
	
	// Positive values make the ability more likely to be used
	//  Return negative to indicate ability should remain unused
	public override float ShouldBeUsed
	{
		get
		{
			// Within 5 energy of the cost and within 2s of cooldown; a target already slowed
			// scores 0.
			if ( _owner.GetCurrentEnergy () >= (GetEnergyCost( CurrentLevel ) - 5) && _currentCooldown <= 2 ) { 
		
				if ( !StatusEffectManager.GetInstance().ActorHasDebuff( _owner.Target, Debuff.DebuffType.SLOW ) )
					return 1;
				else 
					return 0;
			} 
			return 0;
		}
	}
	
	public override void OnActivate()
	{
		_energyCost = GetEnergyCost( CurrentLevel );
		
		base.OnActivate();

		GameObject obj = ParticleManager.GetInstance().SpawnParticle( _triggerParticleReference, 
																	_owner.characterCenter.position, 
																	Quaternion.identity, true, _owner.transform, true );
		
		// The Scaler end scale is the area's diameter, twice the range, so the visual matches the
		// trigger's final size.
		if( obj)
		{
			obj.GetComponent<Scaler>().endScale = new Vector3( GetRange_Internal(CurrentLevel) * 2, GetRange_Internal(CurrentLevel) * 2, GetRange_Internal(CurrentLevel) * 2 );
		}
		
		AudioManager.GetInstance().PlaySound( _owner.transform, (AudioClip)ResourceManager.GetResource( "Sounds/Jane/Str Abilities/Jane_Ability_sfx_roar" ) );
				
		// Create Range Display Sphere
		GameObject trigger = (GameObject)Object.Instantiate( _sphereTrigger, _owner.transform.position, Quaternion.identity );
		
		trigger.transform.parent = _owner.transform;
		
		// OnTriggerCollision fills two callback slots, so an actor reported through both gets the
		// debuffs each time; the sphere starts at 0.1 and ends at the area diameter, with 0.4 and
		// the enemy attack layer also passed.
		trigger.GetComponent<AbilityTrigger>().Activate( OnTriggerCollision, null, OnTriggerCollision, 
														new Vector3( 0.1f, 0.1f, 0.1f ), 
														new Vector3( GetRange_Internal(CurrentLevel) * 2 ,
																		GetRange_Internal(CurrentLevel) * 2,
																		GetRange_Internal(CurrentLevel) * 2),
														0.4f, Constants.ENEMY_ATTACK_LAYER );
		
		if ( _owner.PlayerEnemyStats.IsDualWielding ) 
		{
			_animationName = "Roar_DW";
		}
		else if ( _owner.PlayerEnemyStats.IsUsingSwordAndShield ) 
		{
			_animationName = "Roar_1H";
		}
		else if ( _owner.PlayerEnemyStats.IsUsingTwoHander ) 
		{
			_animationName = "Roar_2H";
		}
		
		_owner.AnimationComponent.CrossFade( _animationName, 0.2f );
		
		// Starts the 0.5s countdown that ActiveTick uses to finish the ability.
		_currentTriggerDelay = _triggerDelay;
		
		_isFinished = false;
	}

	public override void OnDeactivate()
	{		
		_cooldown = GetCooldown( CurrentLevel );
		
		base.OnDeactivate();
	}
	
	public override void ActiveTick( float deltaTime )
	{
		// Stops further ticks from touching the delay once finished.
		if ( _isFinished ) {
			return;
		}
		
		if (_currentTriggerDelay > 0)
		{
			_currentTriggerDelay -= deltaTime;
		}
		else {
			_isFinished = true;
		}
	}
	
	protected void OnTriggerCollision( GameObject obj )
	{
		// Objects without a CombatActor are ignored.
		if ( obj.GetComponent<CombatActor>() )
		{
			OnEnemyHit( obj.GetComponent<CombatActor>() );
		}
	}
	
	public void OnEnemyHit( CombatActor actor )
	{
		if ( actor != null )
		{
			// Strength lengthens both debuffs, e.g. Strength 40 gives 5 + 40 * 0.01 = 5.4 seconds.
			float slowTime = DURATION + _owner.Stats.Strength * _statCoefficient;
			
			StatusEffectManager.GetInstance().AddDebuff( _owner, 
				actor, 
				Debuff.DebuffType.SLOW, 
			    slowTime,
				MOVEMENT_SPEED_REDUCTION, 
				null,
				null );
			
			// The armor debuff shares the slow's duration and takes its amount from the level
			// table.
			StatusEffectManager.GetInstance().AddDebuff( _owner, actor, 
				Debuff.DebuffType.ARMOR, 
			    slowTime,
				GetArmorReduction(CurrentLevel),
				null,
				null );
		}
	}
}
