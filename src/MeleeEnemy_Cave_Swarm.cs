using UnityEngine;

/// <summary>
/// Ranged-based cave enemy; only Glob and Growth are used, and Growth is weighted half as heavily
/// as Glob.
/// </summary>
[AddComponentMenu("Pylon/Actors/Enemy/Cave/Swarm")]
public class MeleeEnemy_Cave_Swarm : RangedEnemy
{
	/// <summary>
	/// Per-class counter used to give each swarm a unique game object name.
	/// </summary>
	private static uint _instanceNum = 0;

	public override void Initialize ()
	{
		base.Initialize ();

		// Init movement vars.
		_defaultMovementSpeed = 14.0f;
		_navAgent.speed = MaxMovementSpeed;
		_defaultRunAnimSpeed = 1.0f;
		ANIM_MOVEMENT = "Movement";
		AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;

		// Init hit reaction sounds.
		_hitReactionSounds = new string[] { "Sounds/Cave/Swarm/cave_swarm_sfx_hitReaction01" };
		
		// Init attack ranges.
		_minRange = 3.0f;
		// Keeps a distance band of 3 to 12 units and prefers 10.
		_desiredRange = 10.0f;
		_maxRange = 12.0f;
		
		// Init name.
		if(difficulty == EnemyDifficulty.Elite)
		{
			_name = ActorFactory.RollForEliteName();
		}
		else
		{
			_name = "Cave Swarm";
		}
		gameObject.name = "caveSwarm_" + _instanceNum;
		++_instanceNum;
	}

	protected override void InitializeAbilities ()
	{
		// Init actives.
		_equippedActives = new EnemyAbility_Active[2];
		_equippedActives[0] = new EnemyAbility_Cave_Swarm_Glob(this);
		_equippedActives[1] = new EnemyAbility_Cave_Swarm_Growth(this);
		
		// Tell each ability that I'm equipping it. (gives them a reference to me, so  they can do stuff)
		for(int i = 0; i < _equippedActives.Length; ++i)
		{
			_equippedActives[i].Equip();
		}
	}

	protected override void InitializeAnimations ()
	{
		base.InitializeAnimations();
		
		AnimationComponent["Attack"].layer = 3;
	}

	protected override EnemyAbility_Active ChooseNextAbility()
	{
		// If there's no target, don't try to pick the next ability.
		if(!TargetIsInRange() || _equippedActives == null)
			return null;
		
		// picking next ability.
		float[] states = new float[2];
		
		if(_equippedActives[0].IsOffCooldown) // Glob
			states[0] = 1.0f;
		else
			states[0] = 0.0f;
		
		if(_equippedActives[1].IsOffCooldown) // Growth 
			states[1] = 0.5f;
		
		// The third argument differs from the pack's and ranged's calls; it is passed straight to
		// ChooseState.
		int choice = AI.FuzzyLogic.ChooseState(states.Length, states, false);
		if(choice > -1)
			return _equippedActives[choice];
		
		return null;
	}

	public override void DeadBeginState (string prevStateName)
	{
		// Play sfx.
		
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip) ResourceManager.GetResource("Sounds/Cave/Swarm/cave_swarm_sfx_hitReaction02"), 1.0f, Random.Range(0.85f, 1.15f));
		
		base.DeadBeginState(prevStateName);
	}
}
