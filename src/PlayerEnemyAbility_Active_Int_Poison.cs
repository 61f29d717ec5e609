/*
 * Throws a vial for an AI-controlled caster that bursts into a poison area. OnActivate sets the
 * level's energy cost, starts the toss animation and sound, and fixes the throw target: the
 * current target if it is within MaxRange, otherwise none. After a fixed delay, ActiveTick throws
 * once along an arc, either to that target or to a point 10 units ahead. OnVialBreak then spawns
 * an AbilityTrigger whose TriggerEnter applies POISON to each CombatActor it reports. OnDeactivate
 * applies the level's cooldown and resets _triggered.
 */
using UnityEngine;

public class PlayerEnemyAbility_Active_Int_Poison : PlayerEnemyAbility_Active
{
  private const float DURATION = 5.0f;

  //DoT
  private float _dotWpnDmgMod;

  private float _tickInterval { get { return 1.0f / AbilitySpeed; } }
  private Transform _throwTarget;

  public PlayerEnemyAbility_Active_Int_Poison ( PlayerEnemy owner )
  {
    _abilityStat = AbilStat.INTELLIGENCE;
    _damageType = DmgType.MAGICAL;

    _owner      = owner;

    _name = Localization.instance.Get("deathVial_name");
    _key        = "Death Vial";
    _iconName   = "pylon_GUI_icon_deathVial";
    _animationName = "Toss";
    _triggerDelay = 17f / 60f; 

    _cooldown = 0.0f;
    _energyCost = 60;
    _mvmtSpdMod = 1.0f;
    _atkSpdCoeff = 1.0f;

    _triggerParticleReference = "Particles/DeathVial";
    _impactParticleReference = "Particles/Global_PoisonExplosion";
  }

  public override float MaxRange                    { get{ return 20f; } }
  public override float DesiredRange                { get{ return 10f; } }
  /// <summary>
  /// Returns 1 when energy is within 5 of the level's cost, the remaining cooldown is at most 2 s
  /// and the target is not already poisoned; otherwise returns 0.
  /// </summary>
  public override float ShouldBeUsed                { get { if( _owner.GetCurrentEnergy() >= ( GetEnergyCost( CurrentLevel ) - 5 ) && 
                                                          _currentCooldown <= 2.0f )
			{
				if( !StatusEffectManager.GetInstance().ActorHasDebuff(_owner.Target, Debuff.DebuffType.POISON ) ){
					return (1.0f);
                                }
			}
			return(0.0f); } }

  /// <summary>
  /// Base poison strength per level; TriggerEnter adds the intelligence and magic damage terms on
  /// top.
  /// </summary>
  private float GetPoisonDamage ( int breakpoint )
  {
    switch ( breakpoint )
    {
      case 0:
        return 1.10f;

      case 1:
        return 1.20f;

      case 2:
        return 1.30f;

      case 3:
        return 1.40f;

      case 4:
        return 1.60f;

      case 5:
        return 1.75f;

      default:
        return 1.10f;
    }
  }

