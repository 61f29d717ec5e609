/*
 * Performs a roar that spreads a sphere trigger out from the owner and gives each actor it hits a
 * slow and an armor-reduction debuff. OnActivate spends energy, spawns a particle whose end scale
 * matches the range for the level, plays the sound, and starts the trigger and the animation. It
 * then sets a countdown that ActiveTick runs down before marking the ability finished.
 * OnDeactivate applies the level's cooldown. Range, armor reduction, energy and cooldown each come
 * from a breakpoint table, which both the tooltip headers and the behavior read.
 */
using UnityEngine;

/*-----------------------------------
 *             INTIMIDATE
 * ----------------------------------*/

public class PlayerAbility_Active_Str_Intimidate : PlayerAbility_Active
{
    //Data
    private const float DURATION = 5;
    /// <summary>
    /// A fixed 50 slow applied on every hit, shown as "50%". It does not change with level.
    /// </summary>
    private const float MOVEMENT_SPEED_REDUCTION = 50;

	//CTOR
	public PlayerAbility_Active_Str_Intimidate(PlayerActor owner)
	{
		//Ability params
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.NONE;
		_owner = owner;
		_minimumLevelRequired = 7;
		
		//Localized Name, description
		_name = Localization.instance.Get("roar_name");
		_key = "Roar";
		_iconName = "pylon_GUI_icon_Roar";
        _animationName = null;
		_triggerDelay = 0.5f;
		
		//Buffs/Debuffs
		_wpnDmgMod = 1.0F;
		_mvmtSpdMod = 1.0F;
		_atkSpdCoeff = 1.0F;
        _triggerParticleReference = "Particles/Jane_Intimidate";
        _impactParticleReference = null;
        // Scales Strength into extra debuff seconds: each point adds 0.01 seconds.
        _statCoefficient = .01f;
	}
    public override string Description
    {
        get
        {
            return Localization.instance.Get("roar_desc");
        }
    }

    public override string ModifiedByAmount
    {
        // The bonus has no unit suffix. For example, Strength 150 shows "(+1.5)", meaning 1.5
        // extra seconds of debuff.
        get { return "(+" + (_owner.Stats.Strength * _statCoefficient).ToString("F1") + ")"; }
    }

    public override string Header1_Title
    {
        get { return Localization.instance.Get("abilityDuration"); }
    }

    public override string Header1_Current
    {
        get { return _unlocked ? DURATION.ToString("F1") : "---"; }
    }

    public override string Header1_Upgrade
    {
        get
        {
            return !IsFullyUpgraded ? DURATION.ToString("F1") : "N/A";
        }
    }

    public override string Header2_Title
    {
        get { return Localization.instance.Get("abilityRange"); }
    }

    public override string Header2_Current
    {
        get { return _unlocked ? GetRange(CurrentLevel) : "---"; }
    }

