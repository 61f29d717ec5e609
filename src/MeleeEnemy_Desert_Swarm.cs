using UnityEngine;
using System;
using AI;

// --------------------------------------------------------------------------------------------
[AddComponentMenu("Pylon/Actors/Enemy/Desert/Swarm")]
public class MeleeEnemy_Desert_Swarm : MeleeEnemy 
{
	private static uint _instanceNum = 0;
	
	// Note: Inherited Initialize(), InitializeAnimations(), and InitializeAI() should be called after the below code is executed
	public override void Initialize()
	{
		base.Initialize();
		
		_defaultMovementSpeed = 14.0f;
		_navAgent.speed = MaxMovementSpeed;
		
        _defaultRunAnimSpeed = 1.0f;
        AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;
		
        _hitReactionSounds = new string[] { "Sounds/Desert/desert_swarm_sfx_hitReaction01" };

        _minRange = 0.0f;
        _desiredRange = 3.0f;
        _maxRange = 4.0f;

        if (difficulty == EnemyDifficulty.Elite)
            _name = ActorFactory.RollForEliteName();
        else
            _name = "Desert Swarm";

        gameObject.name = "desertSwarm_" + _instanceNum;

        ++_instanceNum;
	}
	
	protected override void InitializeAbilities()
	{
		_equippedActives = new EnemyAbility_Active[2];
		_equippedActives[0] = new EnemyAbility_Desert_Swarm_Sting(this);
		_equippedActives[1] = new EnemyAbility_Desert_Swarm_Web(this);

		_equippedActives[0].Equip();
		_equippedActives[1].Equip();
	}
	
	protected override void InitializeAnimations()
	{
        base.InitializeAnimations();

        AnimationComponent["Attack"].layer = (int)SoldaTia.AnimationLayerStates.Attack;
	}
	
	
	protected override EnemyAbility_Active ChooseNextAbility()
	{
		// Out of range nothing is chosen, so cooldowns are only weighed when the target is close
		// enough.
		if(!TargetIsInRange() || _equippedActives == null)
			return null;

        float[] weights = new float[_equippedActives.Length];

        // Try to attack if we are in range
        weights[0] = 1.0f;

        // Zeroing the weight rather than skipping keeps the array aligned with the ability slots.
        if (!_equippedActives[0].IsOffCooldown)
            weights[0] = 0;

        // Only use web if it is off cooldown, otherwise try to attack instead
        if (_equippedActives[1].IsOffCooldown)
            weights[1] = .5f;

		// Returns -1 when every weight is zero, which happens when both abilities are on cooldown.
		int result = FuzzyLogic.ChooseState(weights.Length, weights);
		if(result > -1) // A result equal to -1 means NO ACTIVES!
			return _equippedActives[result];

		// A null ability selection means no actives could be found during ChooseNextAbility
		return null;
	}
	
	public override void DeadBeginState(string prevStateName)
	{
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Desert/desert_swarm_sfx_hitReaction02"), 1.0f, UnityEngine.Random.Range(0.85f, 1.15f));

        base.DeadBeginState(prevStateName);
	}
}
