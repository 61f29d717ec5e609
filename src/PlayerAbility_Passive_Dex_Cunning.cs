/*
 * Implements a dexterity passive that fires when the owner dodges an attack. It grants two timed
 * buffs, an energy-cost reduction and a cooldown reduction, and shows a notification. Equip adds
 * OnAttackDodged to the owner's dodge event and Unequip removes it, so the effect only happens
 * while the ability is equipped. Both reductions use identical per-level tables, and their shared
 * duration grows with Dexterity.
 */
using UnityEngine;

// <summary>
// PlayerAbility_Passive_Cunning.
// </summary>
public class PlayerAbility_Passive_Dex_Cunning : PlayerAbility_Passive
{
    private const float AURA_RANGE = 40.0f;
    private const float DURATION = 5f;

    private GameObject _trigger;
    private int _numStacks;
    private float _lastApplyTime;

    public PlayerAbility_Passive_Dex_Cunning(PlayerActor owner)
    {
        _owner = owner;

        _minimumLevelRequired = 9;
        _abilityStat = AbilStat.DEXTERITY;
        _name = Localization.instance.Get("cunning_name");
        _key = "Cunning";
        _iconName = "pylon_GUI_icon_Cunning";
        // Seconds of extra duration per Dexterity point. For example, 200 Dexterity adds 1 s.
        _statCoefficient = 0.005f;
    }

    public override string Description
    { get { return Localization.instance.Get("cunning_desc"); } }

    /// <summary>
    /// Shows the Dexterity duration bonus in seconds, so unlike percentage bonuses there is no "%"
    /// sign.
    /// </summary>
    public override string ModifiedByAmount
    { get { return "(+" + (_owner.Stats.Dexterity * _statCoefficient).ToString("F1") + ")"; } }

    public override string Header1_Title
    { get { return Localization.instance.Get("abilityDuration"); } }

    /// <summary>
    /// Only the base duration is shown; the Dexterity bonus appears in ModifiedByAmount.
    /// </summary>
    public override string Header1_Current
    { get { return _unlocked ? DURATION.ToString("F1") : "---"; } }

    public override string Header1_Upgrade
    { get { return !IsFullyUpgraded ? DURATION.ToString("F1") : "N/A"; } }

    public override string Header2_Title
    { get { return Localization.instance.Get("abilityReducedEnergyCost"); } }


    public override string Header2_Current
    { get { return _unlocked ? GetEnergyReduction(CurrentLevel).ToString("N0") + "%" : "---"; } }

    public override string Header2_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetEnergyReduction(NextLevel) > GetEnergyReduction(CurrentLevel))
                {
                    return "[00FF00]" + GetEnergyReduction(NextLevel).ToString("N0") + "%[-]";
                }
                else
                {
                    return GetEnergyReduction(NextLevel).ToString("N0") + "%";
                }
            }
            else
            {
                return "N/A";
            }
        }
    }

    public override string Header3_Title
    { get { return Localization.instance.Get("abilityCDReduction"); } }

    public override string Header3_Current
    { get { return _unlocked ? GetCooldownReduction(CurrentLevel).ToString("N0") + "%" : "---"; } }

    public override string Header3_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetCooldownReduction(NextLevel) > GetCooldownReduction(CurrentLevel))
                {
                    return "[00FF00]" + GetCooldownReduction(NextLevel).ToString("N0") + "%[-]";
                }
                else
                {
                    return GetCooldownReduction(NextLevel).ToString("N0") + "%";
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
    /// Energy-cost reduction percentage per breakpoint, from 25 to 50 in steps of 5. Unknown values
    /// get 25.
    /// </summary>
    private float GetEnergyReduction(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0: return 25;
            case 1: return 30;
            case 2: return 35;
            case 3: return 40;
            case 4: return 45;
            case 5: return 50;
            default: return 25;
        }
    }

    /// <summary>
    /// Cooldown reduction percentage, using the same values as GetEnergyReduction.
    /// </summary>
    private float GetCooldownReduction(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0: return 25;
            case 1: return 30;
            case 2: return 35;
            case 3: return 40;
            case 4: return 45;
            case 5: return 50;
            default: return 25;
        }
    }

    public override void Equip()
    {
        base.Equip();
        // Each += adds another invocation, so every Equip needs a matching Unequip, or one dodge
        // would apply the buffs more than once.
        _owner.onAttackDodgedEvent += OnAttackDodged;
    }

    public override void Unequip()
    {
        base.Unequip();
        _owner.onAttackDodgedEvent -= OnAttackDodged;
    }

    public void OnAttackDodged(Enemy assailant)
    {
        // Both buffs share this duration. With 300 Dexterity it is 5 + 300 × 0.005 = 6.5 s.
        float duration = DURATION + (_owner.Stats.Dexterity * _statCoefficient);

        // The energy reduction is added by buff type, with the table percentage as its amount.
        StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.ENERGY_REDUCTION, duration, GetEnergyReduction(CurrentLevel));
        // The cooldown reduction goes through a Buff_Stat named "Cunning_CD", using the
        // cooldown-reduction affix and the level's percentage.
        StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("Cunning_CD", _owner, duration, LootManager.AffixType.Cooldown_Reduction, GetCooldownReduction(CurrentLevel), false));

        // A localized notification is shown on the player as scrolling combat text.
        InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION,
                                                      ActorManager.Player, Localization.instance.Get("combatText16"));
    }
}
