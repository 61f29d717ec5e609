/*
 * Fires a fan of magical icicle projectiles for an AI-controlled caster and slows whatever they
 * hit. OnActivate picks a cast animation from the owner's weapon setup and scales both that
 * animation and the release delay by AbilitySpeed. ActiveTick counts the delay down, fires one 3-,
 * 4- or 5-projectile fan, and then waits for the animation to end before marking the ability
 * finished. Each projectile reports hits through OnTriggerCollision to OnEnemyHit, which deals one
 * projectile's share of the level's damage and applies SLOW. OnDeactivate clears _triggered so
 * that the next activation can fire again.
 */
using UnityEngine;

public class PlayerEnemyAbility_Active_Int_Icicles : PlayerEnemyAbility_Active
{
  private const float SLOW_DURATION = 5.0f;
  /// <summary>
  /// Distance ahead of the owner's chest where every projectile spawns; SpawnPos uses it.
  /// </summary>
  private const float _fireDist = 1f;

  /// <summary>
  /// Projectile speed for every LaunchProjectile call; MaxRange (28) is passed alongside it.
  /// </summary>
  private const float _speed = 24f;

  public PlayerEnemyAbility_Active_Int_Icicles ( PlayerEnemy owner )
  {
    _abilityStat = AbilStat.INTELLIGENCE;
    _damageType = DmgType.MAGICAL;

    _owner      = owner;

    _name = Localization.instance.Get("icicles_name");
    _key        = "Icicles";
    _iconName   = "pylon_GUI_icon_icicles";
    _animationName = "DW_Cast"; 
    // Base release time in seconds, before OnActivate divides it by AbilitySpeed.
    _triggerDelay = .5f;

    _cooldown = 0.0f;
    _mvmtSpdMod = 0.0f;
    _atkSpdCoeff = 2.0f;

    _triggerParticleReference = "Particles/Jane_Icicles";
    _impactParticleReference = "Particles/Jane_Icicles_HitEffect";
  }

  private Vector3 SpawnPos { get { return _owner.chest.position + (_owner.transform.forward * _fireDist); } }
  public override float MaxRange                    { get{ return 28.0f; } }
  public override float DesiredRange                { get{ return 10.0f; } }
  /// <summary>
  /// Scores use only when the owner can pay the current level's energy cost, and returns 0
  /// otherwise. The upper bound handed to Defuzzify drops from 0.6 to 0.3 when the target already
  /// has SLOW, so an already-slowed target makes this ability less attractive.
  /// </summary>
  public override float ShouldBeUsed                { get { if(_owner.GetCurrentEnergy() >= GetEnergyCost(CurrentLevel)) {
      float energyFraction = AI.FuzzyLogic.IsItMax(_owner.GetCurrentEnergy(), GetEnergyCost(CurrentLevel), _owner.PlayerEnemyStats.MaxEnergy);
      if (StatusEffectManager.GetInstance().ActorHasDebuff(_owner.Target, Debuff.DebuffType.SLOW)){
				return AI.FuzzyLogic.Defuzzify(energyFraction, 0.0f, 0.3f);
			} else {
				return AI.FuzzyLogic.Defuzzify(energyFraction, 0.0f, 0.6f);
			} }
			return(0.0f); } }

  /// <summary>
  /// Damage multiplier per level, passed to CalculateDamage. It covers the whole volley, and
  /// OnEnemyHit splits it across the projectiles. Levels outside 0 to 5 fall back to the level 0
  /// value.
  /// </summary>
  private float GetDamageAmount ( int breakpoint )
  {
    switch ( breakpoint )
    {
      case 0:
        return .75f;

      case 1:
        return .85f;

      case 2:
        return .95f;

      case 3:
        return 1.05f;

      case 4:
        return 1.15f;

      case 5:
        return 1.25f;

      default:
        return .75f;
    }
  }

  /// <summary>
  /// Projectile count per level: 3 at levels 0-1, 4 at 2-3, 5 at 4-5. For those levels it matches
  /// the level checks in ActiveTick. It serves only as the damage divisor and share.
  /// </summary>
  private int GetNumProjectiles ( int breakpoint )
  {
    switch ( breakpoint )
    {
      case 0:
      case 1:
        return 3;

      case 2:
      case 3:
        return 4;

      case 4:
      case 5:
        return 5;

      default:
        return 3;
    }
  }

