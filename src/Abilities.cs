/*
 * Defines three intelligence-scaled active abilities for the player: a self-heal, a fan of icicle
 * projectiles and a thrown poison vial. Each ability caches the owning PlayerActor and fills in
 * the base PlayerAbility_Active fields in its constructor. The HeaderN_* properties render
 * stat-panel text from per-level lookup tables indexed by CurrentLevel and NextLevel. At run time
 * the flow is OnActivate, then ActiveTick once per frame, then OnDeactivate. OnActivate picks the
 * energy cost and starts the animation, ActiveTick counts down a trigger delay, fires the effect
 * once and then waits for the animation to end, and OnDeactivate clears the _triggered flag so the
 * next cast can fire again.
 */
using UnityEngine;

/// <summary>
/// Self-heal that restores a fraction of the owner's max health, scaled by level and Intelligence,
/// with a fixed 60 second cooldown.
/// </summary>
public class PlayerAbility_Active_Int_Heal : PlayerAbility_Active
{
	/// <summary>
	/// Sets the base-class fields. The trigger delay is zero, so the heal lands on the first
	/// ActiveTick after activation.
	/// </summary>
	public PlayerAbility_Active_Int_Heal(PlayerActor owner)
	{
		_abilityStat			= AbilStat.INTELLIGENCE;
		_damageType				= DmgType.NONE;
		_owner 					= owner;
		_minimumLevelRequired 	= 1;
		_name 					= Localization.instance.Get("heal_name");
		_key					= "Heal";
		_iconName 				= "pylon_GUI_icon_Heal";
		_animationName			= "DW_Cast";
		_triggerDelay 			= 0f;
		_cooldown				= 60f;
		_mvmtSpdMod				= 1f;
		_atkSpdCoeff			= 2f;
		_triggerParticleReference = "Particles/Jane_Heal";
		_impactParticleReference = null;
        // With a coefficient of 0.01, each point of Intelligence is worth 0.01 percentage points
        // of heal. For example, 50 Intelligence adds 0.5%.
        _statCoefficient = 1f / 100f;
	}
	
	public override string Description
	{
		get{return Localization.instance.Get("heal_desc");}
	}

    public override string ModifiedByAmount
    {
        // Shows only the Intelligence bonus, as a percent with one decimal place. For example, 50
        // Intelligence × 0.01 gives "(+0.5%)". The level-based part is shown separately in
        // Header1.
        get { return "(+" + (_owner.Stats.Intelligence * _statCoefficient).ToString("F1") + "%)"; }
    }

    public override string Header1_Title
    {
        get{return Localization.instance.Get("abilityHealthRestored");}
    }

	public override string Header1_Current
	{
		get
		{
			// Displays only the table value for the current level, without the Intelligence bonus.
			// At level 2, 0.30 × 100 is shown as "30%".
			return _unlocked ? (GetHealAmount(CurrentLevel) * 100).ToString("N0") + "%" : "---";
		}
	}

	public override string Header1_Upgrade
	{
		get
		{
			if(!IsFullyUpgraded)
			{	 
				// Wraps the next-level value in a [00FF00]…[-] colour tag only when it is an
				// improvement. Otherwise it prints the value plain.
				if(GetHealAmount(NextLevel) > GetHealAmount(CurrentLevel))
					return "[00FF00]" + (GetHealAmount(NextLevel) * 100).ToString("N0") + "%[-]";
				else
					return (GetHealAmount(NextLevel) * 100).ToString("N0") + "%";
			}
			else
				return "N/A";
		}
	}

    public override string Header6_Current
    {
        get
        {
            return _unlocked ? GetEnergyCost(CurrentLevel).ToString() : "---";
        }
    }

