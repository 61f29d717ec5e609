using UnityEngine;

[AddComponentMenu( "Pylon/Actors/Enemy/Cave/Boss" )]
public class MeleeEnemy_Cave_Boss : MeleeEnemy {

    /// <summary>
    /// Scene-assigned attach points for the boss's club, grab and puke abilities.
    /// </summary>
    public Transform clubTransform;
    public Transform grabTransform;
    public Transform pukeTransform;

    public override void Initialize() {
        base.Initialize();

        _defaultMovementSpeed = 8f;
        _navAgent.speed = MaxMovementSpeed;
        _defaultRunAnimSpeed = 0.8f;
        ANIM_MOVEMENT = "Movement";
        AnimationComponent[ ANIM_MOVEMENT ].speed = _defaultRunAnimSpeed;
        _hitReactionSounds = new string[]{
            "Sounds/Cave/Boss/cave_boss_sfx_hitReaction01"
        };

        _minRange = 0f;
        _maxRange = 10f;
        _desiredRange = 7f;

        // Only one boss is expected, so the object gets the display name with no counter.
        _name = "Gerg the Insatiable";
        gameObject.name = _name;
    }

    protected override void InitializeAbilities() {
        _equippedActives = new EnemyAbility_Active[ 5 ];
        _equippedActives[ 0 ] = new EnemyAbility_Cave_Boss_MeleeSwing( this );
        _equippedActives[ 1 ] = new EnemyAbility_Cave_Boss_KnockbackSwing( this );
        _equippedActives[ 2 ] = new EnemyAbility_Cave_Boss_Devour( this );
        _equippedActives[ 3 ] = new EnemyAbility_Cave_Boss_PukeFumes( this );
        _equippedActives[ 4 ] = new EnemyAbility_Cave_Boss_PukeMonsters( this );

        for( int i = 0; i < _equippedActives.Length; i++ ) {
            _equippedActives[ i ].Equip();
        }
    }

    protected override void InitializeAnimations() {
        base.InitializeAnimations();

        // Using AnimationState to override default (global) animation layering...
        // The current implemenation of animation is based on animation priority (first playable non-temporal anim takes precedence),
        // however this default layering & blending means there is going to be some super-imposing of anim tracks when calling PlayNext().
        // It doesn't break the idle to run transition, however it DOES break mid-run attack transition. Forcing this anim to
        // an higher layer (z-index) solves the problem
        AnimationComponent[ "Attack" ].layer = 3;
        AnimationComponent[ "Swing" ].layer = 3;
        AnimationComponent[ "Devour" ].layer = 3;
        AnimationComponent[ "PukeStart" ].layer = 3;
        AnimationComponent[ "PukeLoop" ].layer = 3;
        AnimationComponent[ "PukeEnd" ].layer = 3;

    }

    /// <summary>
    /// Weights when ready: swing 1, knockback 0.5, puke fumes 0.2, devour 0.1, puke monsters 0.1;
    /// with all ready swing is picked 1 in 1.9, about 53%.
    /// </summary>
    protected override EnemyAbility_Active ChooseNextAbility() {
        if( _equippedActives == null || !TargetIsInRange() ) {
            return null;
        }

        float[] choices = new float[ 5 ];

        if( _equippedActives[ 0 ].IsOffCooldown ) {
            choices[ 0 ] = 1f;
        }

        if( _equippedActives[ 1 ].IsOffCooldown ) {
            choices[ 1 ] = 0.5f;
        }

        if( _equippedActives[ 2 ].IsOffCooldown ) {
            choices[ 2 ] = 0.1f;
        }

        if( _equippedActives[ 3 ].IsOffCooldown ) {
            choices[ 3 ] = 0.2f;
        }

        // Puke monsters is never chosen on an arena map.
        if( !Constants.IsArenaMap() && _equippedActives[ 4 ].IsOffCooldown ) {
            choices[ 4 ] = 0.1f;
        }

        int decision = AI.FuzzyLogic.ChooseState( choices.Length, choices, false );
        if( decision > -1 ) {
            return _equippedActives[ decision ];
        }

        return null;
    }

    /// <summary>
    /// Turns the nav agent and minimap icon on only when idle ends, without calling the base
    /// handler.
    /// </summary>
    public override void IdleEndState( string nextStateName ) {
        _navAgent.enabled = true;
        if( minimapIcon ) {
            minimapIcon.SetActive( true );
        }   
    }

    /// <summary>
    /// Only one achievement, matching the current difficulty, is unlocked; other difficulties
    /// unlock none.
    /// </summary>
    public override void DeadBeginState( string prevStateName ) {
        // achievement
        switch ( Constants.gameDifficulty ) {
            case ( Constants.Difficulty.NORMAL ) : {
                GooglePlayManager.UnlockAchievement("ACHIEVEMENT_ID_BOSS_NORMAL");
                break;
                }
            case ( Constants.Difficulty.HARD ) : {
                GooglePlayManager.UnlockAchievement("ACHIEVEMENT_ID_BOSS_HARD");
                break;
                }
            case ( Constants.Difficulty.VERY_HARD) : {
                GooglePlayManager.UnlockAchievement("ACHIEVEMENT_ID_BOSS_VERY_HARD");
                break;
                }
        }

        // always resurrect the wynn for the transition sequence
        if( ActorManager.Player.IsDead() ) {
            ActorManager.Player.Respawn(DeathMenu.RespawnLocation.HERE, true);
        } else {
            // just remove all debuffs on the wynn
            StatusEffectManager.GetInstance().RemoveAllDebuffsOnActor( ActorManager.Player);
        }

        // ugh.. so much spaghetti coding. Really need an elegant way to track all enemies when created and destroyed instead of this kind of hack.
        Enemy[] allEnemies = ActorManager.GetInstance().GetActiveEnemies();
        if( allEnemies != null && allEnemies.Length > 0 ) {
            for( int i = 0; i < allEnemies.Length; i++ ) {
                // Skips empty slots, the boss itself and enemies already dead, so each survivor is
                // gibbed once.
                if( allEnemies[ i ] == null || allEnemies[ i ] == this || allEnemies[ i ].IsDead() ) {
                    continue;
                }
                allEnemies[ i ].InstaGib( true );
            }
        }

        // death scream
        AudioManager.GetInstance().PlaySound( ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource( "Sounds/Cave/Boss/cave_boss_sfx_hitReaction02" ), 1f, 
            Random.Range( 0.85f, 1.15f ), 0f  );
        // Base death runs last, after the player is restored and other enemies are cleared.
        base.DeadBeginState( prevStateName );
    }
}
