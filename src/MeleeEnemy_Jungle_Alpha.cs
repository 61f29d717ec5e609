/*
 * Builds a pack leader that spawns three pack units at its own position when initialized and keeps
 * them in an array so its state changes can drive them. Entering combat idle pulls idle pack units
 * onto its target, leashing sends living units back with no target, and its death enrages the pack
 * units not yet dead. In combat it picks between a punch and a stomp by weighted chance, but only
 * when the target is in range.
 */
using UnityEngine;

[AddComponentMenu("Pylon/Actors/Enemy/Jungle/Alpha")]
public class MeleeEnemy_Jungle_Alpha : MeleeEnemy {
	/// <summary>
	/// Shared by every Alpha instance and only ever incremented, so each Alpha gets a distinct
	/// GameObject name such as jungleAlpha_0, then jungleAlpha_1.
	/// </summary>
	static private uint _instanceNum = 0;
	/// <summary>
	/// Stays null until Initialize runs, and the state handlers below check for null before walking
	/// it.
	/// </summary>
	private MeleeEnemy_Jungle_Pack[] _packUnits = null;

	override public void Initialize( ) { 
		_packUnits = new MeleeEnemy_Jungle_Pack[3];
		for ( int i = 0; i < 3; i++ ) {
			// Unity's integer Random.Range excludes its upper bound, so at player level 5 this
			// yields 4 or 5, which is then clamped into the enemy level limits.
			int level = Mathf.Clamp( Random.Range(ActorManager.Player.PlayerStats.CurrentLevel - 1, ActorManager.Player.PlayerStats.CurrentLevel + 1), Constants.GetEnemyMinLevel(), Constants.GetEnemyMaxLevel());
			_packUnits[i] = (MeleeEnemy_Jungle_Pack)ActorFactory.SpawnEnemy( level, EnemyType.Pack, difficulty, transform.position, Constants.EnemyStyle.JUNGLE);
		}
		base.Initialize();

		_defaultMovementSpeed = 9.0f;
		_navAgent.speed = MaxMovementSpeed;

		_defaultRunAnimSpeed = 1.5f;
		AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;

		_hitReactionSounds = new string[] {
			"Sounds/Jungle/Alpha/jungle_alphaRangeMelee_sfx_hitReaction_01"
		};

		_minRange = 0.0f;
		_desiredRange = 5.0f;
		_maxRange = 6.0f;

		if (difficulty == EnemyDifficulty.Elite)
			_name = ActorFactory.RollForEliteName();
		else
			_name = "Jungle Alpha";

		gameObject.name = "jungleAlpha_" + _instanceNum;
		_instanceNum++;
	}
	
	override protected void InitializeAbilities() {
		_equippedActives = new EnemyAbility_Active[2];

		_equippedActives[0] = new EnemyAbility_Triceraboss_Punch( this );
		_equippedActives[1] = new EnemyAbility_Triceraboss_Stomp( this );

		// Equip the abilities
		_equippedActives[0].Equip();
		_equippedActives[1].Equip();
	}

	override protected void InitializeAnimations()
	{
		base.InitializeAnimations();

		AnimationComponent["Attack_Right"].layer = 3;
		AnimationComponent["Attack_Left"].layer = 3;
		AnimationComponent["GroundSlam"].layer = 3;
	}

	override protected EnemyAbility_Active ChooseNextAbility() {
		if( !TargetIsInRange() || _equippedActives == null ) return null;

		float[] abilityChances = new float[2];

		// Punch is the preferred ability
		if( _equippedActives[0].IsOffCooldown ) {
			abilityChances[0] = 1.0f;
		}
		
		// Stomp is of less preference
		if( _equippedActives[1].IsOffCooldown ) {
			abilityChances[1] = 0.25f;
		}

		// Choose the next ability
		int abilityToUse = AI.FuzzyLogic.ChooseState( abilityChances.Length, abilityChances, false );
		
		if( abilityToUse != -1 ) {
			return _equippedActives[abilityToUse];
		}

		return null;
	}
	
	/// <summary>
	/// Destroys the GameObjects of pack units that are still alive and skips dead or missing ones;
	/// the array keeps its references afterwards.
	/// </summary>
	public void DestroyPack() {
		if( _packUnits != null && _packUnits.Length > 0 ) {
			for ( int i = 0; i < _packUnits.Length; i++ ) {
				if( _packUnits[i] != null && !_packUnits[i].IsDead() ){
					Destroy( _packUnits[i].gameObject );
				}
			}
		}
	}

	public override void CombatIdleBeginState(string prevStateName) {
		base.CombatIdleBeginState( prevStateName );
		if( _packUnits == null ) return;
		for ( int i = 0; i < _packUnits.Length; i++ ) {
			// Only units still in the idle state are pulled in, each given the Alpha's current
			// target before switching to combatIdle, while units already fighting are left alone.
			if( _packUnits[i] != null && _packUnits[i].IsInState("idle") ){
				_packUnits[i].OnBecameVisible();
				_packUnits[i].SetTarget( _target );
				_packUnits[i].GoToState("combatIdle");
			}
		}

	}

	/// <summary>
	/// Living pack units drop their target and leash along with the Alpha.
	/// </summary>
	public override void LeashBeginState(string prevStateName) {
		base.LeashBeginState( prevStateName );

		if( _packUnits != null && _packUnits.Length > 0 ) {
			for ( int i = 0; i < _packUnits.Length; i++ ) {
				if( _packUnits[i] != null && !_packUnits[i].IsDead() ){
					_packUnits[i].SetTarget( null );
					_packUnits[i].GoToState("leash");
				}
			}
		}
	}

	public override void DeadBeginState( string prevStateName ) {

		if( _packUnits != null ) {
			for ( int i = 0; i < _packUnits.Length; i++ ) {
				// Enrages every pack unit not already in the dead state before the Alpha's own
				// death handling runs in base.DeadBeginState.
				if( _packUnits[i] != null && !_packUnits[i].IsInState("dead") ){
					_packUnits[i].Enrage();
				}
			}
		}

		// Play death audio
		AudioManager.GetInstance().PlaySound( ActorManager.Player.transform, ResourceManager.GetResource("Sounds/Cave/Alpha/cave_alpha_sfx_hitReaction03") as AudioClip, 1.0f, Random.Range( 0.85f, 1.15f ) );

		base.DeadBeginState( prevStateName );
	}
}
