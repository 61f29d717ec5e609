using UnityEngine;

[AddComponentMenu( "Pylon/Actors/Enemy/Cave/Melee" )]
public class MeleeEnemy_Cave_Melee : MeleeEnemy {
    /// <summary>
    /// Shared counter for unique melee object names.
    /// </summary>
    static uint _instanceNum = 0;

    public override void Initialize() {
        base.Initialize();

        _defaultMovementSpeed = 10f;
        _navAgent.speed = MaxMovementSpeed;
        _defaultRunAnimSpeed = 1.2f;
        AnimationComponent[ ANIM_MOVEMENT ].speed = _defaultRunAnimSpeed;
        _hitReactionSounds = new string[]{
            "Sounds/Cave/Melee/cave_melee_sfx_attack_01"
        };


        // Desired range 3.5 sits inside the 5 unit max, the cutoff for bite and tail swipe.
        _minRange = 0f;
        _maxRange = 5f;
        _desiredRange = 3.5f;

        if( difficulty == EnemyDifficulty.Elite ) {
            _name = ActorFactory.RollForEliteName();
        } 
        else {
            _name = "Cave Melee";
        }
        gameObject.name = "caveMelee_" + MeleeEnemy_Cave_Melee._instanceNum;
        MeleeEnemy_Cave_Melee._instanceNum++;
    }

    protected override void InitializeAbilities() {
        _equippedActives = new EnemyAbility_Active[ 3 ];
        _equippedActives[ 0 ] = new EnemyAbility_Cave_Melee_Bite( this );
        _equippedActives[ 1 ] = new EnemyAbility_Cave_Melee_TailSwipe( this );
        _equippedActives[ 2 ] = new EnemyAbility_Cave_Melee_Sprint( this );
        for( int i = 0; i < _equippedActives.Length; i++ ) {
            _equippedActives[ i ].Equip();
        }
    }

    protected override void InitializeAnimations() {
        base.InitializeAnimations();

        // Using AnimationState to override default (global) animation layering & blending...
        // The current implemenation of animation is based on animation priority (first playable non-temporal anim takes precedence),
        // however this default layering & blending means there is going to be some super-imposing of anim tracks when calling PlayNext().
        // It doesn't break the idle to run transition, however it DOES break mid-run attack transition. Forcing this anim to
        // an higher layer (z-index) solves the problem
        AnimationComponent[ "Attack" ].layer = 3; AnimationComponent[ "Attack" ].blendMode = AnimationBlendMode.Blend;
        AnimationComponent[ "TailSwipe" ].layer = 3; 
        // The charge animation plays at half speed.
        AnimationComponent[ "Charge" ].layer = 3; AnimationComponent[ "Charge" ].speed = 0.5f;
    }

    /// <summary>
    /// No overall range check here: bite and tail swipe each need the target within max range, but
    /// sprint can be picked at any distance.
    /// </summary>
    protected override EnemyAbility_Active ChooseNextAbility() {
        if( _equippedActives == null ) {
            return null;
        }

        float[] choices = new float[ 3 ];

        if( _equippedActives[ 0 ].IsOffCooldown && DistanceToTarget <= _maxRange  ) {
            choices[ 0 ] = 1f;
        }

        if( _equippedActives[ 1 ].IsOffCooldown && DistanceToTarget <= _maxRange ) {
            choices[ 1 ] = 0.25f;
        }

        if( _equippedActives[ 2 ].IsOffCooldown ) {
            choices[ 2 ] = 0.4f;
        }

        int decision = AI.FuzzyLogic.ChooseState( choices.Length, choices, false );
        if( decision > -1 ) {
            return _equippedActives[ decision ];
        }

        return null;
    }

    public override void DeadBeginState( string prevStateName ) {
        // death scream
        AudioManager.GetInstance().PlaySound( ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource( "Sounds/Cave/Melee/cave_melee_sfx_attack_02" ), 1f, 
            Random.Range( 0.85f, 1.15f ), 0f  );
        base.DeadBeginState( prevStateName );
    }
}
