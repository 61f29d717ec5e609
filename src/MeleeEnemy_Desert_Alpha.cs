using UnityEngine;

/// <summary>
/// Pack leader that spawns three desert pack units and pulls them into aggro, leash and enrage with
/// its own state.
/// </summary>
[AddComponentMenu("Pylon/Actors/Enemy/Desert/Alpha")]
public class MeleeEnemy_Desert_Alpha : MeleeEnemy
{
	private static uint _instanceNum = 0;

	private MeleeEnemy_Desert_Pack[] _packUnits;

	public override void Initialize ()
	{
		// Spawn pack units before initializing.
		_packUnits = new MeleeEnemy_Desert_Pack[3];
		
		for(int i = 0; i < 3; ++i)
		{
			// Level is drawn around the player's level, then clamped to the enemy level limits.
			int level = Mathf.Clamp(Random.Range(ActorManager.Player.PlayerStats.CurrentLevel-1, ActorManager.Player.PlayerStats.CurrentLevel+1), Constants.GetEnemyMinLevel(), Constants.GetEnemyMaxLevel());

			// PlayMaker's Broadcast Events doesn't seem to propogate down the hierarchy, so I'm manually spawning them and storing references.
			_packUnits[i] = (MeleeEnemy_Desert_Pack) ActorFactory.SpawnEnemy(level, Enemy.EnemyType.Pack, difficulty, this.transform.position, Constants.EnemyStyle.DESERT);
		}

		// Now Initialize
		base.Initialize ();

		// Init movement vars.
		_defaultMovementSpeed = 9.0f;
		_navAgent.speed = MaxMovementSpeed;
		_defaultRunAnimSpeed = 1.5f;
		AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;
		
		// Init hit reaction sounds.
		_hitReactionSounds = new string[] { "Sounds/Cave/Alpha/cave_alpha_sfx_hitReaction01",
			"Sounds/Cave/Alpha/cave_alpha_sfx_hitReaction02",
		};
		
		// Init attack ranges.
		_minRange = 0.0f;
		_desiredRange = 5.0f;
		_maxRange = 6.0f;
		
		// Init name.
		if(difficulty == EnemyDifficulty.Elite)
		{
			_name = ActorFactory.RollForEliteName();
		}
		else
		{
			_name = "Desert Alpha";
		}
		gameObject.name = "desertAlpha_" + _instanceNum;
		++_instanceNum;
	}
	
	protected override void InitializeAbilities ()
	{
		// Init actives.
		_equippedActives = new EnemyAbility_Active[1];
		_equippedActives[0] = new EnemyAbility_Desert_Alpha_Punch(this);

		// Tell each ability that I'm equipping it. (gives them a reference to me, so  they can do stuff)
		for(int i = 0; i < _equippedActives.Length; ++i)
		{
			_equippedActives[i].Equip();
		}
	}

	protected override void InitializeAnimations ()
	{
		base.InitializeAnimations();
		
		// Attack anims.
		AnimationComponent["Attack_Right"].layer = 3;
		AnimationComponent["Attack_Left"].layer = 3;
		AnimationComponent["GroundSlam"].layer = 3;
	}

	protected override EnemyAbility_Active ChooseNextAbility()
	{
		// If there's no target, or I'm not in range, don't try to pick the next ability.
		if(!TargetIsInRange() || _equippedActives == null)
			return null;

		// I'm in range, time to pick an ability.
		
		if(_equippedActives[0].IsOffCooldown) // Punch!
			return _equippedActives[0];

		return null;
	}

	//
	// State Wrappers
	//
	public override void CombatIdleBeginState (string prevStateName)
	{
		// When I aggro, my packmates should aggro as well.
		base.CombatIdleBeginState(prevStateName);

		// Pack members are pulled in only from idle, so units already fighting or leashing keep
		// their own state.
		if(_packUnits == null) return;

		for(int i = 0; i < _packUnits.Length; ++i)
		{
			if(_packUnits[i] != null && _packUnits[i].IsInState("idle"))
			{
				_packUnits[i].OnBecameVisible();
				_packUnits[i].SetTarget(this._target);
				_packUnits[i].GoToState("combatIdle");
			}
		}
	}

	public override void LeashBeginState (string prevStateName)
	{
		// When I leash, my packmates should leash as well.
		base.LeashBeginState(prevStateName);

		if(_packUnits != null && _packUnits.Length > 0)
		{
			for(int u = 0; u < _packUnits.Length; ++ u)
			{
				// Dead units are skipped so they are not revived into the leash state.
				if(_packUnits[u] != null && !_packUnits[u].IsDead())
				{
					_packUnits[u].SetTarget(null);
					_packUnits[u].GoToState("leash");
				}
			}
		}
	}

	public override void DeadBeginState (string prevStateName)
	{
		// When I'm killed, my packmates should go berserk...
		if(_packUnits != null)
		{
			for(int i = 0; i < _packUnits.Length; ++i)
			{
				// Every living pack unit enrages for 5 seconds when the alpha dies.
				if(_packUnits[i] != null && !_packUnits[i].IsInState("dead"))
				{
					_packUnits[i].Enrage();
				}
			}
		}

		// Play sfx.
		AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip) ResourceManager.GetResource("Sounds/Cave/Alpha/cave_alpha_sfx_hitReaction03"), 1.0f, Random.Range(0.85f, 1.15f));

		base.DeadBeginState (prevStateName);
	}
}
