/*
 * Sets up a melee enemy with a bite, a tail swing and a charge, chosen by distance instead of the
 * shared range check: the bite and tail swing within its maximum range, and the charge only beyond
 * it.
 */
using UnityEngine;

[AddComponentMenu("Pylon/Actors/Enemy/Jungle/Melee")]
public class MeleeEnemy_Jungle_Melee : MeleeEnemy {
	static private uint _instanceNum = 0;
	
	override public void Initialize( ) { 
		base.Initialize();

		_defaultMovementSpeed = 10.0f;
		_navAgent.speed = MaxMovementSpeed;
		
		_defaultRunAnimSpeed = 1.2f;
		AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;
		
		_hitReactionSounds = new string[] {
			"Sounds/Jungle/Melee/jungle_monster_sfx_hitReaction_02"
		};
		
		_minRange = 0.0f;
		_maxRange = 6.0f;
		_desiredRange = 5.0f;

		if( difficulty == EnemyDifficulty.Elite )
			_name = ActorFactory.RollForEliteName();
		else
			_name = "Jungle Melee";
        
		gameObject.name = "jungleMelee_" + _instanceNum;
		_instanceNum++;
	}
	
	override protected void InitializeAbilities() {
		_equippedActives = new EnemyAbility_Active[3];
		
		_equippedActives[0] = new EnemyAbility_Meleesaurus_Bite( this );
		_equippedActives[1] = new EnemyAbility_Meleesaurus_TailSwing( this );
		_equippedActives[2] = new EnemyAbility_Meleesaurus_Charge( this );
		
		// Equip the abilities
		_equippedActives[0].Equip();
		_equippedActives[1].Equip();
		_equippedActives[2].Equip();
	}

	override protected void InitializeAnimations()
	{
		base.InitializeAnimations();

		AnimationComponent["Attack"].layer = 3;
		AnimationComponent["TailSwipe"].layer = 3;
		AnimationComponent["Charge"].layer = 3;
		// The charge animation plays at half its normal rate.
		AnimationComponent["Charge"].speed = 0.5f;
	}
	
	override protected EnemyAbility_Active ChooseNextAbility() {
		// TargetIsInRange is not used here, so the charge can be picked at distances outside the
		// usual attack range.
		if( _equippedActives == null ) return null;
		
		float[] abilityChances = new float[3];
		
		if( _equippedActives[0].IsOffCooldown && DistanceToTarget <= _maxRange ) {
			abilityChances[0] = 1.0f;
		}
		
		if( _equippedActives[1].IsOffCooldown && DistanceToTarget <= _maxRange ) {
			abilityChances[1] = 0.25f;
		}
		
		// With _maxRange at 6, a target at 8 units leaves only Charge eligible, with weight 0.5;
		// at 4 units Bite gets 1.0, TailSwing 0.25 and Charge 0.
		if( _equippedActives[2].IsOffCooldown && DistanceToTarget > _maxRange && DistanceToTarget <= 10.0f ) {
			abilityChances[2] = 0.5f;
		}
		
		// Choose the next ability
		int abilityToUse = AI.FuzzyLogic.ChooseState( abilityChances.Length, abilityChances, false );
		
		if( abilityToUse > -1 ) {
			return _equippedActives[abilityToUse];
		}
		
		return null;
	}
}
