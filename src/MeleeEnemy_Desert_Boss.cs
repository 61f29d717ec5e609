/*
 * Runs the desert boss. It fights in melee until its health first drops to 40% of maximum, then
 * switches for good to ranged mode, which uses wider ranges and, when the target comes too close,
 * a chance to reposition. Outside arena maps a ready Summon always comes first; otherwise Swipe,
 * PoisonSpit, Leap and Web are weighted by distance, cooldown and mode. On death it unlocks an
 * achievement for the current difficulty, revives a dead player or clears a living player's
 * debuffs, and kills every other active enemy before the base death handling runs.
 */
using UnityEngine;

[AddComponentMenu("Pylon/Actors/Enemy/Desert/Boss")]
public class MeleeEnemy_Desert_Boss : MeleeEnemy
{
	/// <summary>
	/// Set once by TakeDamage and never cleared here; ChooseNextAbility and CheckForStateChange
	/// both read it.
	/// </summary>
	private bool _rangedMode;
	public bool IsInRangedMode
	{
		get { return _rangedMode; }
	}

	public override void Initialize ()
	{
		base.Initialize ();

		// Init movement vars.
		_defaultMovementSpeed = 12.0f;
		_navAgent.speed = MaxMovementSpeed;
		_defaultRunAnimSpeed = 1.0f;
		AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;

		// Init hit reaction sounds.
		_hitReactionSounds = new string[] { "Sounds/Desert/desert_boss_sfx_hitReaction_01"
		};
		
		// Init ranges.
		_minRange = 0.0f;
		_maxRange = 6.0f;
		// Melee window, which ranged mode replaces with 2 / 12 / 15.
		_desiredRange = 4.0f;

		_rangedMode = false;

		// Init name.
		_name = "Neb, Iphidian Sentinel";
		// Uses the display name directly, with no instance counter.
		gameObject.name = _name;
	}
	
	protected override void InitializeAbilities ()
	{
		// Init actives.
		_equippedActives = new EnemyAbility_Active[5];

		// ChooseNextAbility relies on this slot order (0 Leap, 1 Web, 2 Swipe, 3 Summon, 4
		// PoisonSpit), which matches its states array indices.
		_equippedActives[0] = new EnemyAbility_Desert_Boss_Leap(this);

		_equippedActives[1] = new EnemyAbility_Desert_Boss_Web(this);

		_equippedActives[2] = new EnemyAbility_Desert_Boss_Swipe(this);

		_equippedActives[3] = new EnemyAbility_Desert_Boss_Summon(this);

		_equippedActives[4] = new EnemyAbility_Desert_Boss_PoisonSpit(this);

		// Tell each ability that I'm equipping it. (gives them a reference to me, so  they can do stuff)
		for(int i = 0; i < _equippedActives.Length; ++i)
		{
			_equippedActives[i].Equip();
		}
	}

	protected override void InitializeAnimations ()
	{
		base.InitializeAnimations();
		
		// Swipe
		AnimationComponent["Swipe"].layer = 3;
		// AddMixingTransform limits the clip to the chest and its children, so the rest of the
		// body keeps its other animations; Leap gets no mixing transform and drives the whole
		// body.
		AnimationComponent["Swipe"].AddMixingTransform(chest);
		// AoE
		AnimationComponent["Poison"].layer = 3;
		AnimationComponent["Poison"].AddMixingTransform(chest);
		// Leap
		AnimationComponent["Leap"].layer = 3;
		
		// Web Attack
		AnimationComponent["Web"].layer = 3;
		AnimationComponent["Web"].AddMixingTransform(chest);
	}

