/*
 * Physical strength dash that drives the owner 10 units toward its target, or straight ahead, over
 * 0.2 seconds using an eased path. OnActivate spends the per-level energy, makes the owner
 * unhittable, stops energy regen, grants an armor buff and attaches four trail particles;
 * ActiveTick moves the nav agent and hits the target once on contact with damage and a 1-second
 * stun. OnDeactivate reverses the temporary state and destroys the trails, but only after an
 * activation that actually started the charge.
 */
using UnityEngine;

using AI;
using static DelegateBank;

public class PlayerEnemyAbility_Active_Str_Charge : PlayerEnemyAbility_Active
{
	private float GetDamageAmount( int breakpoint ) {
		switch ( breakpoint ) {
		case 0:
			return .75f;
		case 1:
			return .8f;
		case 2:
			return .85f;
		case 3:
			return .9f;
		case 4:
			return 1;
		case 5:
			return 1.15f;
		default:
			return .75f;
		}
	}
	
	/// <summary>
	/// At level 5 the charge costs no energy.
	/// </summary>
	private int GetEnergyCost( int breakpoint ) {
		switch ( breakpoint ) {
		case 0:
			return 50;
		case 1:
			return 40;
		case 2:
			return 30;
		case 3:
			return 20;
		case 4:
			return 10;
		case 5:
			return 0;
		default:
			return 50;
		}
	}

