/*
 * Sets up the arctic pack melee enemy on top of MeleeEnemy. Initialize runs the base setup first
 * and then overwrites speeds, hit sounds, ranges and names. InitializeAbilities fills a two-slot
 * array that ChooseNextAbility reads by index, so slot 0 is the swipe and slot 1 the double swipe.
 * On death the double swipe's activate/deactivate pair runs before the base death handling.
 */
using UnityEngine;
using System.Collections.Generic;

[ AddComponentMenu( "Pylon/Actors/Enemy/Arctic/Pack" ) ]
public class MeleeEnemy_Arctic_Pack : MeleeEnemy {
    /// <summary>
    /// Static, so every pack instance shares it and it only counts up: GameObject names run
    /// arcticPack_0, arcticPack_1 and so on.
    /// </summary>
    static uint _instanceNum = 0;

    static UnityEngine.Object _frenzyAuraResource {
        get {
            return ResourceManager.GetResource( "Particles/Velociraptor_Frenzy_Aura" );
        }
    }

    static UnityEngine.Object _frenzyTrailResource {
        get {
            return ResourceManager.GetResource( "Particles/Velociraptor_Frenzy_Trail" );
        }
    }

    List<GameObject> _frenzyFX;

    public override void Initialize() {
        base.Initialize();

        // TEMP - totally just made up
        _defaultMovementSpeed = 12f;
        // Read after _defaultMovementSpeed is assigned, so the agent is set once this class's
        // value is in place.
        _navAgent.speed = MaxMovementSpeed;
        _defaultRunAnimSpeed = 1.5f;
        AnimationComponent[ ANIM_MOVEMENT ].speed = _defaultRunAnimSpeed;
        _hitReactionSounds = new string[]{
            "Sounds/Desert/desert_monster_sfx_hit_01"
        };


        _minRange = 0f;

        _desiredRange = 3f;
        _maxRange = 4f;

        _name = "Arctic Pack";
        base.gameObject.name = "arcticPack_" + _instanceNum;
        _instanceNum++;
    }

    protected override void InitializeAbilities() {
        _equippedActives = new EnemyAbility_Active[ 2 ];
        _equippedActives[ 0 ] = new EnemyAbility_Arctic_Pack_Swipe( this );
        _equippedActives[ 1 ] = new EnemyAbility_Arctic_Pack_DoubleSwipe( this );
        _equippedActives[ 0 ].Equip();
        _equippedActives[ 1 ].Equip();
    }

    protected override void InitializeAnimations() {
        base.InitializeAnimations();

        // Not an override - 'Attack' is a temporary shoe horn placeholder, needed until we replace Attack w/ Scratch/DoubleScratch
        AnimationComponent[ "Attack" ].layer = 3;
    }

    protected override EnemyAbility_Active ChooseNextAbility() {
        // An out-of-range target or a missing ability array returns null before any weighing.
        if( !TargetIsInRange() || _equippedActives == null ) {
            return null;
        }

        // Slot weights: the swipe starts at 1 and drops to 0 while cooling down, and the double
        // swipe becomes 0.25 once ready. Both ready gives {1, 0.25}, and both cooling gives {0,
        // 0}.
        float[] choices = { 1f, 0f };

        if( !_equippedActives[ 0 ].IsOffCooldown ) {
            choices[ 0 ] = 0f;
        }

        if( _equippedActives[ 1 ].IsOffCooldown ) {
            choices[ 1 ] = 0.25f;
        }

        int decision = AI.FuzzyLogic.ChooseState( choices.Length, choices, false );
        // A negative result means no slot was picked, so null is returned.
        if( decision > -1 ) {
            return _equippedActives[ decision ];
        }

        return null;
    }

    public void Enrage() {
    }

    public override void DeadBeginState( string prevStateName ) {

        // temp since we handle dmg on event markers, which are not triggered when stunned
        _equippedActives[ 1 ].OnActivate();
        _equippedActives[ 1 ].OnDeactivate();

        // death scream
        AudioManager.GetInstance().PlaySound( ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource( "Sounds/Desert/desert_meleeAlphaRangeMagic_sfx_hit_death_01" ), 1f, 
            Random.Range( 0.85f, 1.15f ), 0f );
        base.DeadBeginState( prevStateName );
    }
}
