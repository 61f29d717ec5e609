/*
 * Performs a leap attack. On activation it picks a target point, locks facing, movement, energy
 * regen and hit taking, and records where the jump starts and lands. Each tick moves the owner's
 * nav agent along an interpolation from start to landing over JUMP_DURATION seconds. When that
 * time is reached it spawns an impact effect sized to the hit radius, damages and stuns enemies in
 * range, smashes breakables and finishes. Deactivation sets the cooldown and releases the locks.
 * Damage, energy cost and cooldown come from per-level tables.
 */
using UnityEngine;
using AI;

public class PlayerAbility_Active_Str_Obliterate : PlayerAbility_Active
{
	#region Constants
	
	// Constant vars
	
	const float STUN_DURATION = 3f;
	const float JUMP_DURATION = 0.5f;
	
	#endregion

	#region Member Variables

	// Private vars
	
	private float _particleSpawnDist;
	/// <summary>
	/// Set per style in OnActivate: 5 for dual wield and sword and shield, 7.5 for two-handers. It
	/// sizes the enemy search, the breakable search and the shockwave.
	/// </summary>
	private float _hitRadius;
	private Vector3 _originalPos;
	private Vector3 _finalPos;
	/// <summary>
	/// Last point given to the nav agent, so each tick moves by the difference between successive
	/// interpolated points.
	/// </summary>
	private Vector3 _prevPos;
	/// <summary>
	/// Its y comes from the landing point at activation; x and z come from where the owner actually
	/// is at landing.
	/// </summary>
	private Vector3 _particleSpawnPos;
	/// <summary>
	/// Seconds since activation; OnActivate resets it to 0.
	/// </summary>
	private float _jumpDuration;
	
	#endregion

	#region CTOR

	public PlayerAbility_Active_Str_Obliterate(PlayerActor owner) : base()
	{
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.PHYSICAL;
		_owner = owner;
		_minimumLevelRequired = 10;
		_name = Localization.instance.Get("obliterate_name");
		_key = "Obliterate";
		_iconName = "pylon_GUI_icon_obliterate";
		_triggerDelay = 0.2f;
		_mvmtSpdMod = 1f;
		_atkSpdCoeff = 1.0f;
		
		_triggerParticleReference = null;
		_impactParticleReference = "Particles/Jane_Obliterate";
	}

	#endregion

	#region Properties

	public override string Description
	{
		get {
			return Localization.instance.Get("obliterate_desc");
		}
	}
	
	public override string ModifiedByAmount 
	{
		get {
			return "(+" + _owner.Stats.Strength.ToString("N0") + "%)";
		}
	}

	public override string Header1_Title
	{
		get {
			return Localization.instance.Get("abilityWeaponDmg");
		}
	}
	
	public override string Header1_Current
	{
		get {
			// Shows the table multiplier as a percentage, e.g. level 2 gives 5.00 × 100 = 500%.
			return (_unlocked)? (GetDamageAmount(CurrentLevel) * 100.0f).ToString("N0") + "%" : "---";
		}
	}
	
	public override string Header1_Upgrade 
	{
		get {
			if(!IsFullyUpgraded)
			{
				// A higher next-level multiplier is wrapped in green color markup.
				if(GetDamageAmount(NextLevel) > GetDamageAmount(CurrentLevel))
					return "[00FF00]" + (GetDamageAmount(NextLevel) * 100.0f).ToString("N0") + "%[-]";
				else
					return (GetDamageAmount(NextLevel) * 100.0f).ToString("N0") + "%";			
			}
			else
			{
				return "N/A";
			}
		}
	}

	public override string Header2_Title
	{
		get {
			return Localization.instance.Get("abilityRange");
		}
	}
	
	public override string Header2_Current
	{
		get {
			return (_unlocked)? Localization.instance.Get("abilRange_long") : "---";
		}
	}
	
	public override string Header2_Upgrade 
	{
		get {
			return (!IsFullyUpgraded)? Localization.instance.Get("abilRange_long") : "N/A";
		}
	}
	
	public override string Header3_Title
	{
		get {
			return Localization.instance.Get("abilityRadius");
		}
	}
	
	public override string Header3_Current
	{
		get {
			return (_unlocked)? Localization.instance.Get("abilRadius_small") : "---";
		}
	}
	
	public override string Header3_Upgrade 
	{
		get {
			return (!IsFullyUpgraded)? Localization.instance.Get("abilRadius_small") : "N/A";
		}
	}
	
	public override string Header6_Current
	{
		get {
			return (_unlocked)? GetEnergyCost(CurrentLevel).ToString() : "---";
		}
	}
	
	public override string Header6_Upgrade 
	{
		get {
			if(!IsFullyUpgraded)
			{
				// For cost, a lower next value counts as the gain and is shown green.
				if(GetEnergyCost(NextLevel) < GetEnergyCost(CurrentLevel))
					return "[00FF00]" + GetEnergyCost(NextLevel).ToString() + "[-]";
				else
					return GetEnergyCost(NextLevel).ToString();	
			}
			else
			{
				return "N/A";
			}
		}
	}