  /// <summary>
  /// Energy cost falls by one per level, from 15 at level 0 to 10 at level 5.
  /// </summary>
  private int GetEnergyCost ( int breakpoint )
  {
    switch ( breakpoint )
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

  public override void OnActivate ()
  {
    // Set before base.OnActivate so that the base call sees this level's cost.
    _energyCost = GetEnergyCost( this.CurrentLevel );

    base.OnActivate();

    // If none of the three weapon flags is set, the previous animation name (initially DW_Cast)
    // stays.
    if (_owner.PlayerEnemyStats.IsDualWielding) {
      _animationName = "DW_Cast";
    } else if (_owner.PlayerEnemyStats.IsUsingSwordAndShield) {
      _animationName = "1H_Cast";
    } else if (_owner.PlayerEnemyStats.IsUsingTwoHander) {
      _animationName = "2H_Cast";
    }

    _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
    _owner.AnimationComponent.CrossFade( _animationName, .2f );

    // Dividing by AbilitySpeed keeps the release in step with the sped-up animation: 0.5 s at
    // speed 1, 0.25 s at speed 2.
    _currentTriggerDelay = _triggerDelay / AbilitySpeed;

    _isFinished = false;
  }

  public override void OnDeactivate ()
  {
    base.OnDeactivate();

    _triggered = false;
  }

  public override void ActiveTick ( float deltaTime )
  {

    if ( _currentTriggerDelay <= 0.0f )
    {
      // _triggered makes the volley fire only once per activation; later ticks just wait for the
      // animation.
      if ( !_triggered )
      {
        _triggered = true;

        // Example: level 3 fails the first test and passes the second, so it fires 4 projectiles.
        if ( CurrentLevel >= 4 )
        {
          Fire5Projectiles();
        }
        else if ( CurrentLevel >= 2 )
        {
          Fire4Projectiles();
        }
        else
        {
          Fire3Projectiles();
        }

        AudioManager.GetInstance().PlaySound( _owner.transform, ( AudioClip )ResourceManager.GetResource( "Sounds/Jane/Int Abilities/Jane_Ability_sfx_icicles_throw_01" ), 1.0f, 1.0f ); 
      }
      else if ( !_owner.AnimationComponent.IsPlaying( _animationName ) )
      {
        _isFinished = true;
      }
    }
    else
    {
      _currentTriggerDelay -= deltaTime;
    }
  }

  protected void OnTriggerCollision( GameObject obj )
  {
    if ( obj.GetComponent< CombatActor >() )
    {
      OnEnemyHit( obj.GetComponent< CombatActor >() );
    }
  }

  private void OnEnemyHit ( CombatActor actor )
  {
    bool isCrit = false;
    int damageAmount = CalculateDamage( GetDamageAmount( this.CurrentLevel ), out isCrit );
    // Splits the volley's damage across the projectiles, rounded, with a floor of 1. Example: 20
    // damage at level 2 gives 20 / 4 = 5 per icicle; 2 damage at level 0 gives 0.67, which is
    // raised to 1.
    damageAmount = Mathf.Max( Mathf.RoundToInt( damageAmount / ( float )GetNumProjectiles( this.CurrentLevel ) ), 1 );
    // Each icicle that lands is judged separately, so one target can be hit and slowed several
    // times by one volley.
    if ( actor.WillTakeDamage( _owner, damageAmount, true, true ) )
    {
      // The final argument is one projectile's share of the volley, e.g. 1/3 at levels 0-1.
      _owner.OnDamageInflicted( actor, this, ref damageAmount, isCrit, 1.0f / GetNumProjectiles( this.CurrentLevel ) );

      StatusEffectManager.GetInstance().AddDebuff( actor, Debuff.DebuffType.SLOW );

      ParticleManager.GetInstance().SpawnParticle( _impactParticleReference, actor.chest.position );

      AudioManager.GetInstance().PlaySound( actor.transform.position, ( AudioClip )ResourceManager.GetResource( "Sounds/Jane/Int Abilities/Jane_Ability_sfx_icicles_impact_01" ), 1.0f, 1.0f );
    }
  }

  private void Fire3Projectiles ()
  {
    // forward + (forward + right) * 0.2 equals 1.2 forward plus 0.2 right, about 9.5 degrees to
    // the right. The next shot mirrors it to the left.
    Vector3 fireDir = _owner.transform.forward + ( ( _owner.transform.forward + _owner.transform.right ) * 0.2f );
    ProjectileManager.LaunchProjectile( _triggerParticleReference, SpawnPos, Quaternion.LookRotation( fireDir ), fireDir, _speed, OnTriggerCollision, false, Constants.ENEMY_ATTACK_LAYER, false, MaxRange );

    fireDir = _owner.transform.forward + ( ( _owner.transform.forward - _owner.transform.right ) * 0.2f );
    ProjectileManager.LaunchProjectile( _triggerParticleReference, SpawnPos, Quaternion.LookRotation( fireDir ), fireDir, _speed, OnTriggerCollision, false, Constants.ENEMY_ATTACK_LAYER, false, MaxRange );

    fireDir = _owner.transform.forward;
    ProjectileManager.LaunchProjectile( _triggerParticleReference, SpawnPos, Quaternion.LookRotation( fireDir ), fireDir, _speed, OnTriggerCollision, false, Constants.ENEMY_ATTACK_LAYER, false, MaxRange );
  }

  private void Fire4Projectiles ()
  {
    // The 0.1 offsets give 1.1 forward plus 0.1 right, about 5.2 degrees off centre, and the 0.2
    // pair sits at about 9.5 degrees. With four icicles there is no straight-ahead shot.
    Vector3 fireDir = _owner.transform.forward + ( ( _owner.transform.forward + _owner.transform.right ) * 0.1f );
    ProjectileManager.LaunchProjectile( _triggerParticleReference, SpawnPos, Quaternion.LookRotation( fireDir ), fireDir, _speed, OnTriggerCollision, false, Constants.ENEMY_ATTACK_LAYER, false, MaxRange );

    fireDir = _owner.transform.forward + ( ( _owner.transform.forward - _owner.transform.right ) * 0.1f );
    ProjectileManager.LaunchProjectile( _triggerParticleReference, SpawnPos, Quaternion.LookRotation( fireDir ), fireDir, _speed, OnTriggerCollision, false, Constants.ENEMY_ATTACK_LAYER, false, MaxRange );

    fireDir = _owner.transform.forward + ( ( _owner.transform.forward + _owner.transform.right ) * 0.2f );
    ProjectileManager.LaunchProjectile( _triggerParticleReference, SpawnPos, Quaternion.LookRotation( fireDir ), fireDir, _speed, OnTriggerCollision, false, Constants.ENEMY_ATTACK_LAYER, false, MaxRange );
    
    fireDir = _owner.transform.forward + ( ( _owner.transform.forward - _owner.transform.right ) * 0.2f );
    ProjectileManager.LaunchProjectile( _triggerParticleReference, SpawnPos, Quaternion.LookRotation( fireDir ), fireDir, _speed, OnTriggerCollision, false, Constants.ENEMY_ATTACK_LAYER, false, MaxRange );
  }

  private void Fire5Projectiles ()
  {
    // Fires the same four angled shots as Fire4Projectiles plus one straight ahead.
    Vector3 fireDir = _owner.transform.forward + ( ( _owner.transform.forward + _owner.transform.right ) * 0.1f );
    ProjectileManager.LaunchProjectile( _triggerParticleReference, SpawnPos, Quaternion.LookRotation( fireDir ), fireDir, _speed, OnTriggerCollision, false, Constants.ENEMY_ATTACK_LAYER, false, MaxRange );

    fireDir = _owner.transform.forward + ( ( _owner.transform.forward - _owner.transform.right ) * 0.1f );
    ProjectileManager.LaunchProjectile( _triggerParticleReference, SpawnPos, Quaternion.LookRotation( fireDir ), fireDir, _speed, OnTriggerCollision, false, Constants.ENEMY_ATTACK_LAYER, false, MaxRange );

    fireDir = _owner.transform.forward;
    ProjectileManager.LaunchProjectile( _triggerParticleReference, SpawnPos, Quaternion.LookRotation( fireDir ), fireDir, _speed, OnTriggerCollision, false, Constants.ENEMY_ATTACK_LAYER, false, MaxRange );

    fireDir = _owner.transform.forward + ( ( _owner.transform.forward + _owner.transform.right ) * 0.2f );
    ProjectileManager.LaunchProjectile( _triggerParticleReference, SpawnPos, Quaternion.LookRotation( fireDir ), fireDir, _speed, OnTriggerCollision, false, Constants.ENEMY_ATTACK_LAYER, false, MaxRange );
    
    fireDir = _owner.transform.forward + ( ( _owner.transform.forward - _owner.transform.right ) * 0.2f );
    ProjectileManager.LaunchProjectile( _triggerParticleReference, SpawnPos, Quaternion.LookRotation( fireDir ), fireDir, _speed, OnTriggerCollision, false, Constants.ENEMY_ATTACK_LAYER, false, MaxRange );
  }
}
