/*
 * Implements a dexterity passive driven by kills. Each kill gives the owner an attack-speed buff
 * with a HUD icon. It also spawns a sphere trigger around the owner that gives an attack-speed
 * debuff to each CombatActor entering it. Equip and Unequip manage the subscription to the owner's
 * enemy-killed event. Only one trigger is kept: a new kill removes the previous trigger before
 * creating the next, which is parented to the owner and follows them. Buff, debuff and trigger
 * share the base duration plus a Dexterity bonus, and the radius steps up every two levels.
 */
using UnityEngine;

// <summary>
// PlayerAbility_Passive_DeathDance.
// </summary>
public class PlayerAbility_Passive_Dex_DeathDance : PlayerAbility_Passive
{
    private const float AURA_RANGE = 40.0f;
    /// <summary>
    /// Base duration in seconds for the buff, the debuff and the trigger's lifetime.
    /// </summary>
    private const float DURATION = 3;
    /// <summary>
    /// Holds the most recent sphere trigger so the next kill can remove it.
    /// </summary>
    private AbilityTrigger _trigger;
    private int _numStacks;
    private float _lastApplyTime;

    public PlayerAbility_Passive_Dex_DeathDance(PlayerActor owner)
    {
        _owner = owner;

        _minimumLevelRequired = 6;
        _abilityStat = AbilStat.DEXTERITY;
        _name = Localization.instance.Get("deathDance_name");
        _key = "Death Dance";
        _iconName = "pylon_GUI_icon_DeathDance";
        // Seconds of extra duration per Dexterity point.
        _statCoefficient = 0.005f;
    }

    public override string Description
    { get { return Localization.instance.Get("deathDance_desc"); } }

    public override string ModifiedByAmount
    { get { return "(+" + (_owner.Stats.Dexterity * _statCoefficient).ToString("F1") + ")"; } }

    public override string Header1_Title
    { get { return Localization.instance.Get("abilityDuration"); } }

    public override string Header1_Current
    { get { return _unlocked ? DURATION.ToString("F1") : "---"; } }

    public override string Header1_Upgrade
    { get { return !IsFullyUpgraded ? DURATION.ToString("F1") : "N/A"; } }

    public override string Header2_Title
    { get { return Localization.instance.Get("abilityRadius"); } }

    /// <summary>
    /// The UI shows a localized size word, not the numeric radius from GetRadius_Internal.
    /// </summary>
    public override string Header2_Current
    { get { return _unlocked ? GetRadius(CurrentLevel) : "---"; } }