    public override string Header6_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                // For energy cost a lower value is the improvement, so the comparison is reversed
                // compared with the heal amount.
                if (GetEnergyCost(NextLevel) < GetEnergyCost(CurrentLevel))
                    return "[00FF00]" + GetEnergyCost(NextLevel).ToString() + "[-]";
                else
                    return GetEnergyCost(NextLevel).ToString();
            }
            else
                return "N/A";
        }
    }

	public override string Header7_Current
	{
		get
		{
			// The cooldown never changes with level, so the current and upgrade columns both show
			// the constant 60.
			return (_unlocked) ? _cooldown.ToString("N0") : "---";
		}
	}

	public override string Header7_Upgrade
	{
		get {return (!IsFullyUpgraded) ? _cooldown.ToString("N0") : "N/A";}
	}

	/// <summary>
	/// Heal fraction per level, rising from 0.20 at level 0 to 0.50 at level 5. Any level outside
	/// 0–5 falls back to the level 0 value.
	/// </summary>
	private float GetHealAmount(int breakpoint)
	{
		switch(breakpoint)
		{
		case 0:
			return .20f;
		case 1:
			return .25f;
		case 2:
			return .30f;
		case 3:
			return .35f;
		case 4:
			return .40f;
		case 5:
			return .50f;
		default:
			return .20f;
		}
	} 

    /// <summary>
    /// Energy cost per level, falling from 50 to 25. Out-of-range levels fall back to 50.
    /// </summary>
    public int GetEnergyCost(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 50;
            case 1:
                return 45;
            case 2:
                return 40;
            case 3:
                return 35;
            case 4:
                return 30;
            case 5:
                return 25;
            default:
                return 50;
        }
    }

    public override void OnActivate()
    {
        // Assigned before base.OnActivate so that the cost for the current level is in place when
        // the base activation runs.
        _energyCost = GetEnergyCost(CurrentLevel);

		base.OnActivate();

		_owner.DrawWeapons();

		// Picks the cast animation that matches the weapon loadout. If none of the three checks
		// match, _animationName keeps whatever value it last had.
		if(_owner.PlayerStats.IsDualWielding)
			_animationName = "DW_Cast";
		else if(_owner.PlayerStats.IsUsingSwordAndShield)
			_animationName = "1H_Cast";
		else if(_owner.PlayerStats.IsUsingTwoHander)
			_animationName = "2H_Cast";

		// Sets the clip's playback speed to AbilitySpeed before cross-fading over 0.2 seconds.
		// ActiveTick later waits for this same clip to stop.
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		_owner.AnimationComponent.CrossFade(_animationName, .2f);

		// The delay is not divided by AbilitySpeed here. Because it is zero, the heal fires on the
		// first tick regardless.
		_currentTriggerDelay = _triggerDelay;

		_isFinished = false;
	}

	public override void OnDeactivate ()
	{
		base.OnDeactivate();

		// Resetting this flag lets the next activation fire its heal. If it stayed true,
		// ActiveTick would skip straight to waiting for the animation.
		_triggered = false;
	}
	
	//-------------------------------------------------
	public override void ActiveTick(float deltaTime)
	{
		// Delay until trigger
		if(_currentTriggerDelay <= 0f)
		{
			// Trigger heal
			if(!_triggered)
			{
				// The flag is set before the heal runs. Later ticks take the else branch and only
				// watch the animation, so the heal is applied once per cast.
				_triggered = true;

				TriggerHeal();
			}
			
			// End when animation done
			else
			{
				// Finishing is checked on a later tick than the trigger, so a cast always lasts at
				// least two ticks.
				if(!_owner.AnimationComponent.IsPlaying(_animationName))
				{
					_isFinished = true;
				}
			}
		}
		else
			_currentTriggerDelay -= deltaTime;
	}

	//-------------------------------------------------
	private void TriggerHeal()
	{
        // Adds the level fraction to the Intelligence bonus, converted from percent to a fraction.
        // At level 2 with 50 Intelligence this is 0.30 + 50 × 0.01 / 100 = 0.305.
        float healAmount = (GetHealAmount(CurrentLevel) + _owner.Stats.Intelligence * _statCoefficient / 100f);
        // Continuing the example, a MaxHealth of 200 gives RoundToInt(61.0) = 61 health restored.
        int healing = Mathf.RoundToInt(_owner.Stats.MaxHealth * healAmount);
        // The owner is both the source and the target of the healing.
        _owner.ReceiveHealing(_owner, healing, false);
       
		
		ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.transform.position, Quaternion.identity, true, _owner.transform, true);
		AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Int Abilities/Jane_Ability_sfx_heal_01"), 1f, 1f, 0);
	}
}

//--------------------------------------------------------------------------
public class PlayerAbility_Active_Int_Icicles : PlayerAbility_Active
{
	/// <summary>
	/// Slow duration shown in the Header4 stat panel. The AddDebuff call in OnEnemyHit passes no
	/// duration.
	/// </summary>
	private const float SLOW_DURATION = 5f;
    /// <summary>
    /// Recomputed on every read, so each projectile starts 1 unit ahead of the owner's current
    /// chest position and facing.
    /// </summary>
    private Vector3 SpawnPos{  get { return _owner.chest.position + _owner.transform.forward * _fireDist; }  }
    private const float _fireDist = 1f;
    private const float _homingFactor = 1.2f;
    private const float _speed = 24f;
	