	/// <summary>
	/// Read into _cooldown by OnDeactivate before base cooldown reduction.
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
			return 6;
		case 4:
			return 4f;
		case 5:
			return 2;
		default:
			return 10;
		}
	}
	
	private const float STUN_DURATION = 1;
	
	private const float BUFF_DURATION = 5;
	
	/// <summary>
	/// Armor granted through the buff in OnActivate; it lasts BUFF_DURATION, well past the 0.2s
	/// charge.
	/// </summary>
	private const float ARMOR_AMOUNT = 20;
	
	// store charge trail components so we can destroy them later
    private GameObject _feetTrail;
    private GameObject _offhandTrail;
    private GameObject _mainhandTrail;
	private GameObject _backTrail;
	
	// Charge
    private Vector3 _originalPos;
    /// <summary>
    /// Fixed 10 units from the start point along the chosen direction.
    /// </summary>
    private Vector3 _finalPos;
    /// <summary>
    /// Last eased point applied, so each tick moves only by the difference.
    /// </summary>
    private Vector3 _prevPos;
	/// <summary>
	/// Seconds elapsed since the charge began; drives the easing and the 0.2s end.
	/// </summary>
	private float _chargeDuration;
	
	/// <summary>
	/// Limits the charge to one hit on the target.
	/// </summary>
	private bool _hitPlayer;
	
	public PlayerEnemyAbility_Active_Str_Charge( PlayerEnemy owner )
	{
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.PHYSICAL;
		
		_owner = owner;
		_name = Localization.instance.Get("charge_name");
		_key = "Charge";
		
		_iconName = "pylon_GUI_icon_charge";
       
		_triggerDelay = 0.2f;
        _mvmtSpdMod = 1;
        _atkSpdCoeff = 1;
       	
       	_triggerParticleReference = "Particles/Jane_ChargeTrail";
       	_impactParticleReference = "Particles/ChargeImpact";
	}
	
	public override float DesiredRange 
	{
		get
		{
			return 6;
		}
	}
	
	public override float MaxRange 
	{
		get 
		{
			return 10;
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
		// Doesn't make sense to charge if we can't move, so don't charge
		if (_owner.Stats.MovementSpeed < 0.001f)
		{
			// Returning here leaves _triggered false, so OnDeactivate skips cleanup and no
			// cooldown starts.
			_isFinished = true;
			return;
		}
		
		_energyCost = GetEnergyCost( CurrentLevel );
		
		base.OnActivate();
		
		// Tells OnDeactivate that temporary state exists to undo.
		_triggered = true;
		
		_owner.CannotBeHit = true;
		
		_owner.DisableEnergyRegen( true );
		
		_isFinished = false;
		_hitPlayer = false;
		
		if ( _owner.PlayerEnemyStats.IsDualWielding ) 
		{
			_animationName = "DW_Charge";
		}
		else if ( _owner.PlayerEnemyStats.IsUsingSwordAndShield ) 
		{
			_animationName = "1H_Charge";
		}
		else if ( _owner.PlayerEnemyStats.IsUsingTwoHander ) 
		{
			_animationName = "2H_Charge";
		}
		
		_owner.AnimationComponent.CrossFade( _animationName, 0.2f );
		
		AudioManager.GetInstance().PlaySound( _owner.transform, (AudioClip)ResourceManager.GetResource( "Sounds/Jane/Str Abilities/Jane_Ability_sfx_charge_01" ), 0.5f, 1.3f, 0f);
				
		StatusEffectManager.GetInstance().AddBuff( _owner, Buff.BuffType.ARMOR, BUFF_DURATION, ARMOR_AMOUNT );

		_chargeDuration = 0;
		_originalPos = _owner.transform.position;
		
		Vector3 directionToCharge;
		// A positive TargetDotProduct aims at the target; otherwise the owner charges along its
		// own forward vector.
		if ( _owner.TargetDotProduct > 0f ) {
			directionToCharge = Vector3.Normalize( _owner.Target.transform.position - _owner.transform.position );
		}
		else {
			directionToCharge = _owner.transform.forward;
		}
		
		// The direction keeps its y component, so a height difference to the target tilts the end
		// point.
		_finalPos = _originalPos + ( directionToCharge ) * 10.0f;
		_prevPos = _originalPos;

		// Set up charge effect
        _backTrail = ParticleManager.GetInstance().SpawnParticle( 
																				_triggerParticleResource, 
																				_owner.characterCenter.position, 
																				Quaternion.identity );
		// Each trail is parented so it follows the owner; OnDeactivate destroys all four.
		_backTrail.transform.parent = _owner.characterCenter;
		
		_offhandTrail = ParticleManager.GetInstance().SpawnParticle( 
																				_triggerParticleResource, 
																				_owner.offHand.position, 
																				Quaternion.identity );
		_offhandTrail.transform.parent = _owner.offHand;
		
		_mainhandTrail = ParticleManager.GetInstance().SpawnParticle( 
																				_triggerParticleResource, 
																				_owner.mainHand.position, 
																				Quaternion.identity );
		_mainhandTrail.transform.parent = _owner.mainHand;
		
		_feetTrail = ParticleManager.GetInstance().SpawnParticle( 
																				_triggerParticleResource, 
																				_owner.transform.position, 
																				Quaternion.identity );
		_feetTrail.transform.parent = _owner.transform;		
	}
	
	public override void OnDeactivate()
	{
		// Skips cleanup after an aborted activation or a repeat call.
		if( !_triggered )
		{
			return;
		}
		
		_cooldown = GetCooldown( CurrentLevel );
		
		base.OnDeactivate();
		_triggered = false;

		_owner.AnimationComponent.Stop( _animationName );
        _owner.CannotBeHit = false;

        _owner.DisableEnergyRegen( false );
		
		Object.Destroy( _backTrail );
        Object.Destroy( _offhandTrail );
        Object.Destroy( _mainhandTrail );
        Object.Destroy( _feetTrail );
	}
	
	public override void ActiveTick( float deltaTime )
	{
		Vector3 newPos = Vector3.zero;
		// alpha is derived from elapsed time against the 0 to 0.2 second window, and each axis is
		// eased from _originalPos by the full offset to _finalPos.
		float alpha = FuzzyLogic.IsItMax( _chargeDuration, 0, .2f );
		newPos.x = SoldaTia.Ease( SoldaTia.EasingMode.EaseInOutQuad, 
									_originalPos.x, 
									( _finalPos.x - _originalPos.x ), 
									alpha );
		newPos.y = SoldaTia.Ease( SoldaTia.EasingMode.EaseInOutQuad, 
									_originalPos.y, 
									( _finalPos.y - _originalPos.y ), 
									alpha );
		
		newPos.z = SoldaTia.Ease( SoldaTia.EasingMode.EaseInOutQuad, 
									_originalPos.z, 
									( _finalPos.z - _originalPos.z ), 
									alpha );
        
        // Moving by the difference from the previous eased point makes the summed steps follow the
        // eased path from _originalPos.
        _owner.MoveNavAgent( newPos - _prevPos, false );

        _prevPos = newPos;
		// Time advances after the move, so the first tick eases with zero elapsed time.
		_chargeDuration += deltaTime;
		
		
		// Contact is the two nav radii plus 0.2, e.g. radii 0.5 and 0.5 give 1.2 units.
		if( !_hitPlayer && _owner.DistanceToTarget <= _owner.NavAgentRadius + _owner.Target.NavAgentRadius + 0.2f )
        {
			_hitPlayer = true;
			OnEnemyHit( _owner.Target );
        }

        // The charge ends after 0.2s whether or not it hit the target.
        if ( _chargeDuration >= .2f )
        {
            _isFinished = true;
        }
	}
	
	protected void OnEnemyHit(CombatActor actor)
	{
		// The UnityEngine.Object bool conversion rejects both null and destroyed actors.
		if ( actor )
		{				
			bool isCrit;
			int dmg = CalculateDamage( GetDamageAmount( CurrentLevel ), out isCrit );
			
			if ( actor.WillTakeDamage( _owner, dmg, true, true ) )
			{
				_owner.OnDamageInflicted( actor, this, ref dmg, isCrit, 1.0f );

                ParticleManager.GetInstance().SpawnBloodParticle( actor.chest.position );
				
				if ( isCrit ) {
					CameraManager.GetInstance().ShakeCamera( 4, 0.25f, 0.1f );
				}
			
				StatusEffectManager.GetInstance().AddDebuff( actor, 
					Debuff.DebuffType.STUN, 
					STUN_DURATION,
					null,
					null );
				
				// Play random sound effect
				int soundIndex = NGUITools.RandomRange( 1, 2 );            
				AudioManager.GetInstance().PlaySound( actor.transform, (AudioClip)ResourceManager.GetResource( "Sounds/Global/all_action_sfx_bloodyHitSound_0" + soundIndex ), 1f, Random.Range( 0.85f, 1.15f ), 0f );
			}
		}
	}
}
