/*
 * Implements a dexterity passive that makes the owner's primary attacks cause a bleed debuff.
 * Equip adds OnDamageInflicted to the owner's damage event, and Unequip removes it before calling
 * the base. For each hit by a PlayerAbility_Active_Primary, the bleed lasts for the current
 * level's duration. Its amount is the level's weapon-damage fraction plus bonuses from Dexterity
 * and physical damage.
 */
using UnityEngine;

// <summary>
// PlayerAbility_Passive_OpenWounds.
// </summary>
public class PlayerAbility_Passive_Dex_OpenWounds : PlayerAbility_Passive
{
    public PlayerAbility_Passive_Dex_OpenWounds(PlayerActor owner)
    {
        _owner = owner;

        _minimumLevelRequired = 4;
        _abilityStat = AbilStat.DEXTERITY;
        _name = Localization.instance.Get("openWounds_name");
        _key = "Open Wounds";
        _iconName = "pylon_GUI_icon_OpenWounds";
    }

    public override string Description
    { get { return Localization.instance.Get("openWounds_desc"); } }

    /// <summary>
    /// Dexterity is shown as a percentage because each point adds 0.01, that is 1%, to the bleed
    /// amount.
    /// </summary>
    public override string ModifiedByAmount
    { get { return "(+" + _owner.Stats.Dexterity.ToString("N0") + "%)"; } }

    public override string Header1_Title
    { get { return Localization.instance.Get("abilityBleedDmg"); } }

    /// <summary>
    /// The fraction is shown as a percentage, so 0.5 displays as "50%".
    /// </summary>
    public override string Header1_Current
    { get { return _unlocked ? (GetWeaponDamage(CurrentLevel) * 100f).ToString("N0") + "%" : "---"; } }

    public override string Header1_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetWeaponDamage(NextLevel) > GetWeaponDamage(CurrentLevel))
                {
                    return "[00FF00]" + (GetWeaponDamage(NextLevel) * 100).ToString("N0") + "%[-]";
                }
                else
                {
                    return (GetWeaponDamage(NextLevel) * 100f).ToString("N0") + "%";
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
    { get { return _unlocked ? GetDuration(CurrentLevel).ToString("F1") : "---"; } }

    public override string Header2_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetDuration(NextLevel) > GetDuration(CurrentLevel))
                {
                    return "[00FF00]" + GetDuration(NextLevel).ToString("F1") + "[-]";
                }
                else
                {
                    return GetDuration(NextLevel).ToString("F1");
                }
            }
            else
            {
                return "N/A";
            }
        }
    }
    public override string Header6_Current
    { get { return _unlocked ? Localization.instance.Get("noneLabel") : "---"; } }

    public override string Header7_Current
    { get { return _unlocked ? Localization.instance.Get("noneLabel") : "---"; } }

    /// <summary>
    /// Bleed weapon-damage fraction per breakpoint, from 0.50 to 1.00 in steps of 0.10. Unknown
    /// values get 0.50.
    /// </summary>
    private float GetWeaponDamage(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0: return 0.50f;
            case 1: return 0.60f;
            case 2: return 0.70f;
            case 3: return 0.80f;
            case 4: return 0.90f;
            case 5: return 1.00f;
            default: return 0.50f;
        }
    }

    /// <summary>
    /// Bleed duration in seconds, from 5 to 10. Unknown breakpoints get 5.
    /// </summary>
    private float GetDuration(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0: return 5;
            case 1: return 6;
            case 2: return 7;
            case 3: return 8;
            case 4: return 9;
            case 5: return 10;
            default: return 5;
        }
    }

    public override void Equip()
    {
        base.Equip();
        _owner.onDamageInflictedEvent += OnDamageInflicted;
    }

    public override void Unequip()
    {
        // The handler is removed first, and then the base unequip runs.
        _owner.onDamageInflictedEvent -= OnDamageInflicted;
        base.Unequip();
    }

    public void OnDamageInflicted(CombatActor actorHit, PlayerAbility_Active abilityUsed, ref int dmg, bool wasCrit)
    {
        // Only hits from PlayerAbility_Active_Primary abilities apply the bleed. Whirlwind derives
        // from PlayerAbility_Active, so its hits do not.
        if (abilityUsed is PlayerAbility_Active_Primary)
        { 
            // Every qualifying hit adds the debuff again. At level 2 with 50 Dexterity and 20
            // PhysicalDamage, the amount is 0.7 + 0.5 + 0.2 = 1.4.
            StatusEffectManager.GetInstance().AddDebuff(_owner, actorHit, Debuff.DebuffType.BLEED, GetDuration(CurrentLevel), GetWeaponDamage(CurrentLevel) + (_owner.Stats.Dexterity * 0.01f) + (_owner.PlayerStats.PhysicalDamage * 0.01f));
        }
    }
}