	public PlayerAbility_Active_Int_Icicles(PlayerActor owner)
	{
		_abilityStat			= AbilStat.INTELLIGENCE;
		_damageType				= DmgType.MAGICAL;
		_owner 					= owner;
		// Has no cooldown (the panel shows "none"), so it is limited only by its energy cost.
		_minimumLevelRequired 	= 5;
		_name 					= Localization.instance.Get("icicles_name");
		_key					= "Icicles";
		_iconName 				= "pylon_GUI_icon_icicles";
		_animationName			= "DW_Cast";
		_triggerDelay 			= 0.5f;
		_cooldown				= 0f;
		_mvmtSpdMod				= 0f;
		_atkSpdCoeff			= 2f;
		_triggerParticleReference = "Particles/Jane_Icicles";
		_impactParticleReference = "Particles/Jane_Icicles_HitEffect";
	}
	
	public override string Description
	{
		get{return Localization.instance.Get("icicles_desc");}
	}

    public override string ModifiedByAmount
    {
        // Shows raw Intelligence as a percent bonus, for example "(+50%)" at 50 Intelligence.
        get { return "(+" + _owner.Stats.Intelligence.ToString("N0") + "%)"; }
    }

	public override string Header1_Title
	{
		get{return Localization.instance.Get("abilityWeaponDmg");}
	}
	
	public override string Header1_Current
	{
		get
		{
			return _unlocked ? (GetDamageAmount(CurrentLevel) * 100).ToString("N0") + "%" : "---";
		}
	}
	
	public override string Header1_Upgrade
	{
		get
		{
			if(!IsFullyUpgraded)
			{	 
				if(GetDamageAmount(NextLevel) > GetDamageAmount(CurrentLevel))
					return "[00FF00]" + (GetDamageAmount(NextLevel) * 100).ToString("N0") + "%[-]";
				else
					return (GetDamageAmount(NextLevel) * 100).ToString("N0") + "%";
			}
			else
				return "N/A";
		}
	}


	public override string Header2_Title
	{
		get{return Localization.instance.Get("abilityRange");}
	}

	public override string Header2_Current
	{
		get
		{
			return (_unlocked) ? Localization.instance.Get("abilRange_long") : "---";
		}
	}

	public override string Header2_Upgrade
	{
		get {return (!IsFullyUpgraded) ? Localization.instance.Get("abilRange_long") : "N/A";}
	}

	public override string Header3_Title
	{
		get{return Localization.instance.Get("abilityMovSpeedReduction");}
	}

	public override string Header3_Current
	{
		get
		{
			// The 40% movement-speed reduction is a fixed display value and does not change with
			// level.
			return (_unlocked) ? (40).ToString("N0") + "%" : "---";
		}
	}

	public override string Header3_Upgrade
	{
		get {return (!IsFullyUpgraded) ? (40).ToString("N0") + "%" : "N/A";}
	}

	public override string Header4_Title
	{
		get{return Localization.instance.Get("abilitySlowDuration");}
	}
	
	public override string Header4_Current
	{
		get
		{
			// Formats the constant with one decimal place, giving "5.0".
			return (_unlocked) ? (SLOW_DURATION).ToString("F1") : "---";
		}
	}
	
	public override string Header4_Upgrade
	{
		get {return (!IsFullyUpgraded) ? (SLOW_DURATION).ToString("F1") : "N/A";}
	}

	public override string Header5_Title
	{
		get{return Localization.instance.Get("abilityProjectiles");}
	}
	
	public override string Header5_Current
	{
		get
		{
			return (_unlocked) ? GetNumProjectiles(CurrentLevel).ToString("N0") : "---";
		}
	}
	
	public override string Header5_Upgrade
	{
		get
		{
			if(!IsFullyUpgraded)
			{
				// The count rises only at levels 2 and 4, so at other levels the upgrade column
				// prints without the green tag.
				if(GetNumProjectiles(NextLevel) > GetNumProjectiles(CurrentLevel))
					return "[00FF00]" + GetNumProjectiles(NextLevel).ToString("N0") + "[-]";
				else
					return GetNumProjectiles(NextLevel).ToString("N0");
			}
			else
				return "N/A";
		}
	}

    public override string Header6_Current
    {
        get
        {
            return _unlocked ? GetEnergyCost(CurrentLevel).ToString() : "---";
        }
    }