    public override string Header2_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                // Compares the localized labels, so the next value turns green only when the range
                // tier changes. Going from 1 to 2 (short to medium) is highlighted, while 0 to 1
                // is not.
                if (GetRange(NextLevel) != GetRange(CurrentLevel))
                {
                    return "[00FF00]" + GetRange(NextLevel) + "[-]";
                }
                return GetRange(NextLevel);
            }
            return "N/A";
        }
    }
    public override string Header3_Title
    {
        get { return Localization.instance.Get("abilityArmorReduction"); }
    }

    public override string Header3_Current
    {
        get { return _unlocked ? GetArmorReduction(CurrentLevel).ToString("N0") + "%" : "---"; }
    }

    public override string Header3_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetArmorReduction(NextLevel) > GetArmorReduction(CurrentLevel))
                {
                    return "[00FF00]" + GetArmorReduction(NextLevel).ToString("N0") + "%[-]";
                }
                else
                {
                    return GetArmorReduction(NextLevel).ToString("N0") + "%";
                }
            }
            return "N/A";
        }
    }
    public override string Header4_Title
    {
        get { return Localization.instance.Get("abilityMovSpeedReduction"); }
    }

    public override string Header4_Current
    {
        get { return _unlocked ? (MOVEMENT_SPEED_REDUCTION).ToString("N0") + "%" : "---"; }
    }

    public override string Header4_Upgrade
    {
        get
        {
            return !IsFullyUpgraded ? (MOVEMENT_SPEED_REDUCTION).ToString("N0") + "%" : "N/A";
        }
    }
    public override string Header6_Current
    {
        get { return _unlocked ? GetEnergyCost(CurrentLevel).ToString() : "---"; }
    }

    public override string Header6_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetEnergyCost(NextLevel) < GetEnergyCost(CurrentLevel))
                {
                    return "[00FF00]" + GetEnergyCost(NextLevel).ToString() + "[-]";
                }
                else
                {
                    return GetEnergyCost(NextLevel).ToString();
                }
            }
            return "N/A";
        }
    }
        
    public override string Header7_Current
    {
        get { return _unlocked ? GetCooldown(CurrentLevel).ToString() : "---"; }
    }

    public override string Header7_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetCooldown(NextLevel) < GetCooldown(CurrentLevel))
                {
                    return "[00FF00]" + GetCooldown(NextLevel).ToString() + "[-]";
                }
                else
                {
                    return GetCooldown(NextLevel).ToString();
                }
            }
            return "N/A";
        }
    }

    /// <summary>
    /// Returns the display label for the range tier. Breakpoints pair up into short, medium and
    /// long, and any other value falls back to short.
    /// </summary>
    public string GetRange(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
            case 1:
                return Localization.instance.Get("abilRange_short");
            case 2:
            case 3:
                return Localization.instance.Get("abilRange_medium");
            case 4:
            case 5:
                return Localization.instance.Get("abilRange_long");
            
        }
        return Localization.instance.Get("abilRange_short");
    }

    /// <summary>
    /// The armor reduction rises by 10 per breakpoint, from 25 to 75. OnEnemyHit also uses it as
    /// the debuff amount.
    /// </summary>
    public float GetArmorReduction(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 25;
            case 1:
                return 35;
            case 2:
                return 45;
            case 3:
                return 55;
            case 4:
                return 65;
            case 5:
                return 75;
        }
        return 25;
    }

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
        }
        // Any breakpoint outside 0..5 returns 80, not the level-0 cost of 50.
        return 80;
    }

    public float GetCooldown(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 20;
            case 1:
                return 19;
            case 2:
                return 18;
            case 3:
                return 17;
            case 4:
                return 16;
            case 5:
                return 15;
        }
        return 20;
    }

    /// <summary>
    /// The numeric distances that match GetRange's labels, using the same pairing of breakpoints.
    /// The DISTANCE_ constants are not defined in this class.
    /// </summary>
    private float GetRange_Internal(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
            case 1:
                return DISTANCE_SHORT;
            case 2:
            case 3:
                return DISTANCE_MEDIUM;
            case 4:
            case 5:
                return DISTANCE_LONG;
        }
        return DISTANCE_SHORT;
    }
    
    //Behaviors
    public override void OnActivate()
    {
        _energyCost = GetEnergyCost(CurrentLevel);
        base.OnActivate();
        GameObject particle = ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.characterCenter.position, Quaternion.identity, true, _owner.transform, true);
        
        if (particle)
        {
            // Sets the particle's end scale on all three axes to twice the range, the same size
            // the trigger below is given.
            particle.GetComponent<Scaler>().endScale = new Vector3(GetRange_Internal(CurrentLevel)*2.0f, GetRange_Internal(CurrentLevel)*2.0f, GetRange_Internal(CurrentLevel)*2.0f);
        }

        AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Str Abilities/Jane_Ability_sfx_roar"), 1, 1, 0);

        GameObject trigger = (GameObject)GameObject.Instantiate(_sphereTrigger, _owner.transform.position, Quaternion.identity);
        trigger.transform.parent = _owner.transform;

        // The collision callback is passed in both the first and third slots, so both paths go to
        // OnTriggerCollision. The sphere starts at 0.1 and is given twice the range as its end
        // size, with 0.4 as the timing argument.
        trigger.GetComponent<AbilityTrigger>().Activate(OnTriggerCollision,null, OnTriggerCollision, new Vector3(0.1f,0.1f,0.1f), new Vector3(GetRange_Internal(CurrentLevel) * 2.0f, GetRange_Internal(CurrentLevel) * 2.0f, GetRange_Internal(CurrentLevel) * 2.0f), 0.4f, Constants.PLAYER_ATTACK_LAYER);

        // Any weapon setup other than these three keeps the animation name it already had. The
        // constructor sets it to null.
        if (_owner.PlayerStats.IsDualWielding)
	 {
		 _animationName = "Roar_DW";
	  }
	 else if (_owner.PlayerStats.IsUsingSwordAndShield)
	 {
		 _animationName = "Roar_1H";
	 }
	 else if (_owner.PlayerStats.IsUsingTwoHander)
	 {
		 _animationName = "Roar_2H";
	 }


	_owner.AnimationComponent.CrossFade(_animationName, .2f);
        // Starts the 0.5 second countdown that ActiveTick uses to decide when the roar is
        // finished.
        _currentTriggerDelay = _triggerDelay;
        _isFinished = false;
    }

    public override void OnDeactivate()
    {
        // Unlike the other Strength abilities, this one writes the cooldown on every deactivate
        // with no _triggered check.
        _cooldown = GetCooldown(CurrentLevel);
        base.OnDeactivate();
    }

    public override void ActiveTick(float deltaTime)
    {
        if (_isFinished)
        {
            return;
        }
        // Counts down until the delay is zero or below. For example, with deltaTime 0.2 the delay
        // goes 0.5, 0.3, 0.1, -0.1, and the fourth tick sets _isFinished.
        if (_currentTriggerDelay > 0)
        {
            _currentTriggerDelay -= deltaTime;
        }
        else
        {
            _isFinished = true;
        }
    }

    protected void OnTriggerCollision(GameObject obj)
    {
        if (obj.GetComponent<CombatActor>())
            OnEnemyHit(obj.GetComponent<CombatActor>());
        else
            OnBreakableObjectHit(obj.GetComponent<BreakableObject>());
    }

    public void OnEnemyHit(CombatActor actor)
    {
        if (actor != null)
        {
            // For example, with Strength 150 the duration is 5 + 1.5 = 6.5 seconds, used for both
            // debuffs.
            float duration = DURATION + (_owner.Stats.Strength * _statCoefficient);
            StatusEffectManager.GetInstance().AddDebuff(_owner, actor, Debuff.DebuffType.SLOW, duration, MOVEMENT_SPEED_REDUCTION);
            // The armor-reduction amount comes from the current level, while the slow above stays
            // fixed at MOVEMENT_SPEED_REDUCTION.
            StatusEffectManager.GetInstance().AddDebuff(_owner, actor, Debuff.DebuffType.ARMOR, duration, GetArmorReduction(CurrentLevel));
        }
    }

    protected void OnBreakableObjectHit(BreakableObject obj)
    {
        _owner.SmashBreakable(obj);
    }
}
