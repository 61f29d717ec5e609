/*
 * Sets up a fast swarm enemy, with a default movement speed of 14, that stings whenever the target
 * is in range and its only ability is off cooldown. It plays an extra sound on death before the
 * shared death handling.
 */
using UnityEngine;

[AddComponentMenu("Pylon/Actors/Enemy/Jungle/Swarm")]
public class MeleeEnemy_Jungle_Swarm : MeleeEnemy {
	/// <summary>
	/// Static and shared by all swarm instances, so names run jungleSwarm_0, jungleSwarm_1 and so
	/// on.
	/// </summary>
	static private uint _instanceNum = 0;
	
	override public void Initialize( ) { 
		base.Initialize();

		_defaultMovementSpeed = 14.0f;
		_navAgent.speed = MaxMovementSpeed;
		
		_defaultRunAnimSpeed = 1.0f;
		AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;
        
		_hitReactionSounds = new string[] {
			"Sounds/Jungle/Swarm/jungle_swarm_sfx_hitReaction_01"
		};

		_minRange = 0.0f;
		_desiredRange = 3.0f;
		_maxRange = 4.0f;

		// Elite swarms take a rolled name from ActorFactory, and all others use the fixed name.
		if( difficulty == EnemyDifficulty.Elite )
			_name = ActorFactory.RollForEliteName();
		else
			_name = "Jungle Swarm";
     
		gameObject.name = "jungleSwarm_" + _instanceNum;
		_instanceNum++;
	}
	
	override protected void InitializeAbilities() {
		_equippedActives = new EnemyAbility_Active[1];

		_equippedActives[0] = new EnemyAbility_MosquitoSwarm_Sting( this );

		// Equip the abilities
		_equippedActives[0].Equip();
	}

	override protected void InitializeAnimations()
	{
		base.InitializeAnimations();

		AnimationComponent["Attack"].layer = 3;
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
		AudioManager.GetInstance().PlaySound( ActorManager.Player.transform, ResourceManager.GetResource("Sounds/Jungle/Swarm/jungle_swarm_sfx_attack_01") as AudioClip, 1.0f, Random.Range( 0.85f, 1.15f ) );
		
		base.DeadBeginState( prevStateName );
	}
}