    public override string Header6_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetEnergyCost(NextLevel) < GetEnergyCost(CurrentLevel))
                    return "[00FF00]" + GetEnergyCost(NextLevel).ToString() + "[-]";
                else
                    return GetEnergyCost(NextLevel).ToString();
            }
            else
                return "N/A";
        }
    }

    public override string Header7_Current
    {
        get
        {
            return (_unlocked) ? Localization.instance.Get("noneLabel") : "---";
        }
    }

	/// <summary>
	/// Weapon-damage multiplier per level, from 0.75 to 1.25. Out-of-range levels fall back to
	/// 0.75.
	/// </summary>
	private float GetDamageAmount(int breakpoint)
	{
		switch(breakpoint)
		{
		case 0:
			return 0.75f;
		case 1:
			return 0.85f;
		case 2:
			return 0.95f;
		case 3:
			return 1.05f;
		case 4:
			return 1.15f;
		case 5:
			return 1.25f;
		default:
			return 0.75f;
		}
	}

	/// <summary>
	/// Projectile count is paired by level: levels 0–1 give 3, levels 2–3 give 4 and levels 4–5
	/// give 5. OnEnemyHit divides damage by this count.
	/// </summary>
	private int GetNumProjectiles(int breakpoint)
	{
		switch(breakpoint)
		{
		case 0:
		case 1:
			return 3;
		case 2:
		case 3:
			return 4;
		case 4:
		case 5:
			return 5;
		default:
			return 3;
		}
	}

    /// <summary>
    /// Energy cost per level, from 15 down to 10. Out-of-range levels fall back to 15.
    /// </summary>
    private int GetEnergyCost(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 15;
            case 1:
                return 14;
            case 2:
                return 13;
            case 3:
                return 12;
            case 4:
                return 11;
            case 5:
                return 10;
            default:
                return 15;
        }
    }
	
	//-------------------------------------------------
	public override void OnActivate ()
	{
        // Set before the base call, in the same way as the heal ability.
        _energyCost = GetEnergyCost(CurrentLevel);

		base.OnActivate();
		
		_owner.DrawWeapons();
		
		if(_owner.PlayerStats.IsDualWielding)
			_animationName = "DW_Cast";
		else if(_owner.PlayerStats.IsUsingSwordAndShield)
			_animationName = "1H_Cast";
		else if(_owner.PlayerStats.IsUsingTwoHander)
			_animationName = "2H_Cast";
		
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		_owner.AnimationComponent.CrossFade(_animationName, .2f);
		
		// The wind-up shortens with attack speed. For example, 0.5 / 2 gives 0.25 seconds when
		// AbilitySpeed is 2.
		_currentTriggerDelay = _triggerDelay / AbilitySpeed;

		_isFinished = false;
	}
	
	//-------------------------------------------------
	public override void OnDeactivate ()
	{
		base.OnDeactivate();
		
		_triggered = false;
	}
	
	//-------------------------------------------------
	public override void ActiveTick(float deltaTime)
	{
		// Delay until trigger
		if(_currentTriggerDelay <= 0f)
		{
			// Trigger
			if(!_triggered)
			{
				// Set first, so the volley is launched exactly once per activation.
				_triggered = true;
				
				// These level thresholds choose the same counts as GetNumProjectiles for levels
				// 0–5. That keeps the per-projectile damage split in OnEnemyHit consistent with
				// the number of icicles actually fired.
				if(CurrentLevel >= 4)
					Fire5Projectiles();
				else if(CurrentLevel >= 2)
					Fire4Projectiles();
				else
					Fire3Projectiles();

				AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Int Abilities/Jane_Ability_sfx_icicles_throw_01"), 1f, 1f, 0);
			}
			
			// End when animation done
			else
			{
				if(!_owner.AnimationComponent.IsPlaying(_animationName))
				{
					_isFinished = true;
				}
			}
		}
		else
			_currentTriggerDelay -= deltaTime;
	}

	//-------------------------------------------------
	protected void OnTriggerCollision(GameObject obj)
	{
		//  Damage enemy
		if(obj.GetComponent<CombatActor>())
		{
			// Any object carrying a CombatActor is treated as a damage target.
			OnEnemyHit(obj.GetComponent<CombatActor>());
		}
		// Pass collision to other types
		else
		{
			// Everything else is routed to breakable-object handling.
			OnBreakableObjectHit(obj.GetComponent<BreakableObject>());
		}
	}
	
	//-------------------------------------------------
	private void OnEnemyHit(CombatActor actor)
	{
        bool isCrit = false;
        float weaponDamage = GetDamageAmount(CurrentLevel);
        // CalculateDamage returns the full damage of the cast and reports through isCrit whether
        // it was a critical hit.
        int damage = CalculateDamage(weaponDamage, out isCrit);

        // Must be divided by number of projectiles since each projectile calls this function individually.
        damage = Mathf.Max(Mathf.RoundToInt(damage / (float)GetNumProjectiles(CurrentLevel)), 1);

        // Damage is split across projectiles. For example, 100 damage with 4 icicles gives 25 per
        // hit, and 2 damage with 5 icicles gives RoundToInt(0.4) = 0, raised to the floor of 1.
        // The slow, impact effect and sound are applied only when WillTakeDamage returns true.
        if (actor.WillTakeDamage(_owner, damage, true, true))
		{
            // Damage is passed by ref, so OnDamageInflicted can change it. The last argument is
            // the per-projectile share, for example 0.25 with four icicles.
            _owner.OnDamageInflicted(actor, this, ref damage, isCrit, 1f / (float)GetNumProjectiles(CurrentLevel));

            // Every icicle that lands applies its own slow debuff to the actor.
            StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.SLOW, null, null);

			ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true, null, true);
            AudioManager.GetInstance().PlaySound(actor.transform.position, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Int Abilities/Jane_Ability_sfx_icicles_impact_01"), 1f, 1f);
		}
	}

	protected void OnBreakableObjectHit(BreakableObject obj)
	{
		_owner.SmashBreakable(obj);
	}

	private void Fire3Projectiles()
	{
        // The direction is 1.2 × forward + 0.2 × right, about 9.5 degrees to the right. The minus
        // version mirrors it to the left, and the third shot goes straight ahead. The same vector
        // sets the rotation and is also passed as the next launch argument.
        Vector3 dest = _owner.transform.forward + (_owner.transform.forward + _owner.transform.right) * 0.2f;
        ProjectileManager.LaunchProjectile(_triggerParticleReference, SpawnPos, Quaternion.LookRotation(dest), dest, _speed, OnTriggerCollision, false,  Constants.PLAYER_ATTACK_LAYER, false, Constants.MAX_PROJECTILE_DISTANCE);

        dest = _owner.transform.forward + (_owner.transform.forward - _owner.transform.right) * 0.2f;
        ProjectileManager.LaunchProjectile(_triggerParticleReference, SpawnPos, Quaternion.LookRotation(dest), dest, _speed, OnTriggerCollision, false,  Constants.PLAYER_ATTACK_LAYER, false, Constants.MAX_PROJECTILE_DISTANCE);

        dest = _owner.transform.forward;
        ProjectileManager.LaunchProjectile(_triggerParticleReference, SpawnPos, Quaternion.LookRotation(dest), dest, _speed, OnTriggerCollision, false,  Constants.PLAYER_ATTACK_LAYER, false, Constants.MAX_PROJECTILE_DISTANCE);
	}

	private void Fire4Projectiles()
	{
        // The inner pair uses an offset of 0.1, about 5.2 degrees either side, and the outer pair
        // uses 0.2. There is no centre shot, so four icicles fan out symmetrically.
        Vector3 dest = _owner.transform.forward + (_owner.transform.forward + _owner.transform.right) * 0.1f;
        ProjectileManager.LaunchProjectile(_triggerParticleReference, SpawnPos, Quaternion.LookRotation(dest), dest, _speed, OnTriggerCollision, false,  Constants.PLAYER_ATTACK_LAYER, false, Constants.MAX_PROJECTILE_DISTANCE);

        dest = _owner.transform.forward + (_owner.transform.forward - _owner.transform.right) * 0.1f;
        ProjectileManager.LaunchProjectile(_triggerParticleReference, SpawnPos, Quaternion.LookRotation(dest), dest, _speed, OnTriggerCollision, false,  Constants.PLAYER_ATTACK_LAYER, false, Constants.MAX_PROJECTILE_DISTANCE);

        dest = _owner.transform.forward + (_owner.transform.forward + _owner.transform.right) * 0.2f;
        ProjectileManager.LaunchProjectile(_triggerParticleReference, SpawnPos, Quaternion.LookRotation(dest), dest, _speed, OnTriggerCollision, false,  Constants.PLAYER_ATTACK_LAYER, false, Constants.MAX_PROJECTILE_DISTANCE);

        dest = _owner.transform.forward + (_owner.transform.forward - _owner.transform.right) * 0.2f;
        ProjectileManager.LaunchProjectile(_triggerParticleReference, SpawnPos, Quaternion.LookRotation(dest), dest, _speed, OnTriggerCollision, false,  Constants.PLAYER_ATTACK_LAYER, false, Constants.MAX_PROJECTILE_DISTANCE);
	}

	private void Fire5Projectiles()
	{
        // Combines both fans: the inner pair at about ±5.2 degrees, a centre shot, and the outer
        // pair at about ±9.5 degrees.
        Vector3 dest = _owner.transform.forward + (_owner.transform.forward + _owner.transform.right) * 0.1f;
        ProjectileManager.LaunchProjectile(_triggerParticleReference, SpawnPos, Quaternion.LookRotation(dest), dest, _speed, OnTriggerCollision, false,  Constants.PLAYER_ATTACK_LAYER, false, Constants.MAX_PROJECTILE_DISTANCE);

        dest = _owner.transform.forward + (_owner.transform.forward - _owner.transform.right) * 0.1f;
        ProjectileManager.LaunchProjectile(_triggerParticleReference, SpawnPos, Quaternion.LookRotation(dest), dest, _speed, OnTriggerCollision, false,  Constants.PLAYER_ATTACK_LAYER, false, Constants.MAX_PROJECTILE_DISTANCE);

        dest = _owner.transform.forward;
        ProjectileManager.LaunchProjectile(_triggerParticleReference, SpawnPos, Quaternion.LookRotation(dest), dest, _speed, OnTriggerCollision, false,  Constants.PLAYER_ATTACK_LAYER, false, Constants.MAX_PROJECTILE_DISTANCE);

        dest = _owner.transform.forward + (_owner.transform.forward + _owner.transform.right) * 0.2f;
        ProjectileManager.LaunchProjectile(_triggerParticleReference, SpawnPos, Quaternion.LookRotation(dest), dest, _speed, OnTriggerCollision, false,  Constants.PLAYER_ATTACK_LAYER, false, Constants.MAX_PROJECTILE_DISTANCE);

        dest = _owner.transform.forward + (_owner.transform.forward - _owner.transform.right) * 0.2f;
        ProjectileManager.LaunchProjectile(_triggerParticleReference, SpawnPos, Quaternion.LookRotation(dest), dest, _speed, OnTriggerCollision, false,  Constants.PLAYER_ATTACK_LAYER, false, Constants.MAX_PROJECTILE_DISTANCE);
	}
}

