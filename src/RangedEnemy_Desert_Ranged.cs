/*
 * Sets up a ranged enemy with a single spit ability, which it uses whenever the target is in range
 * and the ability is off cooldown. It also plays its hit reaction animation at double speed.
 */
using UnityEngine;
using System;
using AI;

// --------------------------------------------------------------------------------------------
[AddComponentMenu("Pylon/Actors/Enemy/Desert/Ranged")]
public class RangedEnemy_Desert_Ranged : RangedEnemy 
{
	/// <summary>
	/// Shared by every instance, so object names run desertRanged_0, desertRanged_1 and so on.
	/// </summary>
	private static uint _instanceNum = 0;
	
	// Note: Inherited Initialize(), InitializeAnimations(), and InitializeAI() should be called after the below code is executed
	public override void Initialize()
	{
		base.Initialize();
		
		_defaultMovementSpeed = 10.0f;
		_navAgent.speed = MaxMovementSpeed;
		
        _defaultRunAnimSpeed = 1.2f;
        AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;
		
        // Two hit reaction sounds are listed, while DeadBeginState plays a third sound on death.
        _hitReactionSounds = new string[] { "Sounds/Desert/desert_ranged_sfx_hitReaction01", "Sounds/Desert/desert_ranged_sfx_hitReaction02" };

        _minRange = 2.0f;
        _desiredRange = 10.0f;
        _maxRange = 12.0f;

        if (difficulty == EnemyDifficulty.Elite)
            _name = ActorFactory.RollForEliteName();
        else
            _name = "Desert Ranged";

        gameObject.name = "desertRanged_" + _instanceNum;

        ++_instanceNum;
	}

	protected override void InitializeAnimations()
	{
        base.InitializeAnimations();

        // Play the hit reaction animation faster
        AnimationComponent[ANIM_HIT_REACTION].speed = 2f;

        AnimationComponent["Attack"].layer = 3;
	}
	
	protected override void InitializeAbilities()
	{
		_equippedActives = new EnemyAbility_Active[1];
		_equippedActives[0] = new EnemyAbility_Desert_Ranged_PoisonSpit(this);

		_equippedActives[0].Equip();
	}
	
	/// <summary>
	/// There is no weighted pick: with one ability the choice is either that ability or null.
	/// </summary>
	protected override EnemyAbility_Active ChooseNextAbility()
	{
		if(!TargetIsInRange() || _equippedActives == null)
			return null;

        // Try to attack if we are in range 
        if (_equippedActives[0].IsOffCooldown)
            return _equippedActives[0];

		// A null ability selection means no actives could be found during ChooseNextAbility
		return null;
	}
	
	public override void DeadBeginState(string prevStateName)
	{
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Desert/desert_ranged_sfx_hitReaction03"), 1.0f, UnityEngine.Random.Range(0.85f, 1.15f));

        base.DeadBeginState(prevStateName);
	}
}
