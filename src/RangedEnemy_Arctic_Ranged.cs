/*
 * Sets up the arctic ranged spear thrower on top of RangedEnemy. Initialize applies the base
 * setup, then this class's speeds, two hit sounds, ranges and name. The animation setup speeds up
 * the hit reaction and layers the attack. The spear and frozen spear fill slots 0 and 1, and
 * ChooseNextAbility weighs them by index. Death plays a scream before the base death handling.
 */
using UnityEngine;

[AddComponentMenu( "Pylon/Actors/Enemy/Arctic/Ranged" )]
public class RangedEnemy_Arctic_Ranged : RangedEnemy {
    /// <summary>
    /// Counts every ranged instance across the class, producing names arcticRanged_0,
    /// arcticRanged_1 and so on.
    /// </summary>
    static uint _instanceNum = 0;

    public override void Initialize() {
        base.Initialize();

        _defaultMovementSpeed = 10f;
        _navAgent.speed = MaxMovementSpeed;
        _defaultRunAnimSpeed = 1.2f;
        AnimationComponent[ ANIM_MOVEMENT ].speed = _defaultRunAnimSpeed;
        _hitReactionSounds = new string[]{
            "Sounds/Desert/desert_ranged_sfx_hitReaction01",
            "Sounds/Desert/desert_ranged_sfx_hitReaction02"
        };

        // The enemy keeps between 2 and 12 units from its target and prefers 10.
        _minRange = 2f;
        _desiredRange = 10f;
        _maxRange = 12f;

        // An elite name comes from ActorFactory, and any other difficulty gets the fixed label.
        if( difficulty == EnemyDifficulty.Elite ) {
            _name = ActorFactory.RollForEliteName();
        } 
        else {
            _name = "Arctic Ranged";
        }
        gameObject.name = "arcticRanged_" + RangedEnemy_Arctic_Ranged._instanceNum;
        RangedEnemy_Arctic_Ranged._instanceNum++;	
    }

    protected override void InitializeAnimations() {
        base.InitializeAnimations();

        // TEMP - until transition anims exist
        AnimationComponent[ ANIM_HIT_REACTION ].speed = 2f;

        // Not an override - 'Attack' is a temporary shoe horn placeholder, needed until we replace Attack w/ Bite
        AnimationComponent[ "Attack" ].layer = 3;
    }

    protected override void InitializeAbilities() {
        _equippedActives = new EnemyAbility_Active[ 2 ];
        _equippedActives[ 0 ] = new EnemyAbility_Arctic_Ranged_Spear( this );
        _equippedActives[ 1 ] = new EnemyAbility_Arctic_Ranged_FrozenSpear( this );
        _equippedActives[ 0 ].Equip();
        _equippedActives[ 1 ].Equip();
    }

    protected override EnemyAbility_Active ChooseNextAbility() {
        if( !TargetIsInRange() || _equippedActives == null ) {
            return null;
        }

        // The spear starts at 1 and falls to 0 while cooling down, and the frozen spear rises from
        // 0 to 0.25 once ready. With the spear cooling and the frozen spear ready, the weights are
        // {0, 0.25}.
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
        // The scream is played on the player's transform rather than this enemy's, with a random
        // factor between 0.85 and 1.15 on each call.
        AudioManager.GetInstance().PlaySound( ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource( "Sounds/Desert/desert_ranged_sfx_hitReaction03" ), 1f, 
            Random.Range( 0.85f, 1.15f ), 0f );
        base.DeadBeginState( prevStateName );
    }
}