//--------------------------------------------------------------------------
public class PlayerAbility_Active_Int_DeathVial : PlayerAbility_Active
{
	/// <summary>
	/// Poison lasts 5 seconds. TriggerEnter adds 0.05 seconds when applying the debuff.
	/// </summary>
	private const float DURATION = 5f;
	private float _dotWpnDmgMod;
	private float _tickInterval { get{ return 1f / AbilitySpeed;}}
    /// <summary>
    /// Stores a Transform rather than a position, so the throw aims at wherever the target is when
    /// the trigger fires.
    /// </summary>
    private Transform _throwTarget;

	public PlayerAbility_Active_Int_DeathVial(PlayerActor owner)
	{
		_abilityStat			= AbilStat.INTELLIGENCE;
		_damageType				= DmgType.MAGICAL;
		_owner 					= owner;
		_minimumLevelRequired 	= 8;
		_name 					= Localization.instance.Get("deathVial_name");
		_key					= "Death Vial";
		_iconName 				= "pylon_GUI_icon_deathVial";
		_animationName			= "Toss";
		// A fixed wind-up of 17/60 ≈ 0.283 seconds. It is not scaled by AbilitySpeed.
		_triggerDelay 			= 17f / 60f;
		_cooldown				= 0f;
        // Placeholder cost only. OnActivate overwrites it with the value from the level table.
        _energyCost = 60;
		_mvmtSpdMod				= 1f;
		_atkSpdCoeff			= 1f;
		_triggerParticleReference = "Particles/DeathVial";
		_impactParticleReference = "Particles/Global_PoisonExplosion";
	}
	
