/*
 * Sets up a spear thrower with one ability, returned whenever the target is in range and the
 * ability is off cooldown and null otherwise. It plays a death sound before the shared death
 * handling.
 */
using UnityEngine;

[AddComponentMenu("Pylon/Actors/Enemy/Jungle/Ranged")]
public class RangedEnemy_Jungle_Ranged : RangedEnemy {
	/// <summary>
	/// Static and shared by all instances, so GameObject names count up across every spear thrower
	/// created.
	/// </summary>
	static private uint _instanceNum = 0;
	
	override public void Initialize( ) { 
		base.Initialize();

		_defaultMovementSpeed = 10.0f;
		_navAgent.speed = MaxMovementSpeed;
		
		_defaultRunAnimSpeed = 1.2f;
		AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;

		_hitReactionSounds = new string[] {
			"Sounds/Cave/Ranged/cave_ranged_sfx_hitReaction01"
		};

		// These are the same 2, 10 and 12 range values as the jungle caster.
		_minRange = 2.0f;
		_desiredRange = 10.0f;
		_maxRange = 12.0f;

		if( difficulty == EnemyDifficulty.Elite )
			_name = ActorFactory.RollForEliteName();
		else
			_name = "Jungle Ranged";
		
		gameObject.name = "jungleRanged_" + _instanceNum;
		_instanceNum++;
	}
	
	override protected void InitializeAnimations()
	{
		base.InitializeAnimations();
        
        // Hit reactions play at double speed for this enemy.
        AnimationComponent[ANIM_HIT_REACTION].speed = 2;

		AnimationComponent["Attack"].layer = 3;
	}

	override protected void InitializeAbilities() {
		_equippedActives = new EnemyAbility_Active[1];

		_equippedActives[0] = new EnemyAbility_ThrowSpear( this );
		
		// Equip the abilities
		_equippedActives[0].Equip();
	}
	
	override protected EnemyAbility_Active ChooseNextAbility() {
		if( !TargetIsInRange() || _equippedActives == null ) return null;

		if( _equippedActives[0].IsOffCooldown ) {
			return _equippedActives[0];
		}
		
		return null;
	}

	public override void DeadBeginState( string prevStateName ) {
		// Play death audio
		AudioManager.GetInstance().PlaySound( ActorManager.Player.transform, ResourceManager.GetResource("Sounds/Cave/Ranged/cave_ranged_sfx_hitReaction02") as AudioClip, 1.0f, Random.Range( 0.85f, 1.15f ) );
		
		base.DeadBeginState( prevStateName );
	}
}
