/*
 * Creates a vortex for an AI-controlled caster: a projectile flies forward, opens an area that
 * stuns and pulls, and then bursts. OnActivate only sets the energy cost and hands the effect to a
 * new VortexContainer, marking the ability finished at once, so the vortex outlives the cast. Each
 * container runs its own coroutine through travel, active, shrink and cleanup phases and collects
 * the actors it stuns through its trigger callbacks. At the end it calls OnEnemyHit for the burst
 * and removes itself from the static list that holds every live container.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerEnemyAbility_Active_Int_Vortex : PlayerEnemyAbility_Active
{

  public PlayerEnemyAbility_Active_Int_Vortex ( PlayerEnemy owner )
  {
    _abilityStat = AbilStat.INTELLIGENCE;
    _damageType = DmgType.MAGICAL;

    _owner      = owner;

    _name = Localization.instance.Get("vortex_name");
    _key        = "Vortex";
    _iconName   = "pylon_GUI_icon_Vortex";
    _triggerDelay = .2f; 

    _mvmtSpdMod = 1.0f;
    _atkSpdCoeff = 1.0f;

    _triggerParticleReference = null;
    _impactParticleReference = null;
  }

  /// <summary>
  /// Static, so every Vortex ability instance shares it. OnActivate adds entries, and
  /// RemoveActiveVortex removes each one when its container's coroutine ends.
  /// </summary>
  private static List<VortexContainer> _activeVortexes = new List<VortexContainer>();
  public override float MaxRange                    { get{ return 12.0f; } }
  public override float DesiredRange                { get{ return  8.0f; } }
  /// <summary>
  /// Returns 1 when energy is within 10 of the level's cost, the remaining cooldown is at most 5 s
  /// and the target is not stunned; otherwise returns 0.
  /// </summary>
  public override float ShouldBeUsed                {
                                                      	get { if( _owner.GetCurrentEnergy() >= ( GetEnergyCost( CurrentLevel ) - 10 ) &&
                                                          		_currentCooldown <= 5.0f )
																{
																	if( !StatusEffectManager.GetInstance().ActorHasDebuff(_owner.Target, Debuff.DebuffType.STUN ) ){
																		return (1.0f);
                                                                    }
																}
																return(0.0f);
															}
                                                    }

  /// <summary>
  /// Damage multiplier per level for the single burst hit; levels outside 0 to 5 fall back to the
  /// level 0 value.
  /// </summary>
  private float GetDamageAmount ( int breakpoint )
  {
    switch ( breakpoint )
    {
      case 0:
        return 7.50f;

      case 1:
        return 10.0f;

      case 2:
        return 12.50f;

      case 3:
        return 15.00f;

      case 4:
        return 20.00f;

      case 5:
        return 25.00f;

      default:
        return 7.50f;
    }
  }

  private int GetEnergyCost ( int breakpoint )
  {
    switch ( breakpoint )
    {
      case 0:
        return 75;

      case 1:
        return 70;

      case 2:
        return 65;

      case 3:
        return 60;

      case 4:
        return 55;

      case 5:
        return 50;

      default:
        return 75;
    }
  }

  /// <summary>
  /// Cooldown in seconds per level, applied in OnDeactivate.
  /// </summary>
  private float GetCooldown ( int breakpoint )
  {
    switch ( breakpoint )
    {
      case 0:
        return 90.0f;

      case 1:
        return 80.0f;

      case 2:
        return 70.0f;

      case 3:
        return 60.0f;

      case 4:
        return 50.0f;

      case 5:
        return 45.0f;

      default:
        return 90.0f;
    }
  }

  public override void OnActivate ()
  {
    _energyCost = GetEnergyCost( CurrentLevel );

    base.OnActivate();
    // All the work happens at activation: _triggered and _isFinished are both set in this call,
    // and OnDeactivate clears both.
    _triggered = true;

    _activeVortexes.Add( new VortexContainer( _owner, "Particles/Jane_Vortex_Projectile", "Particles/Jane_Vortex_AoE", "Particles/Jane_Vortex_Explosion", _sphereTrigger, OnEnemyHit ) );

    AudioManager.GetInstance().PlaySound( _owner.transform, ( AudioClip )ResourceManager.GetResource("Sounds/Jane/Int Abilities/Jane_Ability_sfx_vortex"), 1.0f, 1.0f);
    _isFinished = true;
  }

  public override void OnDeactivate ()
  {
    _cooldown = GetCooldown( CurrentLevel );
    base.OnDeactivate();
    _triggered = false;
    _isFinished = false;
  }

  protected void OnEnemyHit ( CombatActor actor )
  {
    bool isCrit = false;
    int damageAmount = CalculateDamage( GetDamageAmount( this.CurrentLevel ), out isCrit );
    if ( actor.WillTakeDamage( _owner, damageAmount, true, true ) )
    {
      _owner.OnDamageInflicted( actor, this, ref damageAmount, isCrit );

      // The knockback direction is a random horizontal vector, not one pointing away from the
      // vortex.
      actor.Knockback( new Vector3( Random.Range( -1.0f, 1.0f ), 0, Random.Range( -1.0f, 1.0f ) ), 10.0f, 0.4f );
    }
  }

  public static void RemoveActiveVortex ( VortexContainer vortex )
  {
    _activeVortexes.Remove( vortex );
  }

  public class VortexContainer
  {
    /// <summary>
    /// Seconds to travel from _originalPos to _finalPos.
    /// </summary>
    private const float MOVEMENT_TIME = 0.5f;
    /// <summary>
    /// Seconds for the area's growth, and again for its shrink.
    /// </summary>
    private const float SCALE_TIME = 0.3f;
    private const float VORTEX_RANGE = 10.0f;
    /// <summary>
    /// Units per second that each pulled actor moves toward the area's centre.
    /// </summary>
    private const float VORTEX_PULL_POWER = 13.0f;

    private PlayerEnemy _owner;
    /// <summary>
    /// Actors stunned by this vortex, each listed once, so each receives exactly one RemoveStun at
    /// cleanup.
    /// </summary>
    private List< CombatActor > _victims;
    private DelegateBank.Void_CombatActor _onEnemyHit;

    private GameObject _projectile;
    private GameObject _aoe;
    private GameObject _sphereCollider;

    private string _vortexRef;
    private string _explosionRef;

    private Object _sphereColliderResource;

    private Vector3 _originalPos;
    private Vector3 _finalPos;

    private bool _vortexFinished = false;
    private bool _projectileDone = false;
    private  bool _aoeDone       = false;

    public VortexContainer ( PlayerEnemy owner, string projectileRef, string vortexRef, string explodeRef, Object sphereColliderResource, DelegateBank.Void_CombatActor onEnemyHit )
    {
      _owner = owner;
      _vortexRef = vortexRef;
      _explosionRef = explodeRef;
      _sphereColliderResource = sphereColliderResource;
      _projectile = ParticleManager.GetInstance().SpawnParticle( projectileRef, owner.characterCenter.position + ( owner.transform.forward * 2.0f ) );

      // The start is 2 units ahead of the character centre, the same point where the projectile
      // spawns. The end lies VORTEX_RANGE (10) units further along forward.
      _originalPos = owner.characterCenter.position + ( owner.transform.forward * 2.0f );
      _finalPos = _originalPos + ( owner.transform.forward * VORTEX_RANGE );
      _onEnemyHit = onEnemyHit;
      _victims = new List< CombatActor >();

      // The coroutine drives this container's whole lifetime; nothing else advances it.
      ManagedCoroutine.Create( TickRoutine() );
    }

    private void VortexEnter ( GameObject obj )
    {
      if ( obj == null )
      { return; }
      CombatActor actor = obj.GetComponent< CombatActor >();
      // The Contains check stops an actor that re-enters from being stunned and listed a second
      // time.
      if ( actor && !_victims.Contains( actor ) )
      {
        actor.AddStun( true );
        _victims.Add( actor );
      }
    }

    private void VortexPull ( GameObject obj )
    {
      if ( obj == null )
      { return; }
      CombatActor actor = obj.GetComponent< CombatActor >();
      if ( actor )
      {
        // Position plus offset minus position reduces to the offset alone: VORTEX_PULL_POWER *
        // deltaTime toward the area's centre, e.g. 13 * 0.02 = 0.26 units in a 50 fps frame.
        actor.MoveNavAgent( actor.transform.position + Vector3.Normalize( _aoe.transform.position - actor.transform.position ) * VORTEX_PULL_POWER * Time.deltaTime - actor.transform.position );
      }
    }

    private IEnumerator TickRoutine()
    {
      float moveDuration = 0f;
      float scaleDuration = 0f;
      while ( !_vortexFinished  )
      {
        float deltaTime = Time.deltaTime;

        if ( !_projectileDone ) // moving to the place
        {
          moveDuration += deltaTime;
          Vector3 pos = Vector3.zero;
          // Elapsed time from 0 to MOVEMENT_TIME drives the eased travel on each axis.
          float fuzzyTime = AI.FuzzyLogic.IsItMax( moveDuration, 0f, MOVEMENT_TIME );
          pos.x = SoldaTia.Ease( SoldaTia.EasingMode.EaseOutQuad, _originalPos.x, ( _finalPos.x - _originalPos.x ), fuzzyTime );
          pos.y = SoldaTia.Ease( SoldaTia.EasingMode.EaseOutQuad, _originalPos.y, ( _finalPos.y - _originalPos.y ), fuzzyTime );
          pos.z = SoldaTia.Ease( SoldaTia.EasingMode.EaseOutQuad, _originalPos.z, ( _finalPos.z - _originalPos.z ), fuzzyTime );

          _projectile.transform.position = pos;
          if ( moveDuration >= MOVEMENT_TIME )
          {
            _projectileDone = true;
            // moveDuration is reused as the active area's countdown, so the area lasts 2 s after
            // the projectile arrives.
            moveDuration = 2.0f;
            _aoe = ParticleManager.GetInstance().SpawnParticle( _vortexRef, _finalPos );
            _aoe.transform.localScale = new Vector3( 0.1f, 0.1f, 0.1f );
            _sphereCollider = ( GameObject ) GameObject.Instantiate( _sphereColliderResource, _finalPos, Quaternion.identity );
            // VortexEnter stuns each actor on entry, and VortexPull drags actors inside toward the
            // centre.
            _sphereCollider.GetComponent< AbilityTrigger >().Activate( VortexEnter, VortexPull, null, new Vector3( 20f, 20f, 20f ), Constants.ENEMY_ATTACK_LAYER );
          }
        }
        else if ( !_aoeDone ) // working
        {
          if ( moveDuration <= 0f )
          {
            _aoeDone = true;
            // Resetting scaleDuration restarts the clock for the shrink phase.
            scaleDuration = 0f;
          }
          else
          {
            moveDuration -= deltaTime;
            if ( scaleDuration < SCALE_TIME ) // growing in
            {
              Vector3 scale = Vector3.one;
              float fuzzyTime = AI.FuzzyLogic.IsItMax( scaleDuration, 0f, SCALE_TIME );
              // Grows from 0.1 by 0.9 to full size over SCALE_TIME, which fits inside the 2 s
              // active countdown.
              scale.x = SoldaTia.Ease( SoldaTia.EasingMode.EaseOutQuad, 0.1f, 0.9f, fuzzyTime );
              scale.y = SoldaTia.Ease( SoldaTia.EasingMode.EaseOutQuad, 0.1f, 0.9f, fuzzyTime );
              scale.z = SoldaTia.Ease( SoldaTia.EasingMode.EaseOutQuad, 0.1f, 0.9f, fuzzyTime );
              _aoe.transform.localScale = scale;
              scaleDuration += deltaTime;
            }
          }
        }
        else if ( scaleDuration < SCALE_TIME ) // over
        {
          Vector3 scale = Vector3.one;
          float fuzzyTime = AI.FuzzyLogic.IsItMax( scaleDuration, 0f, SCALE_TIME );
          // Mirrors the growth: from 1.0 by -0.9 back down to 0.1.
          scale.x = SoldaTia.Ease( SoldaTia.EasingMode.EaseOutQuad, 1.0f, -0.9f, fuzzyTime );
          scale.y = SoldaTia.Ease( SoldaTia.EasingMode.EaseOutQuad, 1.0f, -0.9f, fuzzyTime );
          scale.z = SoldaTia.Ease( SoldaTia.EasingMode.EaseOutQuad, 1.0f, -0.9f, fuzzyTime );
          _aoe.transform.localScale = scale;
          scaleDuration += deltaTime;
        }
        else // cleanup!
        { 
          ParticleManager.GetInstance().SpawnParticle( _explosionRef, _finalPos );
          
          // Victims' stuns are released before HitEnemies deals the burst.
          if ( _victims.Count > 0 )
          {
            for ( int i = 0; i < _victims.Count; i++ )
            {
              _victims[ i ].RemoveStun();
            }
          }
          HitEnemies();
          _vortexFinished = true;
        }
        yield return null;
      }

      // After the loop, the container drops its references and removes itself from
      // _activeVortexes. The travel, active and shrink phases add up to about 0.5 + 2.0 + 0.3 s.
      if ( _sphereCollider )
      {
        Object.Destroy( _sphereCollider );
      }
      _projectile = null;
      _aoe = null;
      _sphereColliderResource = null;
      _victims = null;
      _onEnemyHit = null;
      RemoveActiveVortex( this );
    }

    private void HitEnemies ()
    {
      // The burst damages only the owner's current target, and only if it is within 10 units of
      // the vortex it was pulled into.
      if ( _onEnemyHit != null && _owner.Target && Vector3.Distance( _owner.Target.transform.position, _finalPos ) <= VORTEX_RANGE )
      {
        _onEnemyHit( _owner.Target );
      }
    }
  }
}
