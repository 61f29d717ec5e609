/*
 * Defines a strength active ability that, when activated, gives its owner a timed shield buff. The
 * shield's strength comes from a per-level absorption table plus a small bonus from the owner's
 * Strength. The constructor fills the base-class fields, and the Header properties turn the level
 * tables into UI strings for the current and next level, highlighting gains. OnActivate stores the
 * current level's energy cost before calling the base, then applies the buff and sound and marks
 * itself finished. OnDeactivate stores the current level's cooldown before the base runs.
 */
using UnityEngine;

// <summary>
// PlayerAbility_Active_PowerThrough.
// </summary>
public class PlayerAbility_Active_Str_PowerThrough : PlayerAbility_Active
{
    /// <summary>
    /// The buff length in seconds is fixed and does not scale with level, so both duration headers
    /// show the same value.
    /// </summary>
    private const float BUFF_DURATION = 10f;

    public PlayerAbility_Active_Str_PowerThrough(PlayerActor owner)
    {
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.NONE;

        _owner = owner;
        _minimumLevelRequired = 4;
        _name = Localization.instance.Get("protection_name");
        _key = "Protection";
        _iconName = "pylon_GUI_icon_protection";

        _triggerDelay = 0;
        // This is only the starting cost. OnActivate overwrites it with the current level's value
        // from GetEnergyCost on each use.
        _energyCost = 50;
        _mvmtSpdMod = 1;
        _atkSpdCoeff = 1;

        _triggerParticleReference = "Particles/PowerThrough";
        _impactParticleReference = null;
        // Each Strength point adds 0.01 percentage points of absorption. For example, 200 Strength
        // adds 2%.
        _statCoefficient = 0.01f;
    }

    public override string Description
    { get { return Localization.instance.Get("protection_desc"); } }

    public override string ModifiedByAmount
    { get { return "(+" + (_owner.Stats.Strength * _statCoefficient).ToString("F1") + "%)"; } }

    public override string Header1_Title
    { get { return Localization.instance.Get("abilityDmgAbsorb"); } }

    public override string Header1_Current
    { get { return _unlocked ? GetDamageAbsorption(CurrentLevel).ToString("N0") + "%" : "---"; } }

    public override string Header1_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                // The next value is wrapped in the NGUI colour tag [00FF00]...[-] (green) only
                // when it is higher than the current one.
                if (GetDamageAbsorption(NextLevel) > GetDamageAbsorption(CurrentLevel))
                {
                    return "[00FF00]" + GetDamageAbsorption(NextLevel).ToString("N0") + "%[-]";
                }
                else
                {
                    return GetDamageAbsorption(NextLevel).ToString("N0") + "%";
                }
            }
            else
            {
                return "N/A";
            }
        }
    }

    public override string Header2_Title
    { get { return Localization.instance.Get("abilityDuration"); } }

    public override string Header2_Current
    { get { return _unlocked ? BUFF_DURATION.ToString("F1") : "---"; } }

    public override string Header2_Upgrade
    { get { return !IsFullyUpgraded ? BUFF_DURATION.ToString("F1") : "N/A"; } }

    public override string Header6_Current
    { get { return _unlocked ? GetEnergyCost(CurrentLevel).ToString() : "---"; } }

    public override string Header6_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                // For energy cost and cooldown, lower is better, so these comparisons use
                // less-than instead of greater-than.
                if (GetEnergyCost(NextLevel) < GetEnergyCost(CurrentLevel))
                {
                    return "[00FF00]" + GetEnergyCost(NextLevel).ToString() + "[-]";
                }
                else
                {
                    return GetEnergyCost(NextLevel).ToString();
                }
            }
            else
            {
                return "N/A";
            }
        }
    }

    public override string Header7_Current
    { get { return _unlocked ? GetCooldown(CurrentLevel).ToString() : "---"; } }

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
            else
            {
                return "N/A";
            }
        }
    }

    /// <summary>
    /// Maps a level breakpoint to an absorption percentage: 25 at level 0, rising by 10 per level
    /// to 75 at level 5. Any other value falls back to the level-0 figure.
    /// </summary>
    public float GetDamageAbsorption(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0: return 25;
            case 1: return 35;
            case 2: return 45;
            case 3: return 55;
            case 4: return 65;
            case 5: return 75;
            default: return 25;
        }
    }

    /// <summary>
    /// Cooldown in seconds per breakpoint, falling by 2 from 30 to 20. Unknown breakpoints get 30.
    /// </summary>
    public float GetCooldown(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0: return 30;
            case 1: return 28;
            case 2: return 26;
            case 3: return 24;
            case 4: return 22;
            case 5: return 20;
            default: return 30;
        }
    }

    /// <summary>
    /// Energy cost per breakpoint, falling by 5 from 50 to 25. OnActivate and the Header6 strings
    /// read it.
    /// </summary>
    private int GetEnergyCost(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0: return 50;
            case 1: return 45;
            case 2: return 40;
            case 3: return 35;
            case 4: return 30;
            case 5: return 25;
            default: return 50;
        }
    }

    public override void Equip()
    { base.Equip(); }

    public override void OnActivate()
    {
        // This is set before base.OnActivate, so anything there that reads _energyCost sees the
        // current level's cost.
        _energyCost = GetEnergyCost(CurrentLevel);
        base.OnActivate();

        TriggerBuff();

        // The whole effect is applied in this call, so the ability is marked triggered and
        // finished together.
        _triggered = true;
        _isFinished = true;
    }

    public override void OnDeactivate()
    {
        // As in OnActivate, the level's value is stored before the base method runs.
        _cooldown = GetCooldown(CurrentLevel);
        base.OnDeactivate();

        _triggered = false;
    }

    private void TriggerBuff()
    {
        // The percentage is converted to a fraction. At level 2 with 150 Strength: (45 + 150 ×
        // 0.01) / 100 = 0.465.
        float _barrierStrength = (GetDamageAbsorption(CurrentLevel) + _owner.Stats.Strength * _statCoefficient) / 100;

        StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.SHIELD, BUFF_DURATION, _barrierStrength, _triggerParticleReference);

        AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Str Abilities/Jane_Ability_sfx_protection_01"),
                                             1.0f, 1.0f, 0.0f);
    }
}
