/*
 * Runs a short dash that moves the owner along a fixed line and stuns and damages what the dash
 * touches. OnActivate checks movement speed, pays energy, and adds an armor buff. It then makes
 * the owner immune to hits, turns off energy regen, locks facing, picks a destination 10 units
 * toward the best enemy in line of sight or straight ahead, and attaches a capsule trigger and
 * four trail particles. ActiveTick eases the owner toward that point over TRAVEL_TIME and then
 * marks the ability finished. OnDeactivate undoes every owner change and destroys the trails, but
 * only when OnActivate got past its speed check. Trigger hits go to OnEnemyHit or
 * OnBreakableObjectHit.
 */
using UnityEngine;

/*-----------------------------------
 *             CHARGE
 * ----------------------------------*/

public class PlayerAbility_Active_Str_Charge : PlayerAbility_Active
{
    //Data
    private const float STUN_DURATION = 1;
    private const float BUFF_DURATION = 5;
    private const float ARMOR_AMOUNT = 20;
    /// <summary>
    /// The length of the dash in seconds. ActiveTick compares the accumulated _chargeDuration
    /// against it to end the movement.
    /// </summary>
    private const float TRAVEL_TIME = 0.2f;

    /// <summary>
    /// Trail particles created in OnActivate and parented to body points, so they follow the owner.
    /// OnDeactivate destroys all four.
    /// </summary>
    private GameObject _feetTrail;
    private GameObject _offhandTrail;
    private GameObject _mainhandTrail;
    private GameObject _backTrail;

    /// <summary>
    /// _originalPos and _finalPos are fixed for one charge. _prevPos holds the last eased point, so
    /// each tick moves only by the difference.
    /// </summary>
    private Vector3 _originalPos;
    private Vector3 _finalPos;
    private Vector3 _prevPos;
    private float _chargeDuration;    

    //CTOR
    public PlayerAbility_Active_Str_Charge(PlayerActor owner)
	{
		//Ability params
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.PHYSICAL;
		_owner = owner;
		_minimumLevelRequired = 3;
		
		//Localized Name, description
		_name = Localization.instance.Get("charge_name");
		_key = "Charge";
		_iconName = "pylon_GUI_icon_charge";
        _triggerDelay = 0.2F;
		
		//Buffs/Debuffs
		_mvmtSpdMod = 1.0F;
		_atkSpdCoeff = 1.0F;
        _triggerParticleReference = "Particles/Jane_ChargeTrail";
        _impactParticleReference = "Particles/ChargeImpact";
	}

    public override string Description
    {
        get { return Localization.instance.Get("charge_desc"); }
    }

    public override string ModifiedByAmount
    {
        get { return "(+" + _owner.Stats.Strength.ToString("N0") + "%)"; }
    }

    public override string Header1_Title
    {
        get { return Localization.instance.Get("abilityWeaponDmg"); }
    }

    public override string Header1_Current
    {
        // The table stores weapon-damage multipliers. They are multiplied by 100 for display, so
        // 0.75 shows as "75%".
        get { return _unlocked ? (GetDamageAmount(CurrentLevel) * 100).ToString("N0") + "%" : "---"; }
    }

