/*
 * Sets up a ranged caster with a slow and a lightning spell, chosen by weight whenever the target
 * is in range. It plays a death sound before the shared death handling.
 */
using UnityEngine;

[AddComponentMenu("Pylon/Actors/Enemy/Jungle/Magic")]
public class RangedEnemy_Jungle_Magic : RangedEnemy {
	static private uint _instanceNum = 0;
	
	override public void Initialize( ) { 
		base.Initialize();

		_defaultMovementSpeed = 10.0f;
		_navAgent.speed = MaxMovementSpeed;
		
		_defaultRunAnimSpeed = 1.2f;
		AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;
		
		_hitReactionSounds = new string[] {
			"Sounds/Jungle/Magic/jungle_monster_sfx_hitReaction_03"
		};

		// A minimum of 2, desired 10 and maximum 12 give a wider range band than any melee enemy
		// set up here.
		_minRange = 2.0f;
		_desiredRange = 10.0f;
		_maxRange = 12.0f;

		if( difficulty == EnemyDifficulty.Elite )
			_name = ActorFactory.RollForEliteName();
		else
			_name = "Jungle Magic";

		gameObject.name = "jungleMagic_" + _instanceNum;
		_instanceNum++;
	}
	
	override protected void InitializeAnimations()
	{
		base.InitializeAnimations();

		AnimationComponent["Slow"].layer = 3;
		AnimationComponent["Lightning"].layer = 3;
	}

	override protected void InitializeAbilities() {
		_equippedActives = new EnemyAbility_Active[2];
        
        _equippedActives[0] = new EnemyAbility_Wizardactyl_Slow( this );
        _equippedActives[1] = new EnemyAbility_Wizardactyl_Lightning( this );

		// Equip the abilities
		_equippedActives[0].Equip();
		_equippedActives[1].Equip();
	}

	override protected EnemyAbility_Active ChooseNextAbility() {
		if( !TargetIsInRange() || _equippedActives == null ) return null;

		// Slow starts at 1.0 and goes to 0 on cooldown, and Lightning starts at 0 and becomes 0.75
		// when ready, so with both ready the weights are 1.0 against 0.75.
		float[] abilityChances = new float[2] { 1.0f, 0.0f };
		
		if( !_equippedActives[0].IsOffCooldown ) {
			abilityChances[0] = 0.0f;
		}

		if( _equippedActives[1].IsOffCooldown ) {
			abilityChances[1] = 0.75f;
		}

		// Choose the next ability
		int abilityToUse = AI.FuzzyLogic.ChooseState( abilityChances.Length, abilityChances, false );
		
		// Any negative result from ChooseState yields no ability.
		if( abilityToUse > -1 ) {
			return _equippedActives[abilityToUse];
		}
		
		return null;
	}

	public override void DeadBeginState( string prevStateName ) {
		// Play death audio
		AudioManager.GetInstance().PlaySound( ActorManager.Player.transform, ResourceManager.GetResource("Sounds/Cave/Magic/cave_magic_sfx_hitReaction02") as AudioClip, 1.0f, Random.Range( 0.85f, 1.15f ) );

		base.DeadBeginState( prevStateName );
	}
}
