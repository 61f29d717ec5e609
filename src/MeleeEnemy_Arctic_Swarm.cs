/*
 * Sets up the arctic swarm melee enemy: base initialization first, then its own speeds, hit sound,
 * ranges and a name that depends on difficulty. A two-slot ability array holds the sting and the
 * wind chill, and ChooseNextAbility weighs them by slot index. Death plays a scream before the
 * base death handling.
 */
using UnityEngine;

[AddComponentMenu( "Pylon/Actors/Enemy/Arctic/Swarm" )]
public class MeleeEnemy_Arctic_Swarm : MeleeEnemy {
    /// <summary>
    /// One counter is shared by all swarm instances and only grows, giving the names arcticSwarm_0,
    /// arcticSwarm_1 and so on.
    /// </summary>
    static uint _instanceNum = 0;

    public override void Initialize() {
        base.Initialize();

        _defaultMovementSpeed = 14f;
        _navAgent.speed = MaxMovementSpeed;
        _defaultRunAnimSpeed = 1f;
        AnimationComponent[ ANIM_MOVEMENT ].speed = _defaultRunAnimSpeed;
        _hitReactionSounds = new string[]{
            "Sounds/Desert/desert_swarm_sfx_hitReaction01"
        };


        _minRange = 0f;

        _desiredRange = 3f;
        _maxRange = 4f;

        // Elite swarms get a name rolled by ActorFactory, and others get the fixed label.
        if( difficulty == EnemyDifficulty.Elite ) {
            _name = ActorFactory.RollForEliteName();
        } 
        else {
            _name = "Arctic Swarm";
        }
        gameObject.name = "arcticSwarm_" + MeleeEnemy_Arctic_Swarm._instanceNum;
        MeleeEnemy_Arctic_Swarm._instanceNum++;
    }

    protected override void InitializeAbilities() {
        _equippedActives = new EnemyAbility_Active[ 2 ];
        _equippedActives[ 0 ] = new EnemyAbility_Arctic_Swarm_Sting( this );
        _equippedActives[ 1 ] = new EnemyAbility_Arctic_Swarm_WindChill( this );
        _equippedActives[ 0 ].Equip();
        _equippedActives[ 1 ].Equip();
    }

    protected override void InitializeAnimations() {
        base.InitializeAnimations();

        // Not an override - 'Attack' is a temporary shoe horn placeholder, needed until we replace Attack w/ Bite
        AnimationComponent[ "Attack" ].layer = 3;
    }

    protected override EnemyAbility_Active ChooseNextAbility() {
        if( !TargetIsInRange() || _equippedActives == null ) {
            return null;
        }

        // The sting starts at weight 1 and drops to 0 on cooldown, and the wind chill is 0 until
        // ready, then 0.25. With both ready the weights are {1, 0.25}.
        float[] choices = { 1f, 0f };

        if( !_equippedActives[ 0 ].IsOffCooldown ) {
            choices[ 0 ] = 0f;
        }

        if( _equippedActives[ 1 ].IsOffCooldown ) {
            choices[ 1 ] = 0.25f;
        }

        int decision = AI.FuzzyLogic.ChooseState( choices.Length, choices, false );
        // A negative decision means nothing was chosen, so null is returned.
        if( decision > -1 ) {
            return _equippedActives[ decision ];
        }

        return null;
    }

    public override void DeadBeginState( string prevStateName ) {

        // death scream
        AudioManager.GetInstance().PlaySound( ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource( "Sounds/Desert/desert_swarm_sfx_hitReaction02" ), 1f, 
            Random.Range( 0.85f, 1.15f ), 0f );
        base.DeadBeginState( prevStateName );
    }
}
