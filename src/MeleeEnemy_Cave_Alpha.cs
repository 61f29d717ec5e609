/*
 * Sets up the cave alpha melee enemy and the three cave pack units it leads. Initialize spawns the
 * pack before the base setup. The alpha's state changes then drive the pack: entering combat idle
 * wakes untargeted units, leashing clears their targets so a later combat idle wakes them again,
 * and dying stops them burrowing. Enrage empowers the punch, spawns particle trails and an aura,
 * and starts a looping sound. A five-second coroutine then calls EndEnrage, which removes all of
 * these, and repeated Enrage calls restart that timer.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu( "Pylon/Actors/Enemy/Cave/Alpha" )]
public class MeleeEnemy_Cave_Alpha : MeleeEnemy {
    static uint _instanceNum = 0;

    /// <summary>
    /// There are always three slots, filled in Initialize. Slots can later hold dead units, so
    /// every loop checks for null and IsDead.
    /// </summary>
    MeleeEnemy_Cave_Pack[] _packUnits;
    /// <summary>
    /// Holds the running end-of-enrage timer so a new Enrage can kill it and start a fresh one.
    /// </summary>
    ManagedCoroutine _enrageTimer = null;

    /// <summary>
    /// Enrage and EndEnrage both test these with Unity's bool conversion, so effects spawn only
    /// when absent and are cleared to null after being destroyed.
    /// </summary>
    GameObject _enrageTrail_left, _enrageTrail_right, _enrageAura;

    public override void Initialize() {

        _packUnits = new MeleeEnemy_Cave_Pack[ 3 ];
        for ( int i = 0; i < 3; i++ ) {
            // Integer Random.Range excludes its max, so the roll is the player's level or one
            // below. For level 5 that is 4 or 5, then clamped to the enemy level limits.
            int enemyLV = Mathf.Clamp( Random.Range( ActorManager.Player.PlayerStats.CurrentLevel - 1 , ActorManager.Player.PlayerStats.CurrentLevel + 1 ), Constants.GetEnemyMinLevel(), Constants.GetEnemyMaxLevel() );
            // The factory result is cast to the pack type, so a different enemy type would throw
            // here. Each unit spawns at the alpha's position with the alpha's difficulty.
            _packUnits[ i ] = (MeleeEnemy_Cave_Pack)ActorFactory.SpawnEnemy( enemyLV, Enemy.EnemyType.Pack, difficulty, base.transform.position, Constants.EnemyStyle.CAVE );
        }

        base.Initialize();

        _defaultMovementSpeed = 9f;
        _navAgent.speed = MaxMovementSpeed;
        _defaultRunAnimSpeed = 1.5f;
        // Set before it is used to index AnimationComponent below, so the speed applies to the
        // "Movement" state.
        ANIM_MOVEMENT = "Movement"; // anim state is NOT a legacy anim
        AnimationComponent[ ANIM_MOVEMENT ].speed = _defaultRunAnimSpeed;
        _hitReactionSounds = new string[]{
            "Sounds/Cave/Alpha/cave_alpha_sfx_hitReaction01",
            "Sounds/Cave/Alpha/cave_alpha_sfx_hitReaction02"
        };


        _minRange = 0f;
        _desiredRange = 5f;
        _maxRange = 6f;

        if( difficulty == EnemyDifficulty.Elite ) {
            _name = ActorFactory.RollForEliteName();
        } 
        else {
            _name = "Cave Alpha";
        }
        gameObject.name = "caveAlpha_" + MeleeEnemy_Cave_Alpha._instanceNum;
        MeleeEnemy_Cave_Alpha._instanceNum++;
    }

    protected override void InitializeAbilities() {
        _equippedActives = new EnemyAbility_Active[ 2 ];
        _equippedActives[ 0 ] = new EnemyAbility_Cave_Alpha_Punch( this );
        _equippedActives[ 1 ] = new EnemyAbility_Cave_Alpha_Stomp( this );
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
        AnimationComponent[ "AttackRight" ].layer = 3; AnimationComponent[ "AttackRight" ].blendMode = AnimationBlendMode.Blend;
        AnimationComponent[ "AttackLeft" ].layer = 3; AnimationComponent[ "AttackLeft" ].blendMode = AnimationBlendMode.Blend;
        // Unlike the two attack anims, the ground slam only gets the higher layer and keeps its
        // default blend mode.
        AnimationComponent[ "GroundSlam" ].layer = 3;

    }

    protected override EnemyAbility_Active ChooseNextAbility() {
        if( !TargetIsInRange() || _equippedActives == null ) {
            return null;
        }

        // Weights default to 0. The punch gets 1 and the stomp 0.5 when off cooldown, so with both
        // ready the punch carries twice the stomp's weight.
        float[] choices = new float[ 2 ];

        if( _equippedActives[ 0 ].IsOffCooldown ) {
            choices[ 0 ] = 1f;
        }

        if( _equippedActives[ 1 ].IsOffCooldown ) {
            choices[ 1 ] = 0.5f;
        }

        int decision = AI.FuzzyLogic.ChooseState( choices.Length, choices, true );
        if( decision > -1 ) {
            return _equippedActives[ decision ];
        }

        return null;
    }

    public override void CombatIdleBeginState( string prevStateName ) {
        base.CombatIdleBeginState( prevStateName );
        // pack wake up!
        if( _packUnits != null && _packUnits.Length > 0 ) {
            for( int i = 0; i < _packUnits.Length; i++ ) {
                // play initial fly in...
                if( _packUnits[ i ] != null && !_packUnits[ i ].IsDead() && _packUnits[ i ].GetTarget() == null ) {
                    _packUnits[ i ].OnBecameVisible();
                    _packUnits[ i ].SetTarget( _target ); // MUST set this manually, since it doesn't auto acquire through state transitions...
                    _packUnits[ i ].GoToState( "combatIdle" );
                }
            }
        }
    }

    public override void LeashBeginState( string prevStateName ) {
        base.LeashBeginState( prevStateName );

        if( _packUnits != null && _packUnits.Length > 0 ) {
            for( int i = 0; i < _packUnits.Length; i++ ) {
                if( _packUnits[ i ] != null && !_packUnits[ i ].IsDead() ) {
                    // Clearing the target matters because CombatIdleBeginState only wakes units
                    // whose target is null.
                    _packUnits[ i ].SetTarget( null ); // HACK
                    _packUnits[ i ].GoToState( "leash" );
                }
            }
        }
    }

    public override void DeadBeginState( string prevStateName ) {
        if( _packUnits != null ) {
            for( int i = 0; i < _packUnits.Length; i++ ) {
                if( _packUnits[ i ] != null && !_packUnits[ i ].IsDead() ) {
                    // Only living units are told; dead or missing slots are skipped.
                    _packUnits[ i ].PreventBurrowing();
                }
            }
        }
        // death scream
        AudioManager.GetInstance().PlaySound( ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource( "Sounds/Cave/Alpha/cave_alpha_sfx_hitReaction03" ), 1f, 
            Random.Range( 0.85f, 1.15f ), 0f  );
        base.DeadBeginState( prevStateName );
    }

    public void Enrage() {
        // Whether or not a timer is running, a new one is created. A running timer is killed
        // first, so the enrage always ends five seconds after the latest call.
        if( _enrageTimer != null && _enrageTimer.IsRunning ) {
            _enrageTimer.Kill();
            _enrageTimer = ManagedCoroutine.Create( enrageRoutine() );
        }
        else {
            _enrageTimer = ManagedCoroutine.Create( enrageRoutine() ); 
        }
        ( (EnemyAbility_Cave_Alpha_Punch)_equippedActives[ 0 ] ).Enrage( true );

        if( !_enrageTrail_left ) {
            // Each trail is spawned at a hand's position with that hand passed as the last
            // argument.
            _enrageTrail_left = ParticleManager.GetInstance().SpawnParticle( ResourceManager.GetResource( "Particles/CaveAlpha_EnrageTrail" ), offHand.transform.position, Quaternion.identity, offHand );
        }
        if( !_enrageTrail_right ) {        
            _enrageTrail_right = ParticleManager.GetInstance().SpawnParticle( ResourceManager.GetResource( "Particles/CaveAlpha_EnrageTrail" ), mainHand.transform.position, Quaternion.identity, mainHand );
        }
        if( !_enrageAura ) {        
            _enrageAura = ParticleManager.GetInstance().SpawnParticle( ResourceManager.GetResource( "Particles/CaveAlpha_EnrageAura" ), base.transform.position, Quaternion.identity, base.transform );
        }

        AudioManager.GetInstance().PlaySound_Looping( ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource( "Sounds/Cave/Alpha/cave_alpha_sfx_enrageLoop" ), 1f, 
            Random.Range( 0.85f, 1.15f ) );
    }

    /// <summary>
    /// Waits five seconds and then calls EndEnrage.
    /// </summary>
    IEnumerator enrageRoutine() {
        yield return new WaitForSeconds( 5f ); // TEMP - hard coding :(
        EndEnrage();
    }

    public void EndEnrage() {
        ( (EnemyAbility_Cave_Alpha_Punch)_equippedActives[ 0 ] ).Enrage( false );

        if( _enrageTrail_left ) {
            Destroy( _enrageTrail_left );
            _enrageTrail_left = null;
        }

        if( _enrageTrail_right ) {
            Destroy( _enrageTrail_right );
            _enrageTrail_right = null;
        }

        if ( _enrageAura ) {
            Destroy( _enrageAura );
            _enrageAura = null;
        }

        // Stopped by this name, which matches the file name of the clip started in Enrage.
        AudioManager.GetInstance().StopSound_Looping( "cave_alpha_sfx_enrageLoop" );
    }

    /// <summary>
    /// Calls Enrage on each pack unit that is present and alive.
    /// </summary>
    public void EnragePack() {
        if( _packUnits != null && _packUnits.Length > 0 ) {
            for( int i = 0; i < _packUnits.Length; i++ ) {
                if( _packUnits[ i ] != null && !_packUnits[ i ].IsDead() ) {
                    _packUnits[ i ].Enrage(); // TEMP - should tell all the children to watch the enrage stateChanged event, no?
                }
            }
        }
    }
}