    public override string Header1_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetDamageAmount(NextLevel) > GetDamageAmount(CurrentLevel))
                {
                    return "[00FF00]" + (GetDamageAmount(NextLevel) * 100).ToString("N0") + "%[-]";
                }
                else
                {
                    return (GetDamageAmount(NextLevel) * 100).ToString("N0") + "%";
                }
            }
            return "N/A";
        }
    }

    public override string Header2_Title
    {
        get { return Localization.instance.Get("abilityRange"); }
    }

    public override string Header2_Current
    {
        get { return _unlocked ? Localization.instance.Get("abilRange_long")  : "---"; }
    }

    public override string Header2_Upgrade
    {
        get
        {
            return !IsFullyUpgraded ? Localization.instance.Get("abilRange_long") : "N/A";
        }
    }

    public override string Header3_Title
    {
        get { return Localization.instance.Get("abilityArmorDuration"); }
    }

    public override string Header3_Current
    {
        get { return _unlocked ? BUFF_DURATION.ToString("F1") : "---"; }
    }

    public override string Header3_Upgrade
    {
        get
        {
            return !IsFullyUpgraded ? BUFF_DURATION.ToString("F1") : "N/A";
        }
    }

    public override string Header4_Title
    {
        get { return Localization.instance.Get("abilityAdditionalArmor"); }
    }

    public override string Header4_Current
    {
        get { return _unlocked ? ARMOR_AMOUNT.ToString("N0") + "%" : "---"; }
    }

    public override string Header4_Upgrade
    {
        get
        {
            return !IsFullyUpgraded ? ARMOR_AMOUNT.ToString("N0") + "%" : "N/A";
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
    /// A weapon-damage multiplier per breakpoint, from 0.75 to 1.15, passed to CalculateDamage on
    /// each hit. Any other breakpoint returns 0.75.
    /// </summary>
    private float GetDamageAmount(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return .75f;
            case 1:
                return .80f;
            case 2:
                return .85f;
            case 3:
                return .90f;
            case 4:
                return 1.0f;
            case 5:
                return 1.15f;
        }
        return 0.75f;
    }

    /// <summary>
    /// Cost drops by 10 per breakpoint and reaches 0 at level 5. Any other breakpoint returns 50.
    /// </summary>
    private int GetEnergyCost(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 50;
            case 1:
                return 40;
            case 2:
                return 30;
            case 3:
                return 20;
            case 4:
                return 10;
            case 5:
                return 0;
        }
        return 50;
    }

    /// <summary>
    /// Cooldown in seconds, from 10 down to 2. OnDeactivate copies it into _cooldown.
    /// </summary>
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
        }
        return 10;
    }

    //Behaviors
    public override void OnActivate()
    {
        // When the owner cannot move, the ability ends at once without spending energy or setting
        // _triggered, so the matching OnDeactivate returns early and touches nothing.
        if (_owner.Stats.MovementSpeed < .001F)
        {
            _isFinished = true;
            return;
        }

        // The level's energy cost is stored before base.OnActivate runs.
        _energyCost = GetEnergyCost(CurrentLevel);
        base.OnActivate();
        _triggered = true;
        _owner.DrawWeapons();
        // Hit immunity, paused energy regen and locked facing last until OnDeactivate restores
        // them.
        _owner.CannotBeHit = true;
        _owner.DisableEnergyRegen(true);
        _isFinished = false;

	 // Only these three weapon setups set an animation name. Any other setup keeps whatever
	 // _animationName already held, and OnDeactivate stops that same name.
	 if(_owner.PlayerStats.IsDualWielding)
	{
		 _animationName = "DW_Charge";
	}
	 else if(_owner.PlayerStats.IsUsingSwordAndShield)
	{
		 _animationName = "1H_Charge";
	}
	 else if(_owner.PlayerStats.IsUsingTwoHander)
	{
		 _animationName = "2H_Charge";
	}

       	_owner.AnimationComponent.CrossFade(_animationName, .2f);
        AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Str Abilities/Jane_Ability_sfx_charge_01"), 0.5f, 1.3f, 0);
        // The armor buff is added at the start of every charge that passes the speed check and
        // lasts BUFF_DURATION, longer than the dash itself.
        StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.ARMOR, BUFF_DURATION, ARMOR_AMOUNT);

        _chargeDuration = 0;
        _originalPos = _owner.transform.position;
        
        //Determine my destination vector by using mouse direction, or closest enemy
        CombatActor enemy = ActorManager.GetInstance().GetEnemyBestLineOfSight(_owner.transform.position, _owner.transform.forward, 0, 20);

        Vector3 finalDir;
        if (enemy != null)
        {
            // Aims at the returned enemy, including any height difference. For example, an owner
            // at (0,0,0) and an enemy at (3,0,4) give a direction of (0.6,0,0.8) and a _finalPos
            // of (6,0,8). With no enemy, the owner's forward vector is used.
            finalDir = Vector3.Normalize(enemy.transform.position - _owner.transform.position);
        }
        else
        {
            finalDir = _owner.transform.forward;
        }

        // The destination is always 10 units along finalDir, whatever the enemy's actual distance.
        _finalPos = _originalPos + (finalDir*10.0f);
        _prevPos = _originalPos;
        
        _owner.LockLookDir(true);
        _owner.SetLookDirection(finalDir, true);

        Vector3 pos = _owner.transform.position;
        // Raises the trigger by 1.67, half of the 3.34 Y size passed to Activate below.
        pos.y += 1.67f;
        GameObject trigger = (GameObject)GameObject.Instantiate(_capsuleTrigger, pos, Quaternion.identity);
        trigger.layer = Constants.PLAYER_ATTACK_LAYER;

        // Parenting the trigger to the owner makes it travel with the charge. Its start and end
        // sizes are equal, and hits go to OnTriggerCollision.
        trigger.transform.parent = _owner.transform;
        trigger.GetComponent<AbilityTrigger>().Activate(OnTriggerCollision, null, null, new Vector3(0.75f, 3.34f, 0.75f), new Vector3(0.75f, 3.34f, 0.75f), 0.2f, Constants.PLAYER_ATTACK_LAYER);

        _backTrail = ParticleManager.GetInstance().SpawnParticle(_triggerParticleResource, _owner.characterCenter.position, Quaternion.identity, null);
        _backTrail.transform.parent = _owner.characterCenter;

        _offhandTrail = ParticleManager.GetInstance().SpawnParticle(_triggerParticleResource, _owner.offHand.position, Quaternion.identity, null);
        _offhandTrail.transform.parent = _owner.offHand;

        _mainhandTrail = ParticleManager.GetInstance().SpawnParticle(_triggerParticleResource, _owner.mainHand.position, Quaternion.identity, null);
        _mainhandTrail.transform.parent = _owner.mainHand;

        _feetTrail = ParticleManager.GetInstance().SpawnParticle(_triggerParticleResource, _owner.transform.position, Quaternion.identity, null);
        _feetTrail.transform.parent = _owner.transform;
    }

    public override void OnDeactivate()
    {
        // Skips cleanup when OnActivate left through the movement-speed check, because none of the
        // owner state or trails were set up then.
        if (!_triggered)
        {
            return;
        }
        // The cooldown for the current level is written before base.OnDeactivate runs.
        _cooldown = GetCooldown(CurrentLevel);
        base.OnDeactivate();
        _triggered = false;

	_owner.AnimationComponent.Stop(_animationName);
        _owner.CannotBeHit = false;
        _owner.DisableEnergyRegen(false);
        _owner.LockLookDir(false);

        GameObject.Destroy(_backTrail);
        GameObject.Destroy(_offhandTrail);
        GameObject.Destroy(_mainhandTrail);
        GameObject.Destroy(_feetTrail);
    }

    /// <summary>
    /// Called each frame while active. It eases from _originalPos toward _finalPos and passes only
    /// the step since the last tick to MoveNavAgent.
    /// </summary>
    public override void ActiveTick(float deltaTime)
    {
        Vector3 moveVec = Vector3.zero;
        // Alpha comes from the time accumulated before this tick's deltaTime is added.
        float alpha = AI.FuzzyLogic.IsItMax(_chargeDuration, 0, TRAVEL_TIME);

        moveVec.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _originalPos.x, _finalPos.x - _originalPos.x, alpha);
        moveVec.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _originalPos.y, _finalPos.y - _originalPos.y, alpha);
        moveVec.z = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _originalPos.z, _finalPos.z - _originalPos.z, alpha);

        // Each call moves by moveVec minus _prevPos. Across ticks these steps add up to the latest
        // eased point minus _originalPos.
        _owner.MoveNavAgent(moveVec - _prevPos, false);

        _prevPos = moveVec;
        _chargeDuration += deltaTime;
        // At about 60 ticks per second (deltaTime ≈ 0.0167), the 0.2 second travel takes about 12
        // ticks before _isFinished is set.
        if (_chargeDuration >= TRAVEL_TIME)
        {
            _isFinished = true;
        }
    }

    protected void OnTriggerCollision(GameObject obj)
    {
        // Any object with a CombatActor counts as an enemy hit. Everything else is passed to
        // OnBreakableObjectHit as whatever GetComponent<BreakableObject> returns.
        if(obj.GetComponent<CombatActor>())
        OnEnemyHit(obj.GetComponent<CombatActor>());
        else
        OnBreakableObjectHit(obj.GetComponent<BreakableObject>());
    }

    protected void OnEnemyHit(CombatActor actor)
    {
        if (actor)
        {
            bool critical = false;
            int damage = CalculateDamage(GetDamageAmount(CurrentLevel), out critical);

            // Blood, camera shake, stun and sound all happen only when WillTakeDamage accepts the
            // hit. The damage is then passed by ref to OnDamageInflicted.
            if (actor.WillTakeDamage(_owner, damage, true, true))
            {
                _owner.OnDamageInflicted(actor, this, ref damage, critical);

                if (actor is Enemy)
                {
                    ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position, (Enemy)actor);
                }

                if (critical)
                {
                    CameraManager.GetInstance().ShakeCamera(4, .25F, 1f/10F);
                }
                // Every accepted hit stuns for STUN_DURATION (1 second), whether or not it was
                // critical.
                StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.STUN, STUN_DURATION, null, null);
                int rand = NGUITools.RandomRange(1, 2);
                // Picks one of the numbered blood hit sounds from rand, and varies the pitch
                // randomly between 0.85 and 1.15.
                AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + rand), 1, Random.Range(0.85f, 1.15f), 0);
            }
        }
    }

    protected void OnBreakableObjectHit(BreakableObject obj)
    {
        _owner.SmashBreakable(obj);
    }
}