	protected override EnemyAbility_Active ChooseNextAbility()
	{
		if(_equippedActives == null) return null;

		// Summon highest prio, as long as this isn't an arena map
		// and ability is not on cooldown.
		if(!Constants.IsArenaMap() && _equippedActives[3].IsOffCooldown)
			return _equippedActives[3];

		// picking next ability.
		float[] states = new float[5];
		
		// Swipe and PoisonSpit are weighted by distance alone, with no cooldown check: within 6
		// units Swipe gets 1.0, past 6 and up to 15 PoisonSpit gets it, and beyond 15 neither
		// does.
		if(DistanceToTarget <= 6.0f)
			states[2] = 1.0f;
		else if(DistanceToTarget <= 15.0f)
			states[4] = 1.0f;
		
		// In ranged mode Leap is offered only while the target is inside the desired range: at 8
		// units, with 12 desired, Leap gets 0.6 beside PoisonSpit's 1.0; in melee mode a ready
		// Leap always gets 0.35.
		if(_equippedActives[0].IsOffCooldown) // Leap 
		{
			if(_rangedMode && DistanceToTarget < _desiredRange)
			{
				states[0] = 0.6f;
			}
			else if(!_rangedMode)
			{
				states[0] = 0.35f;
			}
		}
		
		if(_equippedActives[1].IsOffCooldown) // Web 
			states[1] = 0.5f;
		
		int choice = AI.FuzzyLogic.ChooseState(states.Length, states, false);
		if(choice != -1)
			return _equippedActives[choice];

		return null;
	}

	public override int  TakeDamage (CombatActor assailant, int rawDamage, BaseAbility.DmgType damageType, bool wasCrit, bool wasReflected=false, float armorPen=0)
	{
		int realDamage = base.TakeDamage (assailant, rawDamage, damageType, wasCrit, wasReflected, armorPen);
		
		// With MaxHealth 1000 the switch happens on the first hit that leaves 400 or less; the
		// !_rangedMode guard makes it happen only once.
		if(!_rangedMode && _currentHealth <= Stats.MaxHealth * 0.4f)
		{
			_minRange = 2.0f;
			_maxRange = 15.0f;
			_desiredRange = 12.0f;
			_rangedMode = true;
		}
		
		return realDamage;
	}

	protected override bool CheckForStateChange ()
	{
		// Only ranged mode repositions; returning false lets the normal state flow go on.
		if(!_target || !_rangedMode) return false;
		
		// Too close? Maybe reposition.
		if(DistanceToTarget < _desiredRange)
		{
			// The chance is worked out from the current distance over 0 to _desiredRange through
			// the fuzzy helpers and rolled on each check, so a close target does not always cause
			// a reposition.
			float prob = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMin(DistanceToTarget, 0, _desiredRange), 0, 0.5f);
			if(SoldaTia.RollForSuccess(prob))
			{
				GoToState("reposition");
				return true;
			}
		}

		return false;
	}

	public override void DeadBeginState (string prevStateName)
	{
		// Unlock Google Achievement
		
		switch(Constants.gameDifficulty)
		{
		// Difficulties not listed here unlock nothing.
		case Constants.Difficulty.NORMAL:
			GooglePlayManager.UnlockAchievement("ACHIEVEMENT_ID_BOSS_NORMAL");
			break;
		case Constants.Difficulty.HARD:
			GooglePlayManager.UnlockAchievement("ACHIEVEMENT_ID_BOSS_HARD");
			break;
		case Constants.Difficulty.VERY_HARD:
			GooglePlayManager.UnlockAchievement("ACHIEVEMENT_ID_BOSS_VERY_HARD");
			break;
		}

		// If we're dead... revive!
		// Otherwise reset debuffs.

		if(ActorManager.Player.IsDead())
		{
			// A player who died in the fight is revived on the spot when the boss dies.
			ActorManager.Player.Respawn(DeathMenu.RespawnLocation.HERE);
		}
		else
		{
			StatusEffectManager.GetInstance().RemoveAllDebuffsOnActor(ActorManager.Player);
		}

		// Kill any summons.
		Enemy[] summons = ActorManager.GetInstance().GetActiveEnemies();
		if(summons != null && summons.Length > 0)
		{
			for(int i = 0; i < summons.Length; ++i)
			{
				// Only the boss itself is skipped; every other active enemy, not just summons,
				// takes its own MaxHealth as unmitigatable damage credited to the player.
				if(summons[i] == this) continue;

				summons[i].TakeDamage(ActorManager.Player, summons[i].Stats.MaxHealth, BaseAbility.DmgType.UNMITIGATABLE, false, false, 0.0f);
			}
		}

		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip) ResourceManager.GetResource("Sounds/Desert/desert_boss_sfx_hitReaction_02"), 1.0f, Random.Range(0.85f, 1.15f));

		base.DeadBeginState(prevStateName);
	}
}