  private int GetEnergyCost ( int breakpoint )
  {
    switch ( breakpoint )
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

  private float GetCooldown ( int breakpoint )
  {
    switch ( breakpoint )
    {
      case 0:
        return 10.0f;

      case 1:
        return 9.0f;

      case 2:
        return 8.0f;

      case 3:
        return 6.0f;

      case 4:
        return 4.0f;

      case 5:
        return 2.0f;

      default:
        return 10.0f;
    }
  }

  public override void OnActivate ()
  {
    _energyCost = GetEnergyCost( CurrentLevel );

    base.OnActivate();

    _isFinished = false;

    _owner.AnimationComponent.CrossFade( _animationName, .2f );

    AudioManager.GetInstance().PlaySound( _owner.transform, ( AudioClip )ResourceManager.GetResource("Sounds/Jane/Int Abilities/Jane_Ability_sfx_deathVial_toss_01"), 1.0f, 1.0f);

    // Unlike the Icicles release, this delay (17/60 s, about 0.28 s) is not scaled by
    // AbilitySpeed.
    _currentTriggerDelay = _triggerDelay;

    // The target is chosen once here. Its transform is read again at release, so the throw follows
    // wherever the target has moved by then.
    if ( _owner.DistanceToTarget <= MaxRange )
    {
      _throwTarget = _owner.Target.transform;
    }
    else
    {
      _throwTarget = null;
    }
  }

  public override void OnDeactivate ()
  {
    // Set before base.OnDeactivate so that the base call sees this level's cooldown.
    _cooldown = GetCooldown( CurrentLevel );
    base.OnDeactivate();
    _triggered = false;
  }

  public override void ActiveTick ( float deltaTime )
  {
    if ( _isFinished )
    { return; }

    if ( _currentTriggerDelay <= 0.0f )
    {
      if ( !_triggered )
      {
        if ( _throwTarget ) 
        {
          ThrowVial( _throwTarget.position );
        }
        else
        {
          // With no target in range at activation, or a target transform that no longer exists,
          // the vial lands 10 units ahead of the owner.
          ThrowVial ( _owner.transform.position + ( _owner.transform.forward * 10f ) );
        }

        _triggered = true;
      }
      else if ( !_owner.AnimationComponent.IsPlaying( _animationName ) )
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

  private void ThrowVial ( Vector3 pos )
  {
    Vector3 startPos = _owner.mainHand.position;
    // Matching the heights makes the distance below purely horizontal.
    startPos.y = pos.y;

    // distMod grows with the horizontal distance between 2 and 20 units. Height then spans hand
    // height to 7 units above it, and speed spans 12 to 30, so farther throws arc higher and fly
    // faster.
    float distMod = AI.FuzzyLogic.IsItMax( Vector3.Distance( startPos, pos ), 2.0f, 20f, false );
    float height = AI.FuzzyLogic.Defuzzify( distMod, _owner.mainHand.position.y, _owner.mainHand.position.y + 7.0f );
    float speed = AI.FuzzyLogic.Defuzzify( distMod, 12f, 30f );
    ProjectileManager.LaunchTargetProjectile_Arcing( _triggerParticleReference, _owner.mainHand.position, Quaternion.LookRotation( _owner.transform.forward ), pos, speed, height, null, OnVialBreak, false );
  }

  protected void OnVialBreak ( Vector3 worldPos )
  {
    ParticleManager.GetInstance().SpawnParticle( _impactParticleReference, worldPos );
    AudioManager.GetInstance().PlaySound( worldPos, ( AudioClip )ResourceManager.GetResource("Sounds/Jane/Int Abilities/Jane_Ability_sfx_deathVial_break_01"), 1.0f, 1.0f);
    GameObject obj = ( GameObject ) GameObject.Instantiate( _sphereTrigger, worldPos, Quaternion.identity );
    AbilityTrigger trigger = obj.GetComponent< AbilityTrigger >();
    trigger.Activate( TriggerEnter, null, null, new Vector3( 10f, 10f, 10f ), new Vector3( 10f, 10f, 10f ), 3f, Constants.ENEMY_ATTACK_LAYER );
    ParticleManager.GetInstance().SpawnParticle( "Particles/Jane_DeathVial_Pool", worldPos );
  }

  public void TriggerEnter( GameObject obj )
  {
      if ( obj != null ) 
      {
          CombatActor combatActor = obj.GetComponent<CombatActor>(  );
          if ( combatActor )
          {
            // Strength is the level value plus Intelligence/100 plus MagicDamage/100. For example,
            // level 2 with 50 intelligence and 20 magic damage gives 1.30 + 0.5 + 0.2 = 2.0. The
            // duration passed is DURATION + 0.05, i.e. 5.05.
            StatusEffectManager.GetInstance().AddDebuff( _owner, combatActor, Debuff.DebuffType.POISON, DURATION + 0.05f, GetPoisonDamage( CurrentLevel ) + ( ( _owner.Stats.Intelligence / 100.0f ) + ( _owner.PlayerEnemyStats.MagicDamage / 100.0f ) ), null );
          }
      }
  }
}