	public override string Header7_Current
	{
		get {
			return (_unlocked)? GetCooldown(CurrentLevel).ToString() : "---";
		}
	}
	
	public override string Header7_Upgrade 
	{
		get {
			if(!IsFullyUpgraded)
			{
				if(GetCooldown(NextLevel) < GetCooldown(CurrentLevel))
					return "[00FF00]" + GetCooldown(NextLevel).ToString() + "[-]";
				else
					return GetCooldown(NextLevel).ToString();
			}
			else
			{
				return "N/A";
			}
		}
	}

	/// <summary>
	/// Maps upgrade levels 0 to 5 to a weapon-damage multiplier. Any other level falls back to 3,
	/// the level 0 value.
	/// </summary>
	float GetDamageAmount(int breakpoint)
	{
		switch (breakpoint)
		{
		case 0: { return 3.00f; }
		case 1: { return 4.00f; }
		case 2: { return 5.00f; }
		case 3: { return 6.00f; }
		case 4: { return 7.50f; }
		case 5: { return 9.00f; }
		}
		
		return 3f;
	}

	/// <summary>
	/// Cost drops by 5 per level, from 75 to 50. Out-of-range levels cost 75.
	/// </summary>
	int GetEnergyCost(int breakpoint)
	{
		switch (breakpoint)
		{
		case 0: { return 75; }
		case 1: { return 70; }
		case 2: { return 65; }
		case 3: { return 60; }
		case 4: { return 55; }
		case 5: { return 50; }
		}
		
		return 75;
	}
	
	
	/// <summary>
	/// Cooldown drops by 5 per level, from 40 to 15. Out-of-range levels give 40.
	/// </summary>
	int GetCooldown(int breakpoint)
	{
		switch (breakpoint)
		{
		case 0: { return 40; }
		case 1: { return 35; }
		case 2: { return 30; }
		case 3: { return 25; }
		case 4: { return 20; }
		case 5: { return 15; }
		}
		
		return 40;
	}
	
	#endregion

	#region Methods

	public override void Equip()
	{
		base.Equip();
	}
	
    public override void OnActivate()
    {
		// Can't cast if
		if (_owner.Stats.MovementSpeed <= 0.001f)
		{
			// Bails out before paying energy or setting _triggered, so OnDeactivate returns
			// without starting a cooldown.
			_isFinished = true;
			return;
		}
		
		// Set the correct energy cost
		_energyCost = GetEnergyCost(CurrentLevel);

        // Call the base method
        base.OnActivate();
		// Marks a started leap so OnDeactivate knows to start the cooldown and release the locks.
		_triggered = true;
		
		// Perform any unique 'on activate' stuff you need:
		_owner.DrawWeapons();

		if (_owner.PlayerStats.IsDualWielding)
		{
			_animationName = "DW_Obliterate";
		}
		else if(_owner.PlayerStats.IsUsingSwordAndShield)
		{
			_animationName = "1H_Obliterate";
		}
		else if (_owner.PlayerStats.IsUsingTwoHander)
		{
			_animationName = "2H_Obliterate";
		}
		
		// Play the animation
		_owner.AnimationComponent[_animationName].speed = 2f;
		_owner.AnimationComponent.CrossFade(_animationName, 0.2f);
		_isFinished = false;
		
		AudioManager.GetInstance().PlaySound(_owner.transform, 
		                                     (AudioClip)ResourceManager.GetResource("Sounds/Jane/Str Abilities/Jane_Ability_sfx_obliterate_jump_01"),
		                                     1.0f, 1f);

		_jumpDuration = 0f;
		// Defaults to 10 units straight ahead. If the line-of-sight search finds an enemy, that
		// enemy's position is used instead.
		Vector3 target = _owner.transform.position + _owner.transform.forward * 10f;
		CombatActor potentialTarget = ActorManager.GetInstance().GetEnemyBestLineOfSight(_owner.transform.position, _owner.transform.forward, -1f, 20f);
		if (potentialTarget)
			target = potentialTarget.transform.position;

		// Freeze logic and the player's movement
		_owner.CannotBeHit = true;
		_owner.DisableEnergyRegen(true);
		_owner.LockLookDir(true);
		_owner.SetLookDirection(Vector3.Normalize(target - _owner.transform.position));
		_owner.FreezeMovement(true);

		// The landing point stops short of the target by _particleSpawnDist, measured along the
		// line back toward the owner's start.
		_finalPos = target + Vector3.Normalize(_owner.transform.position - target)*_particleSpawnDist;
		_originalPos = _owner.transform.position;
		_particleSpawnPos.y = _finalPos.y;
		_prevPos = _originalPos;

		float particleDist = 0f;
		if (_owner.PlayerStats.IsDualWielding)
		{
			particleDist = 1.2f;
			_hitRadius = 5f;
		}
		else if (_owner.PlayerStats.IsUsingSwordAndShield)
		{
			particleDist = 1.43f;
			_hitRadius = 5f;
		}
		else if (_owner.PlayerStats.IsUsingTwoHander)
		{
			particleDist = 1.5f;
			_hitRadius = 7.5f;
		}
		_particleSpawnDist = particleDist;
	}