    public override string Header2_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                // The localized labels are compared, so the next value is highlighted only when
                // the size band changes, for example from level 1 to level 2.
                if (GetRadius(CurrentLevel + 1) != GetRadius(CurrentLevel))
                {
                    return "[00FF00]" + GetRadius(CurrentLevel + 1) + "[-]";
                }
                else
                {
                    return GetRadius(CurrentLevel + 1);
                }
            }
            else
            {
                return "N/A";
            }
        }
    }

    public override string Header3_Title
    { get { return Localization.instance.Get("abilityAttackSpeed"); } }

    public override string Header3_Current
    { get { return _unlocked ? GetAttackSpeedAmount(CurrentLevel).ToString("N0") + "%" : "---"; } }

    public override string Header3_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetAttackSpeedAmount(NextLevel) > GetAttackSpeedAmount(CurrentLevel)) 
                {
                    return "[00FF00]" + GetAttackSpeedAmount(NextLevel).ToString("N0") + "%[-]";
                }
                else
                {
                    return GetAttackSpeedAmount(NextLevel).ToString("N0") + "%";
                }
            }
            else
            {
                return "N/A";
            }
        }
    }

    public override string Header4_Title
    { get { return Localization.instance.Get("abilityEnemyAttackSpeedReduction"); } }

    /// <summary>
    /// Uses the same table as Header3, because the player's buff and the enemies' debuff share one
    /// amount.
    /// </summary>
    public override string Header4_Current
    { get { return _unlocked ? GetAttackSpeedAmount(CurrentLevel).ToString("N0") + "%" : "---"; } }

    public override string Header4_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetAttackSpeedAmount(NextLevel) > GetAttackSpeedAmount(CurrentLevel))
                {
                    return "[00FF00]" + GetAttackSpeedAmount(NextLevel).ToString("N0") + "%[-]";
                }
                else
                {
                    return GetAttackSpeedAmount(NextLevel).ToString("N0") + "%";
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
    /// Maps breakpoints in pairs to small, medium and large labels. Unknown values count as small.
    /// </summary>
    public string GetRadius(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0: case 1: return Localization.instance.Get("abilRadius_small");
            case 2: case 3: return Localization.instance.Get("abilRadius_medium");
            case 4: case 5: return Localization.instance.Get("abilRadius_large");
            default: return Localization.instance.Get("abilRadius_small");
        }
    }

    /// <summary>
    /// Numeric radii that match the label bands: 10, 15 and 20. Unknown breakpoints get 10.
    /// </summary>
    private float GetRadius_Internal(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
            case 1: return 10;
            case 2:
            case 3: return 15;
            case 4:
            case 5: return 20;
            default: return 10;
        }
    }

    private float GetAttackSpeedAmount(int breakpoint)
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
        _owner.onEnemyKilledEvent += OnEnemyKilled;
    }

    public override void Unequip()
    {
        base.Unequip();
        _owner.onEnemyKilledEvent -= OnEnemyKilled;
    }

    public void OnEnemyKilled(CombatActor enemy)
    { 
        // With 400 Dexterity, the duration is 3 + 400 × 0.005 = 5 s.
        float duration = DURATION + (_owner.Stats.Dexterity * _statCoefficient);

        StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.ATTACK_SPEED, duration, GetAttackSpeedAmount(CurrentLevel));

        InterfaceManager.GetInstance().HUD.AddPlayerBuffIcon(Buff.BuffType.ATTACK_SPEED, "pylon_GUI_icon_DeathDance", duration, false);

        // Unity's object check skips an already destroyed trigger. A live one is killed so only
        // the newest trigger applies debuffs.
        if (_trigger)
        {
            _trigger.Kill();
        }

        // A copy of the shared sphere-trigger template is created at the owner's position.
        _trigger = ((GameObject)GameObject.Instantiate(BaseAbility._sphereTrigger, _owner.transform.position, Quaternion.identity)).GetComponent<AbilityTrigger>();
        // Both size vectors are the diameter on every axis. At level 3 that is 15 × 2 = 30. The
        // trigger lasts as long as the buff and sits on the player attack layer.
        _trigger.Activate(TriggerEnter, null, null, new Vector3(GetRadius_Internal(CurrentLevel) * 2, GetRadius_Internal(CurrentLevel) * 2, GetRadius_Internal(CurrentLevel) * 2), 
                          new Vector3(GetRadius_Internal(CurrentLevel) * 2, GetRadius_Internal(CurrentLevel) * 2, GetRadius_Internal(CurrentLevel) * 2), duration, Constants.PLAYER_ATTACK_LAYER);
        _trigger.transform.parent = _owner.transform; // this is so the animation moves with the player
    }

    public void TriggerEnter(GameObject obj)
    {
        // Null objects are ignored.
        if (obj == null)
        { return; }

        // Objects without a CombatActor component get no debuff.
        CombatActor enemy = obj.GetComponent<CombatActor>();

        if (enemy)
        {
            // The duration is recalculated when each object enters, so it uses the Dexterity value
            // at that moment.
            float duration = DURATION + (_owner.Stats.Dexterity * _statCoefficient);

            StatusEffectManager.GetInstance().AddDebuff(_owner, enemy, Debuff.DebuffType.ATTACK_SPEED, duration, GetAttackSpeedAmount(CurrentLevel));
        }
    }
}
