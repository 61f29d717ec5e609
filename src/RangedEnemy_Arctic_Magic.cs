/*
 * Sets up the arctic magic ranged enemy on top of RangedEnemy. Initialize runs the base setup,
 * then sets its own speeds, hit sound, ranges and a difficulty-based name. Snowball fills slot 0
 * and blizzard slot 1, and ChooseNextAbility weighs them by those indices. Death plays a scream
 * before the base death handling.
 */
using UnityEngine;

[AddComponentMenu( "Pylon/Actors/Enemy/Arctic/Magic" )]
public class RangedEnemy_Arctic_Magic : RangedEnemy {
    /// <summary>
    /// Shared across instances and only incremented, giving names arcticMagic_0, arcticMagic_1 and
    /// so on.
    /// </summary>
    static uint _instanceNum = 0;

    public override void Initialize() {
        base.Initialize();

        _defaultMovementSpeed = 10f;
        _navAgent.speed = MaxMovementSpeed;
        _defaultRunAnimSpeed = 1.2f;
        AnimationComponent[ ANIM_MOVEMENT ].speed = _defaultRunAnimSpeed;
        _hitReactionSounds = new string[]{
            "Sounds/Desert/desert_magic_sfx_hitReaction01"
        };

        // The range band runs from 2 to 12 with 10 preferred, wider than the melee enemies' band
        // of 0 to 4.
        _minRange = 2f;
        _desiredRange = 10f;
        _maxRange = 12f;

        // Elite instances take a name rolled by ActorFactory, and others get the fixed label.
        if( difficulty == EnemyDifficulty.Elite ) {
            _name = ActorFactory.RollForEliteName();
        } 
        else {
            _name = "Arctic Magic";
        }
        gameObject.name = "arcticMagic_" + RangedEnemy_Arctic_Magic._instanceNum;
        RangedEnemy_Arctic_Magic._instanceNum++;	
    }

    protected override void InitializeAnimations() {
        base.InitializeAnimations();

        // Forcing the attack anims to a higher layer (z-index) keeps them from being blended away mid-run
        AnimationComponent[ "Snowball" ].layer = 3;
        AnimationComponent[ "Blizzard" ].layer = 3;
    }

    protected override void InitializeAbilities() {
        _equippedActives = new EnemyAbility_Active[ 2 ];
        _equippedActives[ 0 ] = new EnemyAbility_Arctic_Magic_Snowball( this );
        _equippedActives[ 1 ] = new EnemyAbility_Arctic_Magic_Blizzard( this );
        _equippedActives[ 0 ].Equip();
        _equippedActives[ 1 ].Equip();
    }

    protected override EnemyAbility_Active ChooseNextAbility() {
        if( !TargetIsInRange() || _equippedActives == null ) {
            return null;
        }

        // The snowball weight is 1 unless it is cooling down, which gives 0. The blizzard weight
        // is 0 until ready, then 0.25. Both ready gives {1, 0.25}.
        float[] choices = { 1f, 0f };

        if( !_equippedActives[ 0 ].IsOffCooldown ) {
            choices[ 0 ] = 0f;
        }

        if( _equippedActives[ 1 ].IsOffCooldown ) {
            choices[ 1 ] = 0.25f;
        }

        int decision = AI.FuzzyLogic.ChooseState( choices.Length, choices, false );
        // A negative decision means no slot was picked, so null is returned.
        if( decision > -1 ) {
            return _equippedActives[ decision ];
        }

        return null;
    }

    public override void DeadBeginState( string prevStateName ) {
        // A random factor between 0.85 and 1.15 goes with each call, so repeated death screams
        // differ.
        AudioManager.GetInstance().PlaySound( ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource( "Sounds/Desert/desert_magic_sfx_hitReaction02" ), 1f, 
            Random.Range( 0.85f, 1.15f ), 0f  );
        base.DeadBeginState( prevStateName );
    }
}
