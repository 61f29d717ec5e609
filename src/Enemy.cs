/*
 * Provides the shared base for enemy actors. It covers setup, a name-keyed state machine, damage
 * and healing, visibility tracking and the boss HUD. One of the Initialize overloads sets type,
 * difficulty and stats, and the shared Initialize then builds the states and enters idle. Each
 * Tick clears the cached distance and direction to the target. Unless the enemy is stunned, it
 * then ticks idle abilities, elite affixes and the state machine. State handlers switch state by
 * name through GoToState, and damage, stun and aggro calls from outside force switches too.
 * Subclasses override the virtual handlers, ChooseNextAbility and CheckForStateChange.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Enemy : CombatActor
{
	public enum EnemyType
	{
		None = 0,
		Ranged = 1,
		Melee = 2,
		Magic = 3,
		Alpha = 4,
		Pack = 5,
		Swarm = 6,
		JungleBoss = 7,
		DesertBoss = 8,
		CaveBoss = 9,
		FinalBoss = 10,
		ArcticBoss = 11
	}

	/// <summary>
	/// Several HUD handlers below treat None the same as Normal, so neither shows boss status
	/// icons.
	/// </summary>
	public enum EnemyDifficulty
	{
		None = -1,
		Normal = 0,
		Elite = 1,
		Boss = 2
	}

	/// <summary>
	/// NONE entries are skipped both when elite abilities are built and when the affix text for the
	/// boss bar is composed.
	/// </summary>
	public enum EliteAffixes
	{
		NONE = 0,
		KNOCKBACK = 1,
		FREEZING = 2,
		TELEPORT = 3,
		POISON = 4,
		MAGNETIC = 5,
		FAST = 6,
		LIFESTEAL = 7,
		BURNING = 8,
		VENGEFUL = 9,
		RUNNER = 10,
		SUMMONER = 11
	}

	[HideInInspector]
	public EnemyType enemyType;

	[HideInInspector]
	public EnemyDifficulty difficulty;

	protected string _spawnName;

	protected StateMachine _stateMachine;

	protected PlayerActor _target;

	/// <summary>
	/// Set periodically by Tick from the interval countdown and cleared by CombatIdleTick when it
	/// runs the CheckForStateChange hook.
	/// </summary>
	protected bool _checkForStateChange;

	protected float _checkStateInterval;

	protected float _currentCheckStateInterval;

	/// <summary>
	/// _maxRange decides TargetIsInRange and is the upper bound of the speed falloff in
	/// TickMovement. _desiredRange is the stand-off distance used for movement destinations.
	/// </summary>
	protected float _minRange;

	protected float _maxRange;

	protected float _desiredRange;

	/// <summary>
	/// Countdown set on death; the corpse starts sinking toward _deathSinkLocation only once it
	/// reaches zero.
	/// </summary>
	protected float _currentDeathTime;

	protected Vector3 _deathSinkLocation;

	/// <summary>
	/// Recorded in Initialize; leash distance is measured from here and leashing walks back to it.
	/// </summary>
	protected Vector3 _spawnPos;

	protected RaycastHit _lastSightInfo;

	protected float _defaultMovementSpeed;

	protected float _defaultRunAnimSpeed;

	protected bool _isVisible;

	protected float _distanceToTarget;

	/// <summary>
	/// Cache flags reset at the top of every Tick, so the distance and direction are computed at
	/// most once per tick.
	/// </summary>
	protected bool _updatedTargetDistance;

	protected Vector3 _directionToTarget;

	protected bool _updatedTargetDirection;

	protected float _fleeTime;

	protected bool _canBeLeashed;

	protected EnemyAbility_Active[] _equippedActives;

	/// <summary>
	/// The ability currently driving the attack state; Tick skips its IdleTick while it is active.
	/// </summary>
	protected EnemyAbility_Active _activeAbility;

	protected EliteAffixes[] _eliteAffixes;

	protected List<EliteAbility> _activeEliteAbils;

	/// <summary>
	/// Both flags start true in Initialize and are cleared once XP or loot is handed out, so each
	/// happens at most once per enemy.
	/// </summary>
	protected bool _canAwardXp;

	protected bool _canDropLoot;

	/// <summary>
	/// Set on first sighting in OnBecameVisible, which rolls the enemy's level only once.
	/// </summary>
	[HideInInspector]
	public bool hasBeenSeenByPlayer;

	public bool IsVisible
	{
		get
		{
			return _isVisible;
		}
		set
		{
			_isVisible = value;
		}
	}

	public float MaxRange
	{
		get
		{
			return _maxRange;
		}
		set
		{
			_maxRange = value;
		}
	}

	/// <summary>
	/// Without a target this returns _maxRange + 1, so TargetIsInRange fails; with _maxRange 10 it
	/// reports 11.
	/// </summary>
	public float DistanceToTarget
	{
		get
		{
			if (!_updatedTargetDistance)
			{
				if (_target != null)
				{
					_distanceToTarget = Vector3.Distance(base.transform.position, _target.transform.position);
				}
				else
				{
					_distanceToTarget = _maxRange + 1f;
				}
				_updatedTargetDistance = true;
			}
			return _distanceToTarget;
		}
	}

	/// <summary>
	/// Falls back to the enemy's own forward vector when there is no target.
	/// </summary>
	public Vector3 DirectionToTarget
	{
		get
		{
			if (!_updatedTargetDirection)
			{
				if (_target)
				{
					_directionToTarget = Vector3.Normalize(_target.transform.position - base.transform.position);
				}
				else
				{
					_directionToTarget = base.transform.forward;
				}
				_updatedTargetDirection = true;
			}
			return _directionToTarget;
		}
	}

	/// <summary>
	/// Computed fresh on each read, not cached. Both vectors are unit length, so a real result lies
	/// in -1..1; the -10 returned with no target cannot be mistaken for one.
	/// </summary>
	public float TargetDotProduct
	{
		get
		{
			if (_target)
			{
				return Vector3.Dot(base.transform.forward, Vector3.Normalize(_target.transform.position - base.transform.position));
			}
			return -10f;
		}
	}

	public EnemyStats EnemyStats
	{
		get
		{
			// The cast requires _stats to hold an EnemyStats; both Initialize overloads store one.
			return (EnemyStats)_stats;
		}
	}

	public EnemyAbility ActiveAbility
	{
		get
		{
			return _activeAbility;
		}
	}

	/// <summary>
	/// The getter applies the stat as a percentage and returns 0 while movement is frozen; the
	/// setter writes the base value only. With a base of 6 and MovementSpeed 150, the getter
	/// returns 6 * 1.5 = 9.
	/// </summary>
	public float MaxMovementSpeed
	{
		get
		{
			if (_freezeMovement)
			{
				return 0f;
			}
			return _defaultMovementSpeed * (_stats.MovementSpeed / 100f);
		}
		set
		{
			_defaultMovementSpeed = value;
		}
	}

	public float DefaultMovementSpeed
	{
		get
		{
			return _defaultMovementSpeed;
		}
	}

	public string SpawnName
	{
		get
		{
			return _spawnName;
		}
		set
		{
			_spawnName = value;
		}
	}

	public bool CanAwardXP
	{
		get
		{
			return _canAwardXp;
		}
		set
		{
			_canAwardXp = value;
		}
	}

	public bool CanDropLoot
	{
		get
		{
			return _canDropLoot;
		}
		set
		{
			_canDropLoot = value;
		}
	}

	public bool CanBeLeashed
	{
		get
		{
			return _canBeLeashed;
		}
		set
		{
			_canBeLeashed = value;
		}
	}

	/// <summary>
	/// Handlers receive the damage by ref and may lower it; TakeDamage raises this only for
	/// non-reflected hits and cancels the hit if the value reaches zero or below.
	/// </summary>
	public event DelegateBank.DamageHandler onDamageReceivedEvent;

	/// <summary>
	/// Builds fresh EnemyStats from the initializer before running the shared setup; the stats
	/// object must exist before Initialize runs.
	/// </summary>
	public virtual void Initialize(EnemyStatInitializer initializer)
	{
		enemyType = initializer.EnemyType;
		difficulty = initializer.Difficulty;
		_stats = new EnemyStats(initializer);
		initializer = null;
		Initialize();
	}

	public void Initialize(EnemyType eType, EnemyDifficulty difficulty, EnemyStats stats)
	{
		enemyType = eType;
		this.difficulty = difficulty;
		_stats = stats;
		Initialize();
	}

	/// <summary>
	/// InitializeStates must run before the closing GoToState("idle"), because GoToState does
	/// nothing while the state machine is null.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		InitializeStates();
		_name = string.Empty;
		_spawnPos = base.transform.position;
		SkinnedMeshRenderer[] skinnedRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		if (skinnedRenderers != null && skinnedRenderers.Length > 0)
		{
			for (int i = 0; i < skinnedRenderers.Length; i++)
			{
				skinnedRenderers[i].useLightProbes = true;
				skinnedRenderers[i].lightProbeAnchor = lightprobeAnchor;
			}
		}
		MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
		if (meshRenderers != null && meshRenderers.Length > 0)
		{
			for (int j = 0; j < meshRenderers.Length; j++)
			{
				meshRenderers[j].useLightProbes = true;
				meshRenderers[j].lightProbeAnchor = lightprobeAnchor;
			}
		}
		// Reparents the enemy under the actor manager's transform and re-enables the nav agent.
		// IdleBeginState, entered at the end of this method, disables the agent again.
		base.transform.parent = ActorManager.GetInstance().transform;
		_navAgent.enabled = true;
		_navAgent.Move(Vector3.zero);
		// Bosses never leash, and neither does a FinalBoss type at Normal difficulty; every other
		// enemy returns home when pulled too far.
		if (difficulty == EnemyDifficulty.Boss)
		{
			_canBeLeashed = false;
		}
		else if (difficulty == EnemyDifficulty.Normal && enemyType == EnemyType.FinalBoss)
		{
			_canBeLeashed = false;
		}
		else
		{
			_canBeLeashed = true;
		}
		_canAwardXp = true;
		_canDropLoot = true;
		// The minimap icon stays hidden while idle; IdleEndState shows it once the enemy leaves
		// idle.
		if (minimapIcon)
		{
			minimapIcon.SetActive(false);
		}
		GoToState("idle");
	}

	protected override void InitializeAnimations()
	{
		base.InitializeAnimations();
		ANIM_HIT_REACTION = "HitReaction";
		AnimationComponent[ANIM_HIT_REACTION].layer = 1;
	}

	/// <summary>
	/// Registers all ten handler triples under their names and makes idle, the first entry, the
	/// auto state.
	/// </summary>
	protected virtual void InitializeStates()
	{
		_stateMachine = new StateMachine();
		State[] states = new State[10]
		{
			new State("idle", IdleBeginState, IdleEndState, IdleTick),
			new State("combatIdle", CombatIdleBeginState, CombatIdleEndState, CombatIdleTick),
			new State("attack", AttackBeginState, AttackEndState, AttackTick),
			new State("reposition", RepositionBeginState, RepositionEndState, RepositionTick),
			new State("Seek", SeekBeginState, SeekEndState, SeekTick),
			new State("flee", FleeBeginState, FleeEndState, FleeTick),
			new State("leash", LeashBeginState, LeashEndState, LeashTick),
			new State("dead", DeadBeginState, DeadEndState, DeadTick),
			new State("stunned", StunnedBeginState, StunnedEndState, StunnedTick),
			new State("puppet", PuppetBeginState, PuppetEndState, PuppetTick)
		};
		_stateMachine.PushState(states);
		_stateMachine.SetAutoState(states[0]);
	}

	/// <summary>
	/// Builds one ability per recognised affix, so duplicates yield duplicate abilities and NONE
	/// yields none. Every ability is constructed before any is equipped.
	/// </summary>
	public void InitializeEliteAbilities(EliteAffixes[] affixes)
	{
		_eliteAffixes = affixes;
		_activeEliteAbils = new List<EliteAbility>();
		for (int i = 0; i < affixes.Length; i++)
		{
			switch (affixes[i])
			{
			case EliteAffixes.BURNING:
				_activeEliteAbils.Add(new EliteAbility_Burning(this));
				break;
			case EliteAffixes.FAST:
				_activeEliteAbils.Add(new EliteAbility_Fast(this));
				break;
			case EliteAffixes.FREEZING:
				_activeEliteAbils.Add(new EliteAbility_Freezing(this));
				break;
			case EliteAffixes.KNOCKBACK:
				_activeEliteAbils.Add(new EliteAbility_Knockback(this));
				break;
			case EliteAffixes.LIFESTEAL:
				_activeEliteAbils.Add(new EliteAbility_Lifesteal(this));
				break;
			case EliteAffixes.MAGNETIC:
				_activeEliteAbils.Add(new EliteAbility_Magnetic(this));
				break;
			case EliteAffixes.POISON:
				_activeEliteAbils.Add(new EliteAbility_Poison(this));
				break;
			case EliteAffixes.RUNNER:
				_activeEliteAbils.Add(new EliteAbility_Runner(this));
				break;
			case EliteAffixes.SUMMONER:
				_activeEliteAbils.Add(new EliteAbility_Summoner(this));
				break;
			case EliteAffixes.TELEPORT:
				_activeEliteAbils.Add(new EliteAbility_Teleport(this));
				break;
			case EliteAffixes.VENGEFUL:
				_activeEliteAbils.Add(new EliteAbility_Vengeful(this));
				break;
			}
		}
		for (int j = 0; j < _activeEliteAbils.Count; j++)
		{
			_activeEliteAbils[j].Equip();
		}
	}

	public void InitializeHealth()
	{
		_currentHealth = Stats.MaxHealth;
	}

	/// <summary>
	/// Order matters: the caches are cleared before base.Tick so that anything reading them this
	/// tick recomputes them. While _stunCount is above zero the method returns early, so neither
	/// abilities nor the state machine tick.
	/// </summary>
	public override void Tick(float deltaTime)
	{
		_updatedTargetDistance = false;
		_updatedTargetDirection = false;
		base.Tick(deltaTime);
		if (_stunCount > 0)
		{
			return;
		}
		if (_target != null && !_isDead)
		{
			if (_equippedActives != null)
			{
				for (int i = 0; i < _equippedActives.Length; i++)
				{
					if (_equippedActives[i] != _activeAbility)
					{
						_equippedActives[i].IdleTick(deltaTime);
					}
				}
			}
			// Elite abilities tick only for Elite difficulty, even if the list was built for some
			// other enemy.
			if (_activeEliteAbils != null && difficulty == EnemyDifficulty.Elite)
			{
				for (int j = 0; j < _activeEliteAbils.Count; j++)
				{
					_activeEliteAbils[j].Tick(deltaTime);
				}
			}
		}
		// Counts the interval down and, once it is no longer positive, raises the flag and
		// reloads. With an interval of 0 the flag is raised every tick.
		if (_currentCheckStateInterval > 0f)
		{
			_currentCheckStateInterval -= deltaTime;
		}
		else
		{
			_checkForStateChange = true;
			_currentCheckStateInterval = _checkStateInterval;
		}
		_stateMachine.Tick(deltaTime);
	}

	/// <summary>
	/// Steers toward a point _desiredRange short of the target along the line from the enemy. With
	/// the enemy at the origin, the target at (10,0,0) and a range of 4, that point is (6,0,0).
	/// Speed shrinks via AI.FuzzyLogic as the distance falls from _maxRange toward _desiredRange.
	/// Animation switches between idle and run at fixed speed thresholds.
	/// </summary>
	protected virtual void TickMovement(float deltaTime)
	{
		if (_target)
		{
			if (!_freezeMovement)
			{
				// With no computed path the agent is held at speed 0 instead of running the
				// falloff.
				if (!_navAgent.hasPath)
				{
					_navAgent.speed = 0f;
				}
				else
				{
					_navAgent.speed = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMax(DistanceToTarget, _desiredRange, _maxRange, true), 0f, MaxMovementSpeed);
				}
				_navAgent.SetDestination(_target.transform.position + -DirectionToTarget * _desiredRange);
			}
			if (TargetIsInRange())
			{
				// Inside range, an agent slower than 4 shows idle and turns by hand toward the
				// target; faster ones run and let the agent rotate unless rotation is frozen.
				if (_navAgent.speed < 4f)
				{
					if (!AnimationComponent.IsPlaying(ANIM_IDLE))
					{
						AnimationComponent.CrossFade(ANIM_IDLE, 0.2f);
					}
					RotateToward(DirectionToTarget, _rotateSpeed * deltaTime);
				}
				else
				{
					if (!AnimationComponent.IsPlaying(ANIM_MOVEMENT))
					{
						AnimationComponent.CrossFade(ANIM_MOVEMENT, 0.2f);
					}
					AnimationComponent[ANIM_MOVEMENT].speed = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMax(_navAgent.speed, 0f, MaxMovementSpeed, true), 0f, _defaultRunAnimSpeed);
					if (!_navAgent.updateRotation && !_freezeRotation)
					{
						_navAgent.updateRotation = true;
					}
				}
			}
			else if (!_freezeMovement && NavAgentSpeed > 3f)
			{
				if (!AnimationComponent.IsPlaying(ANIM_MOVEMENT))
				{
					AnimationComponent.CrossFade(ANIM_MOVEMENT, 0.2f);
				}
				AnimationComponent[ANIM_MOVEMENT].speed = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMax(_navAgent.speed, 0f, MaxMovementSpeed, true), 0f, _defaultRunAnimSpeed);
				if (!_navAgent.updateRotation && !_freezeRotation)
				{
					_navAgent.updateRotation = true;
				}
			}
			else
			{
				if (!AnimationComponent.IsPlaying(ANIM_IDLE))
				{
					AnimationComponent.CrossFade(ANIM_IDLE, 0.2f);
				}
				RotateToward(DirectionToTarget, _rotateSpeed * deltaTime);
			}
		}
		else
		{
			_navAgent.speed = MaxMovementSpeed;
			AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;
		}
	}

	/// <summary>
	/// The counter makes freezes nest: only the first freeze and the matching last release touch
	/// the agent. Two freezes and one release leave rotation still frozen.
	/// </summary>
	public override void FreezeRotation(bool freeze)
	{
		if (freeze)
		{
			_freezeRotationStack++;
			if (_freezeRotationStack == 1)
			{
				_navAgent.updateRotation = false;
			}
		}
		else
		{
			_freezeRotationStack--;
			if (_freezeRotationStack == 0)
			{
				_navAgent.updateRotation = true;
			}
		}
	}

	/// <summary>
	/// Same nesting as FreezeRotation. The agent is touched only when it exists and is enabled, so
	/// a release while it is disabled leaves the speed unrestored.
	/// </summary>
	public override void FreezeMovement(bool freeze)
	{
		if (freeze)
		{
			_freezeMovementStack++;
			if (_freezeMovementStack == 1 && _navAgent != null && _navAgent.enabled)
			{
				_navAgent.speed = 0f;
				_navAgent.Stop();
			}
		}
		else
		{
			_freezeMovementStack--;
			if (_freezeMovementStack == 0 && _navAgent != null && _navAgent.enabled)
			{
				_navAgent.speed = MaxMovementSpeed;
				_navAgent.Resume();
			}
		}
	}

	/// <summary>
	/// The base version only ever offers the first equipped ability, and only when it is off
	/// cooldown. A null result keeps CombatIdleTick from entering the attack state.
	/// </summary>
	protected virtual EnemyAbility_Active ChooseNextAbility()
	{
		if (_equippedActives != null && _equippedActives.Length > 0 && _equippedActives[0].IsOffCooldown)
		{
			return _equippedActives[0];
		}
		return null;
	}

	public EliteAffixes[] GetEliteAffixes()
	{
		return _eliteAffixes;
	}

	/// <summary>
	/// Only abilities still cooling down are reduced; ready ones are left alone.
	/// </summary>
	public override void ReduceAllActiveCooldowns(float amount)
	{
		for (int i = 0; i < _equippedActives.Length; i++)
		{
			if (_equippedActives[i] != null && !_equippedActives[i].IsOffCooldown)
			{
				_equippedActives[i].RemainingCooldown -= amount;
			}
		}
	}

	/// <summary>
	/// The first time the enemy is seen, its level is rolled between one below and one above the
	/// player's level. The roll is clamped to the enemy level limits, the stats are rebuilt for
	/// that level and health is refilled. Later sightings only re-register the living enemy as an
	/// active actor.
	/// </summary>
	public void OnBecameVisible()
	{
		if (!IsVisible)
		{
			IsVisible = true;
			if (!hasBeenSeenByPlayer)
			{
				int level = Mathf.Clamp(NGUITools.RandomRange(ActorManager.Player.PlayerStats.CurrentLevel - 1, ActorManager.Player.PlayerStats.CurrentLevel + 1), Constants.GetEnemyMinLevel(), Constants.GetEnemyMaxLevel());
				EnemyStats.InitializeStatValues(new EnemyStatInitializer(level, difficulty, enemyType));
				_currentHealth = Stats.MaxHealth;
				hasBeenSeenByPlayer = true;
			}
			if (!_isDead)
			{
				ActorManager.GetInstance().AddActiveActor(this);
			}
		}
	}

	/// <summary>
	/// The early return makes repeated calls harmless. Dead enemies keep their registration, and
	/// living ones are dropped from the active list only when idle.
	/// </summary>
	public void OnBecameInvisible()
	{
		if (!IsVisible)
		{
			return;
		}
		IsVisible = false;
		if (_isDead)
		{
			return;
		}
		if (difficulty == EnemyDifficulty.Elite)
		{
			InterfaceManager.GetInstance().HUD.HideBossHealthBar(false);
		}
		if (IsInState("Idle"))
		{
			ActorManager.GetInstance().RemoveActiveActor(this);
		}
	}

	public void OnTargetHit()
	{
		if (difficulty == EnemyDifficulty.Elite && _activeEliteAbils != null)
		{
			for (int i = 0; i < _activeEliteAbils.Count; i++)
			{
				_activeEliteAbils[i].OnTargetHit(_target);
			}
		}
	}

	/// <summary>
	/// Forces the dead state directly; awardXP feeds _canAwardXp, which AwardXP in DeadBeginState
	/// checks.
	/// </summary>
	public void InstaGib(bool awardXP = true)
	{
		_currentHealth = 0f;
		_canAwardXp = awardXP;
		GoToState("dead");
	}

	/// <summary>
	/// Dodge is rolled before block, and each chance is a percentage turned into a probability, so
	/// DodgeChance 15 succeeds with 0.15. Either success shows mitigation text when enabled and
	/// returns false.
	/// </summary>
	public override bool WillTakeDamage(CombatActor assailant, bool canDodge = true, bool canBlock = true)
	{
		if (canDodge && SoldaTia.RollForSuccess(_stats.DodgeChance / 100f))
		{
			if (Constants.showEnemyMitigationText)
			{
				InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.MITIGATION, this, Localization.instance.Get("combatText18"));
				AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_swipe_02"), 1f, Random.Range(0.85f, 1.15f));
			}
			return false;
		}
		if (canBlock && SoldaTia.RollForSuccess(_stats.BlockChance / 100f))
		{
			if (Constants.showEnemyMitigationText)
			{
				InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.MITIGATION, this, Localization.instance.Get("combatText20"));
				AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bluntHitSound_02"), 1f, Random.Range(0.85f, 1.15f));
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Runs elite hooks, the hit reaction, the sleep bonus, armor, a floor of 1 and event handlers,
	/// in that order, before subtracting health. It then updates the HUD and switches to dead, or
	/// picks up the player as target. It returns the damage actually applied, or 0 when dead or
	/// fully cancelled.
	/// </summary>
	public override int TakeDamage(CombatActor assailant, int rawDamage, BaseAbility.DmgType damageType, bool wasCrit = false, bool wasReflected = false, float armorPen = 0f)
	{
		if (_isDead)
		{
			return 0;
		}
		if (difficulty == EnemyDifficulty.Elite && _activeEliteAbils != null)
		{
			for (int i = 0; i < _activeEliteAbils.Count; i++)
			{
				_activeEliteAbils[i].OnTakeDamage(assailant, rawDamage);
			}
		}
		// Hit reactions play only for non-reflected hits on an agent moving slower than 3; a
		// reaction already playing restarts from time 0.
		if (!wasReflected && NavAgentSpeed < 3f)
		{
			if (AnimationComponent.IsPlaying(ANIM_HIT_REACTION))
			{
				AnimationComponent[ANIM_HIT_REACTION].time = 0f;
			}
			else
			{
				AnimationComponent.CrossFade(ANIM_HIT_REACTION, 0.2f);
			}
		}
		// A hit wakes a sleeping enemy and adds a bonus share of the raw damage. With Dexterity
		// 100 the share is 0.5 + 100 * 0.02 / 100 = 0.52, so 100 raw becomes 152.
		if (StatusEffectManager.GetInstance().ActorHasDebuff(this, Debuff.DebuffType.SLEEP))
		{
			StatusEffectManager.GetInstance().RemoveDebuff(this, Debuff.DebuffType.SLEEP);
			float sleepBonus;
			if (assailant)
			{
				sleepBonus = 0.5f + ((float)assailant.Stats.Dexterity * 0.02f / 100f);
			}
			else
			{
				sleepBonus = 0.5f;
			}
			rawDamage += Mathf.RoundToInt((float)rawDamage * sleepBonus);
		}
		int damage = rawDamage;
		// Unmitigatable damage and an armor penetration of 1 or more both skip armor entirely.
		// Penetration removes that share of armor first, so 200 armor at 0.25 leaves 150.
		if (damageType != BaseAbility.DmgType.UNMITIGATABLE && armorPen < 1f)
		{
			int armor = _stats.Armor;
			if (armorPen > 0f)
			{
				armor -= Mathf.RoundToInt((float)armor * armorPen);
			}
			float mitigation = Mathf.Clamp(_stats.CalculateMitigationFromArmor(armor), 0f, 1f);
			damage = Mathf.RoundToInt((float)rawDamage * AI.FuzzyLogic.NOT(mitigation));
		}
		// The floor of 1 applies before event handlers, so only a handler can bring a hit down to
		// zero.
		damage = Mathf.Max(damage, 1);
		if (!wasReflected && this.onDamageReceivedEvent != null)
		{
			this.onDamageReceivedEvent(ref damage, wasCrit);
			if (damage <= 0)
			{
				InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.MITIGATION, this, Localization.instance.Get("combatText21"));
				return 0;
			}
		}
		_currentHealth -= damage;
		_currentHealth = Mathf.Max(_currentHealth, 0f);
		if (_isVisible)
		{
			if (Constants.showEnemyDamageText)
			{
				if (!Constants.useCumulativeText)
				{
					InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.DAMAGE, this, (uint)damage, wasCrit, wasCrit ? ("-" + Localization.instance.Get("criticalLabel") + "-\n-") : "-");
				}
				else
				{
					InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.DAMAGE, this, (uint)damage, wasCrit, "-");
				}
			}
			// Normal enemies and the Pack type use the small floating health bar; every other
			// enemy updates the boss bar.
			if (difficulty == EnemyDifficulty.Normal || enemyType == EnemyType.Pack)
			{
				InterfaceManager.GetInstance().ActivateEnemyHealthBar(this);
			}
			else
			{
				RenderBossBar();
			}
		}
		if (SoldaTia.RollForSuccess(0.25f) && _hitReactionSounds != null && _hitReactionSounds.Length > 0)
		{
			AudioManager.GetInstance().PlaySound(base.transform, (AudioClip)ResourceManager.GetResource(_hitReactionSounds[Random.Range(0, _hitReactionSounds.Length)]));
		}
		// Only a player who hits an untargeted living enemy becomes its target; damage from other
		// actors leaves targeting unchanged.
		if (_currentHealth <= 0f)
		{
			GoToState("dead");
		}
		else if (_target == null && assailant != null && assailant is PlayerActor)
		{
			SetTarget((PlayerActor)assailant);
			GoToState("CombatIdle");
		}
		return damage;
	}

	/// <summary>
	/// Healing a dead enemy is ignored; otherwise the base class applies it and the matching health
	/// bar is refreshed when visible.
	/// </summary>
	public override void ReceiveHealing(CombatActor healer, int healing, bool wasCrit = false)
	{
		if (_isDead)
		{
			return;
		}
		base.ReceiveHealing(healer, healing, wasCrit);
		if (_isVisible)
		{
			if (Constants.showEnemyHealingText)
			{
				InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.HEAL, this, (uint)healing);
			}
			if (difficulty == EnemyDifficulty.Normal || enemyType == EnemyType.Pack)
			{
				InterfaceManager.GetInstance().ActivateEnemyHealthBar(this);
			}
			else
			{
				InterfaceManager.GetInstance().HUD.SetBossHealthBarValue(AI.FuzzyLogic.IsItMax(_currentHealth, 0f, Stats.MaxHealth, true));
			}
		}
	}

	public PlayerActor GetTarget()
	{
		return _target;
	}

	public void SetTarget(PlayerActor target)
	{
		_target = target;
	}

	/// <summary>
	/// False with no target or when beyond _maxRange; exactly at _maxRange counts as in range.
	/// </summary>
	public bool TargetIsInRange()
	{
		if (!_target)
		{
			return false;
		}
		if (DistanceToTarget > _maxRange)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Immune enemies only show a notification. Otherwise the stun count rises and the enemy enters
	/// the stunned state unless dead or already stunned.
	/// </summary>
	public override void AddStun(bool playStunAnim = true)
	{
		if (!_immuneToStun)
		{
			base.AddStun(playStunAnim);
			if (!_isDead && !IsInState("Stunned"))
			{
				GoToState("Stunned");
			}
		}
		else if (Constants.showNotificationsText)
		{
			InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, this, Localization.instance.Get("combatText22"));
		}
	}

	/// <summary>
	/// Once the last stun is gone the enemy leaves the stun state for dead or combat idle,
	/// depending on its health.
	/// </summary>
	public override void RemoveStun()
	{
		if (_stunCount > 0)
		{
			base.RemoveStun();
			if (_stunCount < 1)
			{
				if (IsDead())
				{
					GoToState("dead");
				}
				else
				{
					GoToState("CombatIdle");
				}
			}
		}
	}

	/// <summary>
	/// Takes the living entrant as target unless the enemy is dead or already in combat idle with a
	/// target.
	/// </summary>
	protected virtual void OnAggroEnter(PlayerActor entered)
	{
		if (!IsDead() && (!(_target != null) || !IsInState("combatidle")) && entered != null && entered.GetCurrentHealth() > 0)
		{
			SetTarget(entered);
			GoToState("combatidle");
		}
	}

	/// <summary>
	/// Affixes are listed from last to first, so [FAST, POISON] reads "POISON, FAST". The fill
	/// value comes from AI.FuzzyLogic.IsItMax over 0 to MaxHealth.
	/// </summary>
	protected void RenderBossBar()
	{
		string affixText = string.Empty;
		if (difficulty == EnemyDifficulty.Elite && _eliteAffixes != null && _eliteAffixes.Length > 0)
		{
			for (int i = _eliteAffixes.Length - 1; i > -1; i--)
			{
				if (_eliteAffixes[i] != EliteAffixes.NONE)
				{
					affixText += _eliteAffixes[i].ToString();
					if (i > 0)
					{
						affixText += ", ";
					}
				}
			}
		}
		InterfaceManager.GetInstance().HUD.ShowBossHealthBar(_name, affixText);
		InterfaceManager.GetInstance().HUD.SetBossHealthBarValue(AI.FuzzyLogic.IsItMax(_currentHealth, 0f, Stats.MaxHealth, true));
	}

	/// <summary>
	/// Only Elite and Boss enemies show buff icons, and buff types not listed below get no icon.
	/// </summary>
	public override void OnBuffAdded(Buff added)
	{
		if (added == null || difficulty == EnemyDifficulty.Normal || difficulty == EnemyDifficulty.None)
		{
			return;
		}
		string spriteName = null;
		switch (added.TypeOfBuff)
		{
		case Buff.BuffType.ARMOR:
			spriteName = "Armor_Buff";
			break;
		case Buff.BuffType.CRIT:
			spriteName = "CriticalHit_Buff";
			break;
		case Buff.BuffType.DODGE:
			spriteName = "Dodge_Buff";
			break;
		case Buff.BuffType.ENERGY_REDUCTION:
			spriteName = "EnergyReduction_Buff";
			break;
		case Buff.BuffType.HEAL_OVER_TIME:
			spriteName = "HoT_Buff";
			break;
		case Buff.BuffType.SPRINT:
			spriteName = "Sprint_Buff";
			break;
		}
		if (spriteName != null)
		{
			InterfaceManager.GetInstance().HUD.AddBossBuffIcon(added.TypeOfBuff, spriteName, added.Duration, added.LastsUntilCancelled);
		}
	}

	/// <summary>
	/// Only buffs that last until cancelled are removed from the HUD here.
	/// </summary>
	public override void OnBuffRemoved(Buff removed)
	{
		if (difficulty == EnemyDifficulty.Normal || difficulty == EnemyDifficulty.None || removed == null || !removed.LastsUntilCancelled)
		{
			return;
		}
		string spriteName = null;
		switch (removed.TypeOfBuff)
		{
		case Buff.BuffType.ARMOR:
			spriteName = "Armor_Buff";
			break;
		case Buff.BuffType.CRIT:
			spriteName = "CriticalHit_Buff";
			break;
		case Buff.BuffType.DODGE:
			spriteName = "Dodge_Buff";
			break;
		case Buff.BuffType.ENERGY_REDUCTION:
			spriteName = "EnergyReduction_Buff";
			break;
		case Buff.BuffType.HEAL_OVER_TIME:
			spriteName = "HoT_Buff";
			break;
		case Buff.BuffType.SPRINT:
			spriteName = "Sprint_Buff";
			break;
		}
		InterfaceManager.GetInstance().HUD.RemoveBossBuffIcon(removed.TypeOfBuff, spriteName);
	}

	/// <summary>
	/// Each stun adds a "stun_dr" stack, up to the buff's 4 stacks. This happens for every
	/// difficulty, before the early return that limits icons to Elite and Boss enemies.
	/// </summary>
	public override void OnDebuffAdded(Debuff added)
	{
		if (added != null)
		{
			if (added.TypeOfDebuff == Debuff.DebuffType.STUN)
			{
				bool canStack = true;
				Buff_Stat_Stacking stunReduction = StatusEffectManager.GetInstance().GetBuffOnActor(this, "stun_dr") as Buff_Stat_Stacking;
				if (stunReduction != null && stunReduction.NumStacks == stunReduction.MaxStacks)
				{
					canStack = false;
				}
				if (canStack)
				{
					StatusEffectManager.GetInstance().AddBuff(new Buff_Stat_Stacking("stun_dr", this, 12f, LootManager.AffixType.Reduced_Duration_Of_Mvmt_Impairs, 25f, 4));
				}
			}
			if (difficulty == EnemyDifficulty.Normal || difficulty == EnemyDifficulty.None)
			{
				return;
			}
			string spriteName = null;
			switch (added.TypeOfDebuff)
			{
			case Debuff.DebuffType.ARMOR:
				spriteName = "Armor_Debuff";
				break;
			case Debuff.DebuffType.POISON:
				spriteName = "Poison_Debuff";
				break;
			case Debuff.DebuffType.BLEED:
				spriteName = "Bleeding_Debuff";
				break;
			case Debuff.DebuffType.SLEEP:
				spriteName = "Sleep_Debuff";
				break;
			case Debuff.DebuffType.STUN:
				spriteName = "Stun_Debuff";
				break;
			case Debuff.DebuffType.SLOW:
				spriteName = "Snare_Debuff";
				break;
			}
			if (spriteName != null)
			{
				InterfaceManager.GetInstance().HUD.AddBossDebuffIcon(added.TypeOfDebuff, spriteName, added.Duration, added.LastsUntilCancelled);
			}
		}
	}

	/// <summary>
	/// Sleep icons are removed even when the sleep was timed, because TakeDamage can end a sleep
	/// early.
	/// </summary>
	public override void OnDebuffRemoved(Debuff removed)
	{
		if (difficulty == EnemyDifficulty.Normal || difficulty == EnemyDifficulty.None || removed == null || (!removed.LastsUntilCancelled && removed.TypeOfDebuff != Debuff.DebuffType.SLEEP))
		{
			return;
		}
		string spriteName = null;
		switch (removed.TypeOfDebuff)
		{
		case Debuff.DebuffType.ARMOR:
			spriteName = "Armor_Buff";
			break;
		case Debuff.DebuffType.POISON:
			spriteName = "Poison_Debuff";
			break;
		case Debuff.DebuffType.BLEED:
			spriteName = "Bleeding_Debuff";
			break;
		case Debuff.DebuffType.SLEEP:
			spriteName = "Sleep_Debuff";
			break;
		case Debuff.DebuffType.STUN:
			spriteName = "Stun_Debuff";
			break;
		case Debuff.DebuffType.SLOW:
			spriteName = "Snare_Debuff";
			break;
		}
		InterfaceManager.GetInstance().HUD.RemoveBossDebuffIcon(removed.TypeOfDebuff, spriteName);
	}

	/// <summary>
	/// SetVisible and SetInvisible differ only in which layer the renderers are moved to; the
	/// minimap icon keeps its own layer in both.
	/// </summary>
	public override void SetVisible()
	{
		MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
		if (meshRenderers != null && meshRenderers.Length > 0)
		{
			for (int i = 0; i < meshRenderers.Length; i++)
			{
				meshRenderers[i].gameObject.layer = Constants.ENEMY_LAYER;
			}
		}
		SkinnedMeshRenderer[] skinnedRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		if (skinnedRenderers != null && skinnedRenderers.Length > 0)
		{
			for (int j = 0; j < skinnedRenderers.Length; j++)
			{
				skinnedRenderers[j].gameObject.layer = Constants.ENEMY_LAYER;
			}
		}
		minimapIcon.gameObject.layer = Constants.MINIMAP_ICONS_LAYER;
	}

	public override void SetInvisible()
	{
		MeshRenderer[] meshRenderers = GetComponentsInChildren<MeshRenderer>();
		if (meshRenderers != null && meshRenderers.Length > 0)
		{
			for (int i = 0; i < meshRenderers.Length; i++)
			{
				meshRenderers[i].gameObject.layer = Constants.CULLED_LAYER;
			}
		}
		SkinnedMeshRenderer[] skinnedRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		if (skinnedRenderers != null && skinnedRenderers.Length > 0)
		{
			for (int j = 0; j < skinnedRenderers.Length; j++)
			{
				skinnedRenderers[j].gameObject.layer = Constants.CULLED_LAYER;
			}
		}
		minimapIcon.gameObject.layer = Constants.MINIMAP_ICONS_LAYER;
	}

	protected virtual bool CheckForStateChange()
	{
		return false;
	}

	protected bool HasLineOfSight()
	{
		// The mask holds the architecture and vegetation layers; any hit on those between chest and
		// target counts as blocked sight. The ray length is the cached target distance, so nothing
		// past the target can block it.
		if (Physics.Raycast(chest.position, DirectionToTarget, out _lastSightInfo, DistanceToTarget, (1 << Constants.ARCHITECTURE_LAYER) | (1 << Constants.VEGETATION_LAYER)))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Does nothing until InitializeStates has created the state machine.
	/// </summary>
	public void GoToState(string stateName)
	{
		if (_stateMachine != null)
		{
			_stateMachine.GoToState(stateName);
		}
	}

	/// <summary>
	/// Only the argument is lowercased before the exact comparison with the current state's name.
	/// </summary>
	public bool IsInState(string stateName)
	{
		if (_stateMachine != null)
		{
			stateName = stateName.ToLower();
			if (_stateMachine.CurrentState.name == stateName)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Entering idle drops the target and disables the nav agent. An unseen idle enemy is also
	/// removed from the active actor list.
	/// </summary>
	public virtual void IdleBeginState(string prevStateName)
	{
		SetTarget(null);
		if (AnimationComponent)
		{
			AnimationComponent.CrossFade(ANIM_IDLE, 0.2f);
		}
		if (!_isVisible)
		{
			ActorManager.GetInstance().RemoveActiveActor(this);
		}
		_navAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
		_navAgent.enabled = false;
		if (minimapIcon)
		{
			minimapIcon.SetActive(false);
		}
	}

	public virtual void IdleTick(float deltaTime)
	{
		// An idle enemy engages once it is on screen and the living player is within aggro range.
		if (_isVisible && !ActorManager.Player.IsDead() && Vector3.Distance(base.transform.position, ActorManager.Player.transform.position) <= Constants.ENEMY_AGGRO_RANGE)
		{
			SetTarget(ActorManager.Player);
			GoToState("combatIdle");
		}
	}

	/// <summary>
	/// Re-enables the agent before the next state's begin handler runs, so leash, seek and combat
	/// states can issue nav commands.
	/// </summary>
	public virtual void IdleEndState(string nextStateName)
	{
		_navAgent.enabled = true;
		_navAgent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
		if (minimapIcon)
		{
			minimapIcon.SetActive(true);
		}
	}

	/// <summary>
	/// Falls back to the player when entered without a target. Elite and Boss enemies that are not
	/// the Pack type show the boss bar on entry.
	/// </summary>
	public virtual void CombatIdleBeginState(string prevStateName)
	{
		if (!_target)
		{
			_target = ActorManager.Player;
		}
		if ((difficulty == EnemyDifficulty.Elite || difficulty == EnemyDifficulty.Boss) && enemyType != EnemyType.Pack)
		{
			RenderBossBar();
		}
	}

	/// <summary>
	/// Checks death, a lost or dead target and leash distance first, then moves. It runs the
	/// periodic subclass hook and then attacks if sight is clear and an ability is ready. Without
	/// sight it seeks.
	/// </summary>
	public virtual void CombatIdleTick(float deltaTime)
	{
		if (IsDead())
		{
			GoToState("dead");
			return;
		}
		else
		{
			if (!_target || _target.IsDead())
			{
				GoToState("leash");
				return;
			}
			if (_canBeLeashed && Vector3.Distance(base.transform.position, _spawnPos) >= Constants.ENEMY_LEASH_DIST)
			{
				GoToState("leash");
				return;
			}
		}
		// This line is reached only while alive.
		TickMovement(deltaTime);
		if (_checkForStateChange)
		{
			_checkForStateChange = false;
			// A true result from an override ends this tick, letting a subclass's own transition
			// take precedence over attacking or seeking.
			if (CheckForStateChange())
			{
				return;
			}
		}
		if (HasLineOfSight())
		{
			_activeAbility = ChooseNextAbility();
			if (_activeAbility != null)
			{
				GoToState("Attack");
			}
		}
		else
		{
			GoToState("Seek");
		}
	}

	public virtual void CombatIdleEndState(string nextStateName)
	{
	}

	public virtual void AttackBeginState(string prevStateName)
	{
		if (_activeAbility != null)
		{
			_activeAbility.OnActivate();
		}
	}

	/// <summary>
	/// Movement keeps running during the attack. The state ends when the ability reports finished,
	/// or at once when there is none.
	/// </summary>
	public virtual void AttackTick(float deltaTime)
	{
		TickMovement(deltaTime);
		if (_activeAbility == null || _activeAbility.IsFinished)
		{
			GoToState("combatidle");
		}
		else
		{
			_activeAbility.ActiveTick(deltaTime);
		}
	}

	/// <summary>
	/// Clearing _activeAbility lets Tick resume that ability's IdleTick and gives ChooseNextAbility
	/// a fresh pick next time.
	/// </summary>
	public virtual void AttackEndState(string nextStateName)
	{
		if (_activeAbility != null)
		{
			_activeAbility.OnDeactivate();
			_activeAbility = null;
		}
	}

	public virtual void FleeBeginState(string prevStateName)
	{
		_fleeTime = 0f;
		_navAgent.updatePosition = true;
		_navAgent.updateRotation = true;
		_navAgent.speed = _defaultMovementSpeed;
		AnimationComponent.CrossFade(ANIM_MOVEMENT, 0.2f);
	}

	/// <summary>
	/// Flee lasts at most 5 seconds of ticks. Inside 15 units the enemy heads for a point 20 units
	/// from the target on its own side; otherwise it wanders to a random nearby offset each time it
	/// arrives.
	/// </summary>
	public virtual void FleeTick(float deltaTime)
	{
		if (_target != null && _fleeTime < 5f)
		{
			_fleeTime += deltaTime;
			if (DistanceToTarget < 15f)
			{
				_navAgent.SetDestination(_target.transform.position + Vector3.Normalize(base.transform.position - _target.transform.position) * 20f);
			}
			else if (Vector3.Distance(base.transform.position, _navAgent.destination) <= _navAgent.stoppingDistance)
			{
				_navAgent.SetDestination(base.transform.position + SoldaTia.RandomVector3(new Vector3(10f, 0f, 10f)));
			}
		}
		else
		{
			GoToState("idle");
		}
	}

	public virtual void FleeEndState(string nextStateName)
	{
	}

	/// <summary>
	/// Walks back to the spawn point recorded in Initialize; LeashTick enters idle on arrival and
	/// LeashEndState stops the agent.
	/// </summary>
	public virtual void LeashBeginState(string prevStateName)
	{
		_navAgent.SetDestination(_spawnPos);
		AnimationComponent.CrossFade(ANIM_MOVEMENT, 0.2f, PlayMode.StopAll);
	}

	public virtual void LeashTick(float deltaTime)
	{
		_navAgent.speed = MaxMovementSpeed;
		if (Vector3.Distance(base.transform.position, _navAgent.destination) <= _navAgent.stoppingDistance)
		{
			GoToState("idle");
		}
	}

	public virtual void LeashEndState(string nextStateName)
	{
		_navAgent.Stop();
	}

	/// <summary>
	/// Turns the shared pivot objects a random -30 to 30 degrees about the up axis. The destination
	/// sits _desiredRange from the target along the pivot-to-child direction; when that destination
	/// is rejected, the opposite direction is tried. Both objects are static and shared, so their
	/// positions are reset on each call.
	/// </summary>
	public virtual void RepositionBeginState(string prevStateName)
	{
		AnimationComponent[ANIM_MOVEMENT].speed = _defaultRunAnimSpeed;
		AnimationComponent.CrossFade(ANIM_MOVEMENT, 0.2f);
		float angle = Random.Range(-30f, 30f);
		Constants.parentRotObj.position = _target.transform.position;
		Constants.childRotObj.position = base.transform.position;
		Constants.parentRotObj.Rotate(Vector3.up, angle);
		_navAgent.speed = MaxMovementSpeed;
		Vector3 destination = _target.transform.position + Vector3.Normalize(Constants.childRotObj.position - Constants.parentRotObj.position) * _desiredRange;
		if (!_navAgent.SetDestination(destination))
		{
			destination = _target.transform.position + Vector3.Normalize(Constants.parentRotObj.position - Constants.childRotObj.position) * _desiredRange;
			_navAgent.SetDestination(destination);
		}
	}

	public virtual void RepositionTick(float deltaTime)
	{
		_navAgent.speed = MaxMovementSpeed;
		if (Vector3.Distance(base.transform.position, _navAgent.destination) <= _navAgent.stoppingDistance)
		{
			GoToState("combatidle");
		}
	}

	public virtual void RepositionEndState(string nextStateName)
	{
	}

	public virtual void SeekBeginState(string prevStateName)
	{
		_navAgent.speed = _defaultMovementSpeed;
		AnimationComponent.CrossFade(ANIM_MOVEMENT, 0.2f);
	}

	/// <summary>
	/// Chases the target's position until line of sight returns. Without a target it leashes only
	/// if allowed, otherwise it stays in seek.
	/// </summary>
	public virtual void SeekTick(float deltaTime)
	{
		if (HasLineOfSight())
		{
			GoToState("combatIdle");
		}
		else if (_target)
		{
			SetNavAgentDestination(_target.transform.position);
		}
		else if (_canBeLeashed)
		{
			GoToState("leash");
		}
	}

	public virtual void SeekEndState(string nextStateName)
	{
	}

	/// <summary>
	/// The freeze here is balanced by the release in StunnedEndState, keeping the nested freeze
	/// counter even.
	/// </summary>
	public virtual void StunnedBeginState(string prevStateName)
	{
		AnimationComponent.CrossFade(ANIM_STUNNED, 0.2f);
		FreezeMovement(true);
	}

	/// <summary>
	/// While the stun count is above zero, Tick returns before the state machine runs, so this
	/// handler sees only a cleared stun.
	/// </summary>
	public virtual void StunnedTick(float deltaTime)
	{
		if (_stunCount < 1)
		{
			if (IsDead())
			{
				GoToState("dead");
			}
			else
			{
				GoToState("CombatIdle");
			}
		}
	}

	public virtual void StunnedEndState(string nextStateName)
	{
		AnimationComponent.CrossFade(ANIM_IDLE, 0.2f, PlayMode.StopAll);
		FreezeMovement(false);
	}

	/// <summary>
	/// The _isDead guard makes re-entry harmless. XP and loot are granted only outside arena maps,
	/// each at most once. The handler clears status effects, unequips abilities, removes elite
	/// abilities and the boss HUD, drops physics, disables the agent and starts the death
	/// countdown.
	/// </summary>
	public virtual void DeadBeginState(string prevStateName)
	{
		if (_isDead)
		{
			return;
		}
		_isDead = true;
		_target = null;
		if (!Constants.IsArenaMap())
		{
			AwardXP(ActorManager.Player);
			if (_canDropLoot)
			{
				LootManager.SpawnLoot(this);
				_canDropLoot = false;
			}
		}
		StatusEffectManager.GetInstance().RemoveAffectedActor(this);
		if (minimapIcon)
		{
			minimapIcon.SetActive(false);
		}
		if (_equippedActives != null)
		{
			for (int i = 0; i < _equippedActives.Length; i++)
			{
				if (_equippedActives[i] != null)
				{
					_equippedActives[i].Unequip();
				}
			}
		}
		if (difficulty == EnemyDifficulty.Elite)
		{
			InterfaceManager.GetInstance().HUD.RemoveAllBossStatusEffectIcons();
			InterfaceManager.GetInstance().HUD.HideBossHealthBar(false);
			if (_activeEliteAbils != null)
			{
				for (int j = 0; j < _activeEliteAbils.Count; j++)
				{
					_activeEliteAbils[j].OnDeath();
					_activeEliteAbils[j].Unequip();
				}
			}
		}
		else if (difficulty == EnemyDifficulty.Boss)
		{
			InterfaceManager.GetInstance().HUD.RemoveAllBossStatusEffectIcons();
			InterfaceManager.GetInstance().HUD.HideBossHealthBar(false);
		}
		if (rigidbody)
		{
			Object.Destroy(rigidbody);
		}
		if (base.collider)
		{
			Object.Destroy(base.collider);
		}
		_navAgent.enabled = false;
		_currentDeathTime = Constants.ENEMY_DEATH_TIME;
		_deathSinkLocation = base.transform.position;
		// The corpse sinks 5 units; at the 3 units per second used in DeadTick that takes about
		// 1.7 seconds after the countdown ends.
		_deathSinkLocation.y -= 5f;
		AnimationComponent.CrossFade(ANIM_DEATH_01, 0.2f, PlayMode.StopAll);
		ActorManager.Player.OnEnemyKilled(this);
	}

	/// <summary>
	/// Counts the death timer down, then sinks the animated object toward the sink point. needFree
	/// is set on arrival, or at once if the animation component is gone.
	/// </summary>
	public virtual void DeadTick(float deltaTime)
	{
		if (_currentDeathTime <= 0f)
		{
			if (!AnimationComponent)
			{
				needFree = true;
				return;
			}
			AnimationComponent.gameObject.transform.position = Vector3.MoveTowards(AnimationComponent.gameObject.transform.position, _deathSinkLocation, 3f * deltaTime);
			if (AnimationComponent.gameObject.transform.position.y <= _deathSinkLocation.y)
			{
				InterfaceManager.GetInstance().RemoveActorFromCombatTextDict(base.name);
				needFree = true;
			}
		}
		else
		{
			_currentDeathTime -= deltaTime;
		}
	}

	public virtual void DeadEndState(string nextStateName)
	{
	}

	/// <summary>
	/// Grants the enemy's XP at its level, then clears the flag so later calls give nothing.
	/// </summary>
	protected void AwardXP(PlayerActor player)
	{
		if (_canAwardXp && player)
		{
			player.AddXP(EnemyStats.XP, _stats.CurrentLevel);
			_canAwardXp = false;
		}
	}

	private void OnDestroy()
	{
		_equippedActives = null;
		if (_activeEliteAbils != null)
		{
			_activeEliteAbils.Clear();
			_activeEliteAbils = null;
		}
	}

	/// <summary>
	/// The puppet state has empty handlers, so while in it the state machine itself moves nothing.
	/// </summary>
	public void PuppetBeginState(string prevStateName)
	{
	}

	public void PuppetTick(float deltaTime)
	{
	}

	public void PuppetEndState(string nextStateName)
	{
	}
}
