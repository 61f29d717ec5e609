/*
 * Sets up a boss with four melee abilities whose selection weights depend on the game difficulty.
 * Its death unlocks an achievement matching the current difficulty and then either respawns a dead
 * player with RespawnLocation.HERE or strips all debuffs from a living one, before the shared
 * death handling runs.
 */
using UnityEngine;

[AddComponentMenu("Pylon/Actors/Enemy/Jungle/Boss")]
public class MeleeEnemy_Jungle_Boss : MeleeEnemy {

	public Transform weaponFront;
	public Transform weaponBack;
	public Transform tornadoFront;
	public Transform tornadoBack;

	override public void Initialize() {
		base.Initialize();
		_defaultMovementSpeed = 10.0f;
		_navAgent.speed = MaxMovementSpeed;
		
		_defaultRunAnimSpeed = 1.0f;
		AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;
		
		_hitReactionSounds = new string[] {
			"Sounds/Jungle/Boss/jungle_boss_sfx_hitReaction_01",
			"Sounds/Jungle/Boss/jungle_boss_sfx_hitReaction_02"
		};
		
		_minRange = 0.0f;
		_maxRange = 10.0f;
		_desiredRange = 6.0f;

		_name = "Onai-Cul";
		gameObject.name = _name;
	}

	override protected void InitializeAbilities() {
		_equippedActives = new EnemyAbility_Active[4];
		
		_equippedActives[0] = new EnemyAbility_Brontosaurus_Swing( this );
		_equippedActives[1] = new EnemyAbility_Brontosaurus_Tornado( this );
		_equippedActives[2] = new EnemyAbility_Brontosaurus_WeaponSlam( this );
		_equippedActives[3] = new EnemyAbility_Brontosaurus_ShieldBash( this );
		
		// Equip the abilities
		for ( int i = 0; i < _equippedActives.Length; i++ ) {
			_equippedActives[i].Equip();
		}
	}
	
	override protected void InitializeAnimations()
	{
		base.InitializeAnimations();

		AnimationComponent["Attack"].layer = 3;
		AnimationComponent["Earthquake"].layer = 3;
		AnimationComponent["ShieldBash"].layer = 3;
		AnimationComponent["Tornado"].layer = 3;
	}
	
	override protected EnemyAbility_Active ChooseNextAbility() {
		if( !TargetIsInRange() || _equippedActives == null ) return null;
		
		// Swing starts at full weight and drops to 0 only while on cooldown, while the other three
		// start at 0 and gain weight only when ready.
		float[] abilityChances = new float[] {
			1.0f,
			0.0f,
			0.0f,
			0.0f
		};

		if( !_equippedActives[0].IsOffCooldown ) {
			abilityChances[0] = 0.0f;
		}
		
		if( _equippedActives[1].IsOffCooldown ) {
			// Any difficulty other than NORMAL doubles each optional weight: with every ability
			// ready, NORMAL gives 1.0, 0.375, 0.125 and 0.25, and HARD gives 1.0, 0.75, 0.25 and
			// 0.5.
			if( Constants.gameDifficulty == Constants.Difficulty.NORMAL ) {
				abilityChances[1] = 0.375f;
			} else {
				abilityChances[1] = 0.75f;
			}
		}
		
		if( _equippedActives[2].IsOffCooldown ) {
			if( Constants.gameDifficulty == Constants.Difficulty.NORMAL ) {
				abilityChances[2] = 0.125f;
			} else {
				abilityChances[2] = 0.25f;
			}
		}
		
		if( _equippedActives[3].IsOffCooldown ) {
			if( Constants.gameDifficulty == Constants.Difficulty.NORMAL ) {
				abilityChances[3] = 0.25f;
			} else {
				abilityChances[3] = 0.5f;
			}
		}
		
		// Choose the next ability
		int abilityToUse = AI.FuzzyLogic.ChooseState( abilityChances.Length, abilityChances, false );
		
		if( abilityToUse != -1 ) {
			return _equippedActives[abilityToUse];
		}
		
		return null;
	}

	override public void DeadBeginState( string prevStateName ) {

		// A difficulty value not listed in these cases unlocks no achievement.
		switch( Constants.gameDifficulty ) {
			case Constants.Difficulty.NORMAL :
				GooglePlayManager.UnlockAchievement( "<ACHIEVEMENT_ID_BOSS_NORMAL>" );
				break;
			case Constants.Difficulty.HARD :
				GooglePlayManager.UnlockAchievement( "<ACHIEVEMENT_ID_BOSS_HARD>" ); 
				break;
			case Constants.Difficulty.VERY_HARD :
				GooglePlayManager.UnlockAchievement( "<ACHIEVEMENT_ID_BOSS_VERY_HARD>" ); 
				break;
		}

		// A player who died during the fight is respawned in place, and a living one loses all
		// debuffs instead.
		if( ActorManager.Player.IsDead() ) {
			ActorManager.Player.Respawn( DeathMenu.RespawnLocation.HERE, true );
		} else {
			// Remove all debuffs
			StatusEffectManager.GetInstance().RemoveAllDebuffsOnActor( ActorManager.Player );
		}

		base.DeadBeginState( prevStateName );
	}
}
