/*
 * Runs a dexterity roll in which the player, unable to be hit, moves 7 units forward over 0.3
 * seconds. The roll also grants dodge and sprint buffs whose length grows with Dexterity, and a
 * capsule trigger carried along smashes breakable objects. OnActivate sets _triggered only after
 * the movement-speed check passes, and OnDeactivate reads that flag to tell a real activation from
 * an aborted one. ActiveTick moves the owner between the saved start and end positions and sets
 * _isFinished when the time runs out. The level tables give dodge chance, speed bonus, energy cost
 * and cooldown for both the effects and the header strings.
 */
using System;
using AI;
using SWS;
using UnityEngine;

public class PlayerAbility_Active_Dex_Evasion : PlayerAbility_Active
{
    /// <summary>
    /// Base buff length in seconds; TriggerBuff adds Dexterity times _statCoefficient on top, while
    /// the header shows only this base value.
    /// </summary>
    private const float DURATION = 5f;

    /// <summary>
    /// Start of the roll; together with _finalPos it bounds the interpolation, and _prevPos holds
    /// the last sampled point so each tick moves by the difference.
    /// </summary>
    private Vector3 _originalPos;

    private Vector3 _finalPos;

    private Vector3 _prevPos;

    /// <summary>
    /// Seconds elapsed in the current roll; the roll ends once this reaches 0.3.
    /// </summary>
    private float _rollDuration;

    private const float _rollDistance = 7f;

    public override string Description
    {
        get
        {
            return Localization.instance.Get("evasion_desc");
        }
    }

    public override string ModifiedByAmount
    {
        get
        {
            // Extra buff seconds from Dexterity; for example, Dexterity 150 with coefficient 0.01
            // gives "(+1.5)".
            return "(+" + (_owner.Stats.Dexterity * _statCoefficient).ToString("F1") + ")";
        }
    }

    public override string Header1_Title
    {
        get
        {
            return Localization.instance.Get("abilityDuration");
        }
    }

    public override string Header1_Current
    {
        get
        {
            return _unlocked ? DURATION.ToString("F1") : "---";
        }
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
        get
        {
            return Localization.instance.Get("abilityRange");
        }
    }

    public override string Header2_Current
    {
        get
        {
            return _unlocked ? Localization.instance.Get("abilRange_medium") : "---";
        }
    }

    public override string Header2_Upgrade
    {
        get
        {
            return !IsFullyUpgraded ? Localization.instance.Get("abilRange_medium") : "N/A";
        }
    }

    public override string Header3_Title
    {
        get
        {
            return Localization.instance.Get("abilityMovSpeed");
        }
    }

    public override string Header3_Current
    {
        get
        {
            // The speed bonus is already a percentage value and is shown unscaled: level 3 gives
            // "40%".
            return _unlocked ? GetMovementSpeed(CurrentLevel).ToString("N0") + "%" : "---";
        }
    }