    /// <summary>
    /// Does nothing unless a leap started. Otherwise it sets the cooldown from the level table
    /// before the base call, then undoes every lock OnActivate applied.
    /// </summary>
    public override void OnDeactivate()
    { 
		if (!_triggered)
			return;

		_cooldown = GetCooldown(CurrentLevel);

        // Call the base method
        base.OnDeactivate();

		_owner.DisableEnergyRegen(false);
		_owner.LockLookDir(false);
		_owner.FreezeMovement(false);
		_owner.CannotBeHit = false;
		_triggered = false;
    }

    public override void ActiveTick(float deltaTime)
    {
		if (_isFinished)
			return;

		Vector3 dest = Vector3.zero;
		// moveAmount is the fuzzy value of elapsed time within 0 to JUMP_DURATION, and it blends
		// each axis from the start point to the landing point.
		float moveAmount = FuzzyLogic.IsItMax(_jumpDuration, 0f, JUMP_DURATION);
		dest.x = FuzzyLogic.Defuzzify(moveAmount, _originalPos.x, _finalPos.x);
		dest.y = FuzzyLogic.Defuzzify(moveAmount, _originalPos.y, _finalPos.y);
		dest.z = FuzzyLogic.Defuzzify(moveAmount, _originalPos.z, _finalPos.z);

		_owner.MoveNavAgent(dest - _prevPos, true);
		_prevPos = dest;
		_jumpDuration += deltaTime;
		
		// Landing is handled on the first tick whose elapsed time reaches 0.5 s.
		if (_jumpDuration >= JUMP_DURATION)
		{
			_particleSpawnPos.x = _owner.transform.position.x;
			_particleSpawnPos.z = _owner.transform.position.z;

			GameObject go = ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, _particleSpawnPos, Quaternion.identity, true);
			// Only the first child named shockwave is changed. Its end scale becomes the hit
			// diameter, e.g. radius 7.5 gives 15 on each axis.
			Scaler[] scalers = go != null ? go.GetComponentsInChildren<Scaler>() : null;
			if (scalers != null && scalers.Length > 0)
			{
				for (int i = 0; i < scalers.Length; ++i )
				{
					if (scalers[i].gameObject.name == "shockwave")
					{
						scalers[i].endScale = new Vector3(_hitRadius * 2f, _hitRadius * 2f, _hitRadius * 2f);
						break;
					}
				}
			}

			HitEnemies();
			HitObjects();

			AudioManager.GetInstance().PlaySound(_owner.transform.position, 
			                                     (AudioClip)ResourceManager.GetResource("Sounds/Jane/Str Abilities/Jane_Ability_sfx_obliterate_impact_01"),
			                                     1.0f, 1.4f);

			_isFinished = true;
		}
    }
	
	/// <summary>
	/// Searches around the owner's landed position, so every enemy within _hitRadius is hit once.
	/// </summary>
	private void HitEnemies()
	{
		// Get any enemies and deal damage to them
		CombatActor[] results = ActorManager.GetInstance().GetAllEnemiesInRange(_owner.transform.position, _hitRadius);
		if(results != null && results.Length > 0)
		{
			for (int i = 0; i < results.Length; i++)
			{
				OnEnemyHit(results[i]);
			}
		}
	}

	protected void OnEnemyHit(CombatActor actor)
	{
		bool wasCrit = false;
		// The multiplier comes from the current level's entry in the damage table.
		int damage = CalculateDamage(GetDamageAmount(base.CurrentLevel), out wasCrit);
		if (actor.WillTakeDamage(_owner, damage, true))
		{
			_owner.OnDamageInflicted(actor, this, ref damage, wasCrit);

			if(actor is Enemy)
			{
				ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position, actor as Enemy);
			}

			// Always shake the camera
			CameraManager.GetInstance().ShakeCamera(4, 1.5f, 0.2f);
			
			// Only targets that accepted the damage are stunned, for STUN_DURATION seconds.
			StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.STUN, STUN_DURATION);
		}
	}

	/// <summary>
	/// Breakables use the same radius around the owner as the enemy search.
	/// </summary>
	private void HitObjects()
	{
		// Check for any possible breakables in range
		BreakableObject[] breakables = ObjectManager.GetInstance().GetAllBreakablesInRange(_owner.transform.position, _hitRadius);
		
		// Smash the breakables we found
		_owner.SmashBreakables(breakables);
	}
	#endregion
}