	public override string Description
	{
		get{return Localization.instance.Get("deathVial_desc");}
	}

    public override string ModifiedByAmount
    {
        get { return "(+" + _owner.Stats.Intelligence.ToString("N0") + "%)"; }
    }

    public override string Header1_Title
    {
        get
        {
            return Localization.instance.Get("abilityPoisonDmg");
        }
    }

    public override string Header1_Current
    {
        get
        {
            return _unlocked ? (GetPoisonDamage(CurrentLevel) * 100).ToString("N0") + "%" : "---";
        }
    }

    public override string Header1_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetPoisonDamage(NextLevel) > GetPoisonDamage(CurrentLevel))
                    return "[00FF00]" + (GetPoisonDamage(NextLevel) * 100).ToString("N0") + "%[-]";
                else
                    return (GetPoisonDamage(NextLevel) * 100).ToString("N0") + "%";
            }
            else
                return "N/A";
        }
    }

	public override string Header2_Title
	{
		get{return Localization.instance.Get("abilityDuration");}
	}

	public override string Header2_Current
	{
		get
		{
			return (_unlocked) ? DURATION.ToString("F1") : "---";
		}
	}

	public override string Header2_Upgrade
	{
		get {return (!IsFullyUpgraded) ? DURATION.ToString("F1") : "N/A";}
	}

	public override string Header3_Title
	{
		get{return Localization.instance.Get("abilityRange");}
	}

	public override string Header3_Current
	{
		get
		{
			return (_unlocked) ? Localization.instance.Get("abilRange_long") : "---";
		}
	}

	public override string Header3_Upgrade
	{
		get {return (!IsFullyUpgraded) ? Localization.instance.Get("abilRange_long") : "N/A";}
	}

	public override string Header4_Title
	{
		get{return Localization.instance.Get("abilityRadius");}
	}

	public override string Header4_Current
	{
		get
		{
			return (_unlocked) ? Localization.instance.Get("abilRadius_small") : "---";
		}
	}

	public override string Header4_Upgrade
	{
		get {return (!IsFullyUpgraded) ? Localization.instance.Get("abilRadius_small") : "N/A";}
	}

    public override string Header6_Current
    {
        get
        {
            return _unlocked ? GetEnergyCost(CurrentLevel).ToString() : "---";
        }
    }

    public override string Header6_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetEnergyCost(NextLevel) < GetEnergyCost(CurrentLevel))
                    return "[00FF00]" + GetEnergyCost(NextLevel).ToString() + "[-]";
                else
                    return GetEnergyCost(NextLevel).ToString();
            }
            else
                return "N/A";
        }
    }

    public override string Header7_Current
    {
        get
        {
            return _unlocked ? GetCooldown(CurrentLevel).ToString() : "---";
        }
    }

    public override string Header7_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetCooldown(NextLevel) < GetCooldown(CurrentLevel))
                    return "[00FF00]" + GetCooldown(NextLevel).ToString() + "[-]";
                else
                    return GetCooldown(NextLevel).ToString();
            }
            else
                return "N/A";
        }
    }

    private float GetPoisonDamage(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 1.1f;
            case 1:
                return 1.2f;
            case 2:
                return 1.3f;
            case 3:
                return 1.4f;
            case 4:
                return 1.6f;
            case 5:
                return 1.75f;
            default:
                return 1.1f;
        }
    }

    private int GetEnergyCost(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 50;
            case 1:
                return 45;
            case 2:
                return 40;
            case 3:
                return 35;
            case 4:
                return 30;
            case 5:
                return 25;
            default:
                return 50;
        }
    }

    private float GetCooldown(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 10;
            case 1:
                return 9;
            case 2:
                return 8;
            case 3:
                return 6;
            case 4:
                return 4;
            case 5:
                return 2;
            default:
                return 10;
        }
    }
	
	//-------------------------------------------------
	public override void OnActivate ()
	{
        // The level-based cost replaces the constructor's 60 before the base activation runs.
        _energyCost = GetEnergyCost(CurrentLevel);

		base.OnActivate();

		
		// The toss animation is played with weapons sheathed, unlike the cast animations of the
		// other two abilities.
		_owner.SheatheWeapons();

        _isFinished = false;

		_owner.AnimationComponent.CrossFade(_animationName, .2f);

        AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Int Abilities/Jane_Ability_sfx_deathVial_toss_01"), 1f, 1f, 0);

        _currentTriggerDelay = _triggerDelay;

        // The target is chosen once, at activation, from what is in front of the owner. If nothing
        // is found, the throw later falls back to a fixed point ahead.
        CombatActor target = ActorManager.GetInstance().GetEnemyBestLineOfSight(_owner.transform.position, _owner.transform.forward, -1f, 20f);
        if (target)
            _throwTarget = target.transform;
        else
            _throwTarget = null;
	}
	
	//-------------------------------------------------
	public override void OnDeactivate ()
	{
        // Taken from the level table (10 down to 2 seconds) and assigned before base.OnDeactivate,
        // so the value is in place when the base call runs.
        _cooldown = GetCooldown(CurrentLevel);

		base.OnDeactivate();
		
		_triggered = false;
	}
	
	//-------------------------------------------------
	public override void ActiveTick(float deltaTime)
	{
		// This early return stops further ticks from re-checking the animation once the ability
		// has finished.
		if(_isFinished)
			return;

		// Delay until trigger
		if(_currentTriggerDelay <= 0f)
		{
			// Trigger
			if(!_triggered)
			{
                // A destroyed target tests false through Unity's object comparison. The throw then
                // lands 10 units straight ahead of the owner instead.
                if (_throwTarget)
                    ThrowVial(_throwTarget.position);
                else
                    ThrowVial(_owner.transform.position + _owner.transform.forward * 10f);

				// Set after the throw. The next tick only waits for the toss animation to end.
				_triggered = true;
			}
			
			// End ability
			else
			{
				if(!_owner.AnimationComponent.IsPlaying(_animationName))
				{
					_isFinished = true;
					return;
				}
			}
		}
		else
			_currentTriggerDelay -= deltaTime;
	}

	//-------------------------------------------------
	private void ThrowVial(Vector3 pos)
	{
        // Levels the hand position to the target's height, so the distance below is measured
        // horizontally only.
        Vector3 flatHandPos = _owner.mainHand.position;
        flatHandPos.y = pos.y;

        // The horizontal distance, with bounds of 2 and 20, feeds Defuzzify to produce an arc
        // height between hand height and 7 units above it.
        float arcHeight = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMax(Vector3.Distance(flatHandPos, pos), 2f, 20f, false), _owner.mainHand.position.y, _owner.mainHand.position.y + 7);

        // The same distance measure, bounded by 12 and 30, supplies the fifth launch argument.
        // OnVialBreak is passed as the landing callback.
        ProjectileManager.LaunchTargetProjectile_Arcing(	_triggerParticleReference,
                                                            _owner.mainHand.position,
                                                            Quaternion.LookRotation(_owner.transform.forward),
                                                            pos,
                                                            AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMax(Vector3.Distance(flatHandPos, pos), 2f, 20f, false), 12f, 30f),
                                                            arcHeight,
                                                            null,
                                                            OnVialBreak,
                                                            false);
	}
	
	//-------------------------------------------------
	protected void OnVialBreak(Vector3 worldPos)
	{
		// FX
		ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, worldPos, Quaternion.identity, true, null, true);

		// Smash objects
		Explode(worldPos);

		// Sound
		AudioManager.GetInstance().PlaySound(worldPos, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Int Abilities/Jane_Ability_sfx_deathVial_break_01"), 1f, 1f);

		// Spawn AoE
		GameObject trigger = (GameObject)GameObject.Instantiate(_sphereTrigger, worldPos, Quaternion.identity);
		// The spawned sphere trigger must carry an AbilityTrigger component, because Activate is
		// called on it without a null check.
		AbilityTrigger abilTrigger = trigger.GetComponent<AbilityTrigger>();

		// Each object the trigger reports is passed to TriggerEnter, which applies the poison. The
		// trigger uses 10-unit extents and is limited to the player attack layer.
		abilTrigger.Activate(TriggerEnter, null, null, new Vector3(10f, 10f, 10f), new Vector3(10f, 10f, 10f), 3f,  Constants.PLAYER_ATTACK_LAYER);

		// Spawn poison pool
		ParticleManager.GetInstance().SpawnParticle("Particles/Jane_DeathVial_Pool", worldPos, Quaternion.identity, true, null, true);
	}

	//-------------------------------------------------
	private void Explode(Vector3 explosionCenter)
	{
		// Breakables within a 10-unit range of the impact point are smashed in one call.
		_owner.SmashBreakables(ObjectManager.GetInstance().GetAllBreakablesInRange(explosionCenter, 10f));
	}
	
	//-------------------------------------------------
	public void TriggerEnter(GameObject obj)
	{
		// A null report is ignored, and objects without a CombatActor fall through with no effect.
		if(obj == null)
			return;

		CombatActor actor = obj.GetComponent<CombatActor>();

		if(actor)
		{
            // The poison strength combines the level value with Intelligence and MagicDamage, each
            // converted from percent. For example, level 3 gives 1.4, 50 Intelligence adds 0.5 and
            // 20 MagicDamage adds 0.2, for 2.1 in total, applied for 5.05 seconds.
            StatusEffectManager.GetInstance().AddDebuff(_owner, actor, Debuff.DebuffType.POISON, DURATION + 0.05f, GetPoisonDamage(CurrentLevel) + (_owner.Stats.Intelligence / 100f) + (_owner.PlayerStats.MagicDamage / 100f), null, null);
		}
	}
}