    public override string Header3_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetMovementSpeed(NextLevel) > GetMovementSpeed(CurrentLevel))
                {
                    return "[00FF00]" + GetMovementSpeed(NextLevel).ToString("N0") + "%[-]";
                }

                return GetMovementSpeed(NextLevel).ToString("N0") + "%";
            }

            return "N/A";
        }
    }

    public override string Header4_Title
    {
        get
        {
            return Localization.instance.Get("abilityDodge");
        }
    }

    public override string Header4_Current
    {
        get
        {
            return _unlocked ? GetDodgeChance(CurrentLevel).ToString("N0") + "%" : "---";
        }
    }

    public override string Header4_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetDodgeChance(NextLevel) > GetDodgeChance(CurrentLevel))
                {
                    return "[00FF00]" + GetDodgeChance(NextLevel).ToString("N0") + "%[-]";
                }

                return GetDodgeChance(NextLevel).ToString("N0") + "%";
            }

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
                {
                    return "[00FF00]" + GetEnergyCost(NextLevel).ToString() + "[-]";
                }

                return GetEnergyCost(NextLevel).ToString();
            }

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
                {
                    return "[00FF00]" + GetCooldown(NextLevel).ToString("F1") + "[-]";
                }

                return GetCooldown(NextLevel).ToString("F1");
            }

            return "N/A";
        }
    }

    public PlayerAbility_Active_Dex_Evasion(PlayerActor owner)
    {
        _abilityStat = AbilStat.DEXTERITY;

        _damageType = DmgType.NONE;

        _owner = owner;
        _minimumLevelRequired = 3;

        _name = Localization.instance.Get("evasion_name");
        _key = "Evasion";

        _iconName = "pylon_GUI_icon_evasion";

        _triggerDelay = 0.0f;

        _wpnDmgMod = 0f;
        _mvmtSpdMod = 1f;
        _atkSpdCoeff = 1f;

        _triggerParticleReference = null;
        _impactParticleReference = null;

        _statCoefficient = 0.01f;
    }

    /// <summary>
    /// Sprint buff amount per level, from 25 to 50 in steps of 5; other levels use 25.
    /// </summary>
    public float GetMovementSpeed(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 25.0f;
            case 1:
                return 30.0f;
            case 2:
                return 35.0f;
            case 3:
                return 40.0f;
            case 4:
                return 45.0f;
            case 5:
                return 50.0f;
        }

        return 25.0f;
    }

    /// <summary>
    /// Dodge buff amount per level, on the same 25 to 50 scale; other levels use 25.
    /// </summary>
    public float GetDodgeChance(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 25.0f;
            case 1:
                return 30.0f;
            case 2:
                return 35.0f;
            case 3:
                return 40.0f;
            case 4:
                return 45.0f;
            case 5:
                return 50.0f;
        }

        return 25.0f;
    }

    /// <summary>
    /// Energy cost per level, from 50 down to 25; other levels use 50.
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
        }

        return 50;
    }

    /// <summary>
    /// Cooldown in seconds, from 20 down to 15; other levels use 20.
    /// </summary>
    public float GetCooldown(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 20.0f;
            case 1:
                return 19.0f;
            case 2:
                return 18.0f;
            case 3:
                return 17.0f;
            case 4:
                return 16.0f;
            case 5:
                return 15.0f;
        }

        return 20.0f;
    }

    public override void Equip()
    {
        base.Equip();
    }

    public override void OnActivate()
    {
        _triggered = false;

        // Aborting here leaves _triggered false and skips base.OnActivate, so OnDeactivate only
        // resets _isFinished.
        if (_owner.Stats.MovementSpeed < 0.001f)
        {
            _isFinished = true; // can't have 0 movement speed
            return;
        }

        // Set before the base call so the current level's cost is in place when it runs.
        _energyCost = GetEnergyCost(CurrentLevel);

        base.OnActivate();

        _triggered = true;

        _owner.CannotBeHit = true;
        _owner.DisableEnergyRegen(true);
        _owner.LockLookDir(true);

        TriggerBuff();

        // The roll animation follows the weapon style; if none of the three styles match,
        // _animationName keeps whatever value it already had.
        if (_owner.PlayerStats.IsDualWielding)
        {
            _animationName = "DW_Roll";
        }
        else if (_owner.PlayerStats.IsUsingSwordAndShield)
        {
            _animationName = "1H_Roll";
        }
        else if (_owner.PlayerStats.IsUsingTwoHander)
        {
            _animationName = "2H_Roll";
        }

        _owner.AnimationComponent.CrossFade(_animationName, 0.2f);

        AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_evasion_01"), 1f, 1f, 0f);

        _rollDuration = 0.0f;
        _originalPos = _owner.transform.position;
        // The roll target is 7 units along the facing at activation; for example, facing +X from
        // (2,0,0) gives (9,0,0).
        _finalPos = _originalPos + _owner.transform.forward * _rollDistance;
        _prevPos = _originalPos;


        _currentTriggerDelay = _triggerDelay;
        // 1.67 is half of the 3.34 size passed to Activate below, which places the capsule center
        // that far above the owner's position.
        Vector3 capsulePosition = _owner.transform.position;
        capsulePosition.y += 1.67f;
        GameObject capsule = (GameObject)UnityEngine.Object.Instantiate(_capsuleTrigger, capsulePosition, Quaternion.identity);
        capsule.layer = Constants.PLAYER_ATTACK_LAYER;
        // Parented to the owner so it travels with the roll; both callbacks passed to Activate
        // route to OnTriggerCollision.
        capsule.transform.parent = _owner.transform;
        capsule.GetComponent<AbilityTrigger>().Activate(new DelegateBank.Void_GameObject(this.OnTriggerCollision), new DelegateBank.Void_GameObject(this.OnTriggerCollision), null, new Vector3(1f, 3.34f, 1f), new Vector3(1f, 3.34f, 1f), 0.3f, Constants.PLAYER_ATTACK_LAYER);
        _triggered = true;
    }

    public override void ActiveTick(float deltaTime)
    {
        Vector3 newPos = Vector3.zero;
        // Maps elapsed time over the 0 to 0.3 second window to a weight, then blends each axis
        // between the start and end positions.
        float scale = FuzzyLogic.IsItMax(_rollDuration, 0f, 0.3f, true);
        newPos.x = FuzzyLogic.Defuzzify(scale, _originalPos.x, _finalPos.x);
        newPos.y = FuzzyLogic.Defuzzify(scale, _originalPos.y, _finalPos.y);
        newPos.z = FuzzyLogic.Defuzzify(scale, _originalPos.z, _finalPos.z);

        // Only the step since the last tick is passed, so the nav agent moves a little each frame
        // instead of jumping to the target.
        _owner.MoveNavAgent(newPos - _prevPos, false);
        _prevPos = newPos;

        _rollDuration += deltaTime;

        if (_rollDuration >= 0.3f)
        {
            _isFinished = true;
        }
    }

    public override void OnDeactivate()
    {
        // Aborted activation: nothing was changed, so only the finished flag is cleared and no
        // cooldown is assigned.
        if (!_triggered)
        {
            _isFinished = false;
            return;
        }

        // Assigns the cooldown before base.OnDeactivate, then releases the states set in
        // OnActivate; the buffs from TriggerBuff are not removed here.
        _cooldown = GetCooldown(CurrentLevel);

        base.OnDeactivate();

        _owner.CannotBeHit = false;
        _owner.DisableEnergyRegen(false);
        _owner.LockLookDir(false);

        _isFinished = false;
    }

    private void TriggerBuff()
    {
        // Example: Dexterity 150 gives 5 + 150 × 0.01 = 6.5 seconds for both buffs.
        float duration = DURATION + (_owner.Stats.Dexterity * _statCoefficient);

        StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.DODGE, duration, GetDodgeChance(CurrentLevel), null);

        StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.SPRINT, duration, GetMovementSpeed(CurrentLevel), null);
    }

    protected void OnTriggerCollision(GameObject obj)
    {
        // Looks up a BreakableObject on whatever reaches the trigger and passes it on to
        // SmashBreakable.
        OnBreakableObjectHit(obj.GetComponent<BreakableObject>());
    }

    protected void OnBreakableObjectHit(BreakableObject obj)
    {
        _owner.SmashBreakable(obj);
    }
}
