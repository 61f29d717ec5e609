/*
 * Holds a player's combat numbers on top of CombatActorStats. Each stat is an ActorStat container,
 * and the read-only properties turn container totals into regen, chances, attack speed and a
 * min/max damage pair. Equipment comes in through IncrementStats, DecrementStats and
 * CalculateStatsFromItemSwap, which write gear affixes into the bonus fields. ModifyStat writes
 * into the separate buff fields, so the two sources can be added and removed independently. Weapon
 * damage and speed are tracked per hand and combined by the held item types, and levelling raises
 * attribute bases and grants ability points, with most changes reported to the owning PlayerActor
 * through OnStatChanged.
 */
using UnityEngine;

public class PlayerActorStats : CombatActorStats
{
    //Player Stats and access
    //Static Members
    
    //Enums
    public enum WpnLoadout
    {
        SWORD_AND_SHIELD,
        SWORD_AND_SWORD,
        TWO_HAND_SWORD,
        TWO_HAND_MACE,
        STAFF,
        WAND_AND_SHIELD,
        WAND_AND_WAND,
        SWORD_AND_WAND,
    }

    //Private Members
    PlayerActor _owner;

    //Regen
    ActorStat _hpRegen;
    ActorStat _energyRegen;

    //Energy
    ActorStat _energy;

    //Def
    ActorStat _damageReflection;
    
    //Offense
    ActorStat _lifeSteal;

    //secondaries
    ActorStat _hasteRating;
    ActorStat _dodgeRating;
    
    //Rates
    ActorStat _slowChance;
    ActorStat _stunChance;
    ActorStat _fleeChance;

    //Boss/Elite rates
    ActorStat _increasedDmgVsElites;

    ActorStat _increasedDmgVsBosses;

    //Potion Effectiveness
    ActorStat _potionEffectiveness;
    ActorStat _increasedArmorVsElites;

    //Damage type resists
    ActorStat _physicalDmgReduction;
    ActorStat _magicDmgReduction;

    //Loot/Gain affixes
    ActorStat _magicFind;

    ActorStat _energyOnHit;

    //Damage
    ActorStat _minMainHandDmg;
    /// <summary>
    /// Per-hand damage bounds. The base value holds the equipped weapon's damage, the bonus fields
    /// hold gem, ring and neck affixes applied to both hands at once, and the buff fields hold
    /// damage from ModifyStat.
    /// </summary>
    ActorStat _maxMainHandDmg;
    ActorStat _minOffHandDmg;
    ActorStat _maxOffHandDmg;

    /// <summary>
    /// An off hand of NONE makes IsUsingTwoHander true, so a new player counts as two-handed until
    /// a type is set.
    /// </summary>
    InvHeldEquipmentItem.HeldItemType _mainHandType = InvHeldEquipmentItem.HeldItemType.NONE;
    InvHeldEquipmentItem.HeldItemType _offHandType = InvHeldEquipmentItem.HeldItemType.NONE;

    //Speeds
    float _mainHandAttackSpeed;
    /// <summary>
    /// Raw weapon speeds per hand, written only by SetMainHandAttackSpeed and
    /// SetOffHandAttackSpeed. AttackSpeed scales them by 100 so they can be combined with the
    /// percentage-style bonuses.
    /// </summary>
    float _offHandAttackSpeed;

    //Ability Cooldown
    ActorStat _cooldownReduction;
    ActorStat _energyReduction;

    //Damage Modifier types
    ActorStat _magicDamage;
    ActorStat _magicAttackSpeed;
    ActorStat _physicalDamage;
    ActorStat _physicalAttackSpeed;
    ActorStat _bonusDamage;

    //AP
    int _totalAbilityPoints;
    /// <summary>
    /// The total only grows through AddAbilityPoints. The unspent count is lowered by
    /// ConsumeAbilityPoints and reset to the total by RefundPoints.
    /// </summary>
    int _unspentAbilityPoints;

    //Respec
    int _numRespecs;

    //Armor Pen
    ActorStat _armorPenetrationRating;

    //XP Bonus
    ActorStat _xpBonus;

    //Gold Bonus
    ActorStat _goldBonus;

    //-------------------------------------------------------------//
    //------------Statistic Member Variables-----------------------//
    #region Statistics

    uint _totalDeaths;

    /// <summary>
    /// Lifetime counters with no logic in this class; callers update them through the matching
    /// properties.
    /// </summary>
    uint _totalEnemiesKilled;

    uint _totalElitesKilled;

    uint _totalJungleBossKills;

    uint _totalDesertBossKills;

    uint _totalCaveBossKills;

    uint _totalFinalBossKills;

    ulong _totalGoldAcquired;

    uint _totalEpicItemsDropped;

    uint _totalRareItemsDropped;

    int _highestNonCrit;

    int _highestCrit;

    #endregion

    //-------------------------------------------------------------//

    bool _skippedTutorial;

    /// <summary>
    /// Stored as given; nothing in this class compares it with the current time.
    /// </summary>
    System.DateTime _nextDailyReward;

    int _totalDailyRewardsClaimed;

    //Public Members

    //Constructer
    public PlayerActorStats(PlayerActor owner)
    {
        // Fresh character at level 1. Unlike the loading constructor, this one grants no ability
        // points.
        _owner = owner;
        _level = 1; // default for creating player stats
        // Must run before any property is read, because every ActorStat field starts out null.
        InitializeContainers();
    }

    /// <summary>
    /// Rebuilds a saved character by replaying level-ups from level 1. Attributes, ability points
    /// and the vitality modifier therefore come out the same as if the levels had been earned in
    /// play.
    /// </summary>
    public PlayerActorStats(PlayerActor owner, int characterLevel)
    {
        _owner = owner;
        _level = 1; // default for loading player
        InitializeContainers();
        //Add initial ability points
        AddAbilityPoints(3);
        // The loop has an empty body and calls LevelUp characterLevel - 1 times. For
        // characterLevel 6 it runs five times and reaches level 6; levels 5 and 6 each add a
        // point, giving 3 + 2 = 5 ability points. A characterLevel of 1 or less leaves the
        // character at level 1. Each pass also calls _owner.OnStatChanged, so the owner must be
        // ready to receive it at this point.
        for (int i = 1; i < characterLevel; i++, LevelUp()) ;
    }

    //properties
    //statistics
    #region Statistic Methods
    public uint TotalDeaths { get { return this._totalDeaths; } set { this._totalDeaths = value; } }

    /// <summary>
    /// Plain pass-through accessors with no validation.
    /// </summary>
    public uint TotalEnemiesKilled { get { return this._totalEnemiesKilled; } set { this._totalEnemiesKilled = value; } }

    public uint TotalElitesKilled { get { return this._totalElitesKilled; } set { this._totalElitesKilled = value; } }

    public uint TotalJungleBossKills { get { return this._totalJungleBossKills; } set { this._totalJungleBossKills = value; } }

    public uint TotalDesertBossKills { get { return this._totalDesertBossKills; } set { this._totalDesertBossKills = value; } }

    public uint TotalCaveBossKills { get { return this._totalCaveBossKills; } set { this._totalCaveBossKills = value; } }

    public uint TotalFinalBossKills { get { return this._totalFinalBossKills; } set { this._totalFinalBossKills = value; } }

    public ulong TotalGoldAcquired { get { return this._totalGoldAcquired; } set { this._totalGoldAcquired = value; } }

    public uint TotalEpicItemsDropped { get { return this._totalEpicItemsDropped; } set { this._totalEpicItemsDropped = value; } }

    public uint TotalRareItemsDropped { get { return this._totalRareItemsDropped; } set { this._totalRareItemsDropped = value; } }

    public int HighestNonCrit { get { return this._highestNonCrit; } set { this._highestNonCrit = value; } }

    public int HighestCrit { get { return this._highestCrit; } set { this._highestCrit = value; } }
    #endregion

    //skipped tutorial
    public bool SkippedTutorial { get { return this._skippedTutorial; } set { this._skippedTutorial = value; } }

    //Daily Reward
    public System.DateTime NextDailyReward { get { return this._nextDailyReward; } set { this._nextDailyReward = value; } }

    public int TotalDailyRewardsClaimed { get { return this._totalDailyRewardsClaimed; } set { this._totalDailyRewardsClaimed = value; } }

    //AP
    public int TotalAbilityPoints { get { return _totalAbilityPoints; } }

    /// <summary>
    /// Read-only here; change it only through AddAbilityPoints, ConsumeAbilityPoints and
    /// RefundPoints.
    /// </summary>
    public int UnspentAbilityPoints { get { return _unspentAbilityPoints; } }

    //Respec
    public int NumberOfRespecsPurchased { get { return this._numRespecs; } set { this._numRespecs = Mathf.Max(value, 0); } }

    //Damage Modifier type
    public InvHeldEquipmentItem.HeldItemType MainHandType { get { return _mainHandType; } set { _mainHandType = value; } }
    public InvHeldEquipmentItem.HeldItemType OffHandType { get { return _offHandType; } set { _offHandType = value; } }

    /// <summary>
    /// True when the off hand holds anything other than NONE or SHIELD. AttackSpeed repeats this
    /// same test to decide whether to average the two hands.
    /// </summary>
    public bool IsDualWielding { get { return _offHandType != InvHeldEquipmentItem.HeldItemType.NONE && _offHandType != InvHeldEquipmentItem.HeldItemType.SHIELD; } }

    /// <summary>
    /// Looks only at the off hand. An empty off hand with any main-hand item counts as a
    /// two-hander, and so does having nothing equipped at all.
    /// </summary>
    public bool IsUsingTwoHander { get { return _offHandType == InvHeldEquipmentItem.HeldItemType.NONE; } }

    /// <summary>
    /// Checks both hands for STAFF.
    /// </summary>
    public bool IsUsingStaff { get { return _mainHandType == InvHeldEquipmentItem.HeldItemType.STAFF || _offHandType == InvHeldEquipmentItem.HeldItemType.STAFF; } }

    public bool IsUsingSwordAndShield { get { return _offHandType == InvHeldEquipmentItem.HeldItemType.SHIELD; } }

    //Regen
    public float HP_Regen { get { return (_hpRegen.GetTotal_Float() / 100f) * MaxHealth; } }

    public float Energy_Regen { get { return _energyRegen.GetTotal_Float(); } }

    //Stuff
    
    public int MaxEnergy { get { return _energy.GetTotal_Int(); } }

    /// <summary>
    /// Adds the raw chance to a rating conversion: level * rating * (1/level)^1.4365 * 0.1, which
    /// reduces to rating * 0.1 * level^-0.4365. The same rating is therefore worth less as the
    /// level rises. At level 1 a rating of 100 gives 10; at level 10 it gives about 3.66.
    /// CritChance, AttackSpeedFromHaste and ArmorPenetration use the same curve, and _level is at
    /// least 1 from both constructors.
    /// </summary>
    public override float DodgeChance { get { return this._rawDodgeChance.GetTotal_Float() + (this._level * this._dodgeRating.GetTotal_Float() * Mathf.Pow(1f / this._level, 1.4365f) * 0.1f); } }
    public float DodgeRating { get { return this._dodgeRating.GetTotal_Float(); } }

    public float LifeSteal { get { return _lifeSteal.GetTotal_Float(); } }

    public int CritRating { get { return _critRating.GetTotal_Int(); } }
    /// <summary>
    /// Uses the same curve as DodgeChance, but reads the integer total of the rating, matching the
    /// int CritRating property.
    /// </summary>
    public override float CritChance { get { return this._rawCritChance.GetTotal_Float() + (this._level * this._critRating.GetTotal_Int() * Mathf.Pow(1f / this._level, 1.4365f) * 0.1f); } }

    public float HasteRating { get { return _hasteRating.GetTotal_Float(); } }

    public float CooldownReduction { get { return _cooldownReduction.GetTotal_Float(); } }

    public float EnergyReduction { get { return _energyReduction.GetTotal_Float(); } }

    /// <summary>
    /// Works in percent units: weapon speed times 100, plus the raw attack speed total and the
    /// haste bonus, then divided by 100. When dual wielding the hands are averaged: main 1.2 and
    /// off 0.8 give 100, and with raw 10 and haste 5 the result is 115 / 100 = 1.15. With a shield
    /// or an empty off hand, only the main-hand speed counts.
    /// </summary>
    public override float AttackSpeed
    {
        get
        {
            float wpnSpd;
            if (OffHandType != InvHeldEquipmentItem.HeldItemType.NONE && OffHandType != InvHeldEquipmentItem.HeldItemType.SHIELD)
            {
                wpnSpd = (_mainHandAttackSpeed + _offHandAttackSpeed) / 2 * 100;
            }
            else
            {
                wpnSpd = _mainHandAttackSpeed * 100;
            }
            wpnSpd += _rawAtkSpd.GetTotal_Float() + AttackSpeedFromHaste;
            return wpnSpd / 100;
        }
    }

    /// <summary>
    /// Converts haste rating on the DodgeChance curve, in the same percent units as the raw attack
    /// speed. It reads the integer rating total, not the float that HasteRating exposes.
    /// </summary>
    float AttackSpeedFromHaste
    {
        get
        {
            return this._level * this._hasteRating.GetTotal_Int() * Mathf.Pow(1f / this._level, 1.4365f) * 0.1f;
        }
    }

    //Rates
    public float SlowChance { get { return _slowChance.GetTotal_Float(); } }
    public float StunChance { get { return _stunChance.GetTotal_Float(); } }

    public float FleeChance { get { return _fleeChance.GetTotal_Float(); } }
    

    /// <summary>
    /// Only the elite and boss damage bonuses are divided by 100 into fractions. The neighbouring
    /// getters return raw totals, so callers must know which scale each one uses.
    /// </summary>
    public float Increased_Dmg_Vs_Elites { get { return _increasedDmgVsElites.GetTotal_Float() / 100; } }
    public float Increased_Dmg_Vs_Bosses { get { return _increasedDmgVsBosses.GetTotal_Float() / 100; } }
    public float PotionEffectiveness { get { return _potionEffectiveness.GetTotal_Float(); } }
    public float Increased_Armor_Vs_Elites { get { return _increasedArmorVsElites.GetTotal_Float(); } }
    public float Physical_Dmg_Reduction { get { return _physicalDmgReduction.GetTotal_Float(); } }
    public float Magic_Dmg_Reduction { get { return _magicDmgReduction.GetTotal_Float(); } }
    public float MagicFind { get { return _magicFind.GetTotal_Float(); } }
    public int Energy_On_Hit { get { return _energyOnHit.GetTotal_Int(); } }

    /// <summary>
    /// Returns (min, max). When dual wielding, half of the off-hand range is added: main (10, 20)
    /// and off (6, 12) give (13, 26). Otherwise only the main hand counts, so a shield contributes
    /// nothing here.
    /// </summary>
    public override Vector2 Damage
    {
        get
        {
            if (IsDualWielding)
            {
                Vector2 mainHandDmg = MainHandDamage;
                Vector2 offHandDmg = OffHandDamage;
                return new Vector2(mainHandDmg.x + offHandDmg.x / 2, mainHandDmg.y + offHandDmg.y / 2);
            }
            else
            {
                return MainHandDamage;
            }
        }
    }

    /// <summary>
    /// Clamps the minimum to the maximum so that bonuses raising the minimum more than the maximum
    /// never produce an inverted range. The maximum is returned unchanged.
    /// </summary>
    Vector2 MainHandDamage { get { return new Vector2(Mathf.Min(_minMainHandDmg.GetTotal_Float(), _maxMainHandDmg.GetTotal_Float()), _maxMainHandDmg.GetTotal_Float()); } }
    Vector2 OffHandDamage { get { return new Vector2(Mathf.Min(_minOffHandDmg.GetTotal_Float(), _maxOffHandDmg.GetTotal_Float()), _maxOffHandDmg.GetTotal_Float()); } }

    public float Damage_Reflection { get { return _damageReflection.GetTotal_Float(); } }
    public float MagicAttackSpeed { get { return _magicAttackSpeed.GetTotal_Float(); } }

    public float MagicDamage { get { return _magicDamage.GetTotal_Float(); } }
    public float PhysicalAttackSpeed { get { return _physicalAttackSpeed.GetTotal_Float(); } }
    public float PhysicalDamage { get { return _physicalDamage.GetTotal_Float(); } }

    public int ArmorPenetrationRating { get { return _armorPenetrationRating.GetTotal_Int(); } }
    /// <summary>
    /// Same level curve as DodgeChance, applied to the integer rating, with no raw component added.
    /// </summary>
    public float ArmorPenetration { get { return _level * _armorPenetrationRating.GetTotal_Int() * Mathf.Pow(1f / _level, 1.4365f) * 0.1f; } }

    public float XPBonus { get { return _xpBonus.GetTotal_Float(); } }
    public float GoldBonus { get { return _goldBonus.GetTotal_Float(); } }

    /// <summary>
    /// After base.InitializeContainers, creates every player-only container and then seeds base
    /// values, including those of inherited containers such as _strength. Any ActorStat field added
    /// to this class must be created here, because the getters and GetContainerFromAffixType
    /// dereference these fields without null checks.
    /// </summary>
    protected override void InitializeContainers()
    {
        base.InitializeContainers();

        //regen
        _energyRegen = new ActorStat();


        //Energy
        _energy = new ActorStat();

        _hpRegen = new ActorStat();
        _damageReflection = new ActorStat();
        _lifeSteal = new ActorStat();
        _stunChance = new ActorStat();
        _fleeChance = new ActorStat();
        _hasteRating = new ActorStat();
        _dodgeRating = new ActorStat();
        _slowChance = new ActorStat();
        _increasedDmgVsElites = new ActorStat();
        _increasedDmgVsBosses = new ActorStat();
        _potionEffectiveness = new ActorStat();
        _increasedArmorVsElites = new ActorStat();
        _physicalDmgReduction = new ActorStat();
        _magicDmgReduction = new ActorStat();
        _magicFind = new ActorStat();
        _energyOnHit = new ActorStat();
        _minMainHandDmg = new ActorStat();
        _maxMainHandDmg = new ActorStat();
        _minOffHandDmg = new ActorStat();
        _maxOffHandDmg = new ActorStat();
        _cooldownReduction = new ActorStat();
        _energyReduction = new ActorStat();
        _magicDamage = new ActorStat();
        _magicAttackSpeed = new ActorStat();
        _physicalDamage = new ActorStat();
        _physicalAttackSpeed = new ActorStat();
        _armorPenetrationRating = new ActorStat();
        _xpBonus = new ActorStat();
        _goldBonus = new ActorStat();

        //base attribute values
        _strength.baseValue = 2f;
        // Together with strength above, these are the level-1 attribute bases; LevelUp adds 2 to
        // each per level.
        _dexterity.baseValue = 2f;
        _intelligence.baseValue = 2f;
        _vitality.baseValue = 10f;
        // Starting vitality modifier; LevelUp recalculates it from the level every time.
        _vitalityMod = 10f;

        _hpRegen.baseValue = 0f;
        _energy.baseValue = 100;
        _energyRegen.baseValue = 8;

        // Starts at 100 rather than 0, so gear and buffs add on top of 100.
        _potionEffectiveness.baseValue = 100;

        _critDamage.baseValue = Constants.DEFAULT_CRIT_MULTIPLIER;

    }
    //gears

    public void IncrementStats(LootManager.ItemSlot slot, ItemAffix[] affixes, bool fromGem)
    {
        // increment player stats based on gear type and gear stats

        for (int i = 0; i < affixes.Length; i++)
        {
            // Every damage affix type goes through IncrementDmg, which uses the slot and fromGem
            // to choose between weapon base damage and flat bonus damage.
            if (affixes[i].affixType == LootManager.AffixType.Damage || affixes[i].affixType == LootManager.AffixType.Minimum_Damage || affixes[i].affixType == LootManager.AffixType.Maximum_Damage)
            {
                IncrementDmg(slot, affixes[i], fromGem);
            }
            else
            {
                // Affix types without a gear container return null and are skipped without any
                // notification.
                ActorStat container = GetContainerFromAffixType(affixes[i].affixType);
                if (container != null)
                {
                    // Percent affixes feed bonusPercent and flat ones feed bonusValue. Both are
                    // plain additions, so passing the same affix array to DecrementStats cancels
                    // this exactly.
                    if (affixes[i].isPercent)
                    {
                        container.bonusPercent += affixes[i].rolledAmount;
                    }
                    else
                    {
                        container.bonusValue += affixes[i].rolledAmount;
                    }
                    // Notifies once per applied affix, so an item with five mapped affixes fires
                    // five updates.
                    _owner.OnStatChanged(affixes[i].affixType);
                }
            }
        }
    }

    /// <summary>
    /// Mirror of IncrementStats that subtracts each affix. It must receive the same slot, affixes
    /// and fromGem as the matching increment, because nothing here checks that the item was ever
    /// applied.
    /// </summary>
    public void DecrementStats(LootManager.ItemSlot slot, ItemAffix[] affixes, bool fromGem)
    {
        for (int i = 0; i < affixes.Length; i++)
        {
            if (affixes[i].affixType == LootManager.AffixType.Damage || affixes[i].affixType == LootManager.AffixType.Minimum_Damage || affixes[i].affixType == LootManager.AffixType.Maximum_Damage)
            {
                DecrementDmg(slot, affixes[i], fromGem);
            }
            else
            {
                ActorStat container = GetContainerFromAffixType(affixes[i].affixType);
                if (container != null)
                {
                    if (affixes[i].isPercent)
                    {
                        container.bonusPercent -= affixes[i].rolledAmount;
                    }
                    else
                    {
                        container.bonusValue -= affixes[i].rolledAmount;
                    }
                    _owner.OnStatChanged(affixes[i].affixType);
                }
            }
        }
    }

    /// <summary>
    /// Order matters here. Removing first lets DecrementDmg zero the old weapon's base damage
    /// before IncrementDmg writes the new one. In the reverse order, the new weapon's base damage
    /// would be zeroed right after being set.
    /// </summary>
    public void CalculateStatsFromItemSwap(LootManager.ItemSlot slot, ItemAffix[] oldItemStats, ItemAffix[] newItemStats, bool fromGem)
    {
        // take off old stats, put on new stats
        DecrementStats(slot, oldItemStats, fromGem);
        IncrementStats(slot, newItemStats, fromGem);
    }
    
    /// <summary>
    /// Gems, rings and necklaces add their rolled amount to the bonus fields of both hands at once,
    /// so a +5 minimum damage ring raises both _minMainHandDmg and _minOffHandDmg. A weapon in the
    /// MainHand or OffHand slot instead overwrites that hand's base with the affix's minAmount and
    /// maxAmount.
    /// </summary>
    private void IncrementDmg(LootManager.ItemSlot slot, ItemAffix affix, bool fromGem)
    {
        // fromGem is checked before the slot, so a gem in a weapon adds bonus damage rather than
        // replacing the weapon's base damage.
        if (fromGem || slot == LootManager.ItemSlot.Ring || slot == LootManager.ItemSlot.Neck)
        {
            // Additional dmg from gems and other slots
            if (affix.isPercent)
            {
                switch (affix.affixType)
                {
                    case LootManager.AffixType.Minimum_Damage:
                        _minMainHandDmg.bonusPercent += affix.rolledAmount;
                        _minOffHandDmg.bonusPercent += affix.rolledAmount;
                        break;
                    case LootManager.AffixType.Maximum_Damage:
                        _maxMainHandDmg.bonusPercent += affix.rolledAmount;
                        _maxOffHandDmg.bonusPercent += affix.rolledAmount;
                        break;
                }
            }
            else
            {
                switch (affix.affixType)
                {
                    case LootManager.AffixType.Minimum_Damage:
                        _minMainHandDmg.bonusValue += affix.rolledAmount;
                        _minOffHandDmg.bonusValue += affix.rolledAmount;
                        break;
                    case LootManager.AffixType.Maximum_Damage:
                        _maxMainHandDmg.bonusValue += affix.rolledAmount;
                        _maxOffHandDmg.bonusValue += affix.rolledAmount;
                        break;
                }
            }
            _owner.OnStatChanged(LootManager.AffixType.Damage);

        }
        else
        {
            // base damage from equipped weapons
            // we overwrite on equipping, and zero on unequipping
            switch (slot)
            {
                case LootManager.ItemSlot.MainHand:
                    // Uses minAmount and maxAmount rather than rolledAmount, because a weapon's
                    // base damage is a range.
                    _minMainHandDmg.baseValue = affix.minAmount;
                    _maxMainHandDmg.baseValue = affix.maxAmount;
                    break;
                case LootManager.ItemSlot.OffHand:
                    _minOffHandDmg.baseValue = affix.minAmount;
                    _maxOffHandDmg.baseValue = affix.maxAmount;
                    break;
            }
            _owner.OnStatChanged(LootManager.AffixType.Damage);
        }
    }
    
    /// <summary>
    /// Undoes IncrementDmg. Bonus damage is subtracted by the same rolled amount. Weapon base
    /// damage is set to 0 instead of subtracted, so unequipping a weapon clears that hand whatever
    /// values were written.
    /// </summary>
    private void DecrementDmg(LootManager.ItemSlot slot, ItemAffix affix, bool fromGem)
    {
        if (fromGem || slot == LootManager.ItemSlot.Ring || slot == LootManager.ItemSlot.Neck)
        {
            // Additional dmg from gems and other slots
            if (affix.isPercent)
            {
                switch (affix.affixType)
                {
                    case LootManager.AffixType.Minimum_Damage:
                        _minMainHandDmg.bonusPercent -= affix.rolledAmount;
                        _minOffHandDmg.bonusPercent -= affix.rolledAmount;
                        break;
                    case LootManager.AffixType.Maximum_Damage:
                        _maxMainHandDmg.bonusPercent -= affix.rolledAmount;
                        _maxOffHandDmg.bonusPercent -= affix.rolledAmount;
                        break;
                }
                _owner.OnStatChanged(LootManager.AffixType.Damage);
            }
            else
            {
                switch (affix.affixType)
                {
                    case LootManager.AffixType.Minimum_Damage:
                        _minMainHandDmg.bonusValue -= affix.rolledAmount;
                        _minOffHandDmg.bonusValue -= affix.rolledAmount;
                        break;
                    case LootManager.AffixType.Maximum_Damage:
                        _maxMainHandDmg.bonusValue -= affix.rolledAmount;
                        _maxOffHandDmg.bonusValue -= affix.rolledAmount;
                        break;
                }
                _owner.OnStatChanged(LootManager.AffixType.Damage);
            }
        }
        else
        {
            // base damage from equipped weapons
            switch (slot)
            {
                case LootManager.ItemSlot.MainHand:
                    _minMainHandDmg.baseValue = 0;
                    _maxMainHandDmg.baseValue = 0;
                    _owner.OnStatChanged(LootManager.AffixType.Damage);
                    break;
                case LootManager.ItemSlot.OffHand:
                    _minOffHandDmg.baseValue = 0;
                    _maxOffHandDmg.baseValue = 0;
                    _owner.OnStatChanged(LootManager.AffixType.Damage);
                    break;
            }
        }
    }

    /// <summary>
    /// Maps an affix type to the gear container it adds to. Damage types are handled before this is
    /// called. Cooldown_Reduction, Energy_Reduction, Energy_Regen, Magic_Attack_Speed and
    /// Physical_Attack_Speed have no entry, so they return null and are reachable only through
    /// ModifyStat.
    /// </summary>
    ActorStat GetContainerFromAffixType(LootManager.AffixType affixType)
    {
        switch (affixType)
        {
            case LootManager.AffixType.Armor:
                return _armor;
            case LootManager.AffixType.CritDamage:
                return _critDamage;
            case LootManager.AffixType.CritRating:
                return _critRating;
            case LootManager.AffixType.Damage_Reflection:
                return _damageReflection;
            case LootManager.AffixType.Dexterity:
                return _dexterity;
            case LootManager.AffixType.Energy:
                return _energy;
            case LootManager.AffixType.Energy_On_Hit:
                return _energyOnHit;
            case LootManager.AffixType.HasteRating:
                return _hasteRating;
            case LootManager.AffixType.Dodge_Rating:
                return _dodgeRating;
            case LootManager.AffixType.HP:
                // HP goes to the inherited flat health container. HP_Regen below goes to the
                // container that the HP_Regen property reads as a percentage of MaxHealth.
                return _health;
            case LootManager.AffixType.HP_Regen:
                return _hpRegen;
            case LootManager.AffixType.Increased_Armor_Vs_Elites:
                return _increasedArmorVsElites;
            case LootManager.AffixType.Increased_Dmg_Reduction_Vs_Magic:
                return _magicDmgReduction;
            case LootManager.AffixType.Increased_Dmg_Reduction_Vs_Physical:
                return _physicalDmgReduction;
            case LootManager.AffixType.Increased_Dmg_Vs_Elites:
                return _increasedDmgVsElites;
            case LootManager.AffixType.Increased_Dmg_Vs_Bosses:
                return _increasedDmgVsBosses;
            case LootManager.AffixType.Increased_Potion_Effectiveness:
                return _potionEffectiveness;
            case LootManager.AffixType.Intelligence:
                return _intelligence;
            case LootManager.AffixType.Life_Steal:
                return _lifeSteal;
            case LootManager.AffixType.Magic_Find:
                return _magicFind;
            case LootManager.AffixType.Movement_Speed:
                return _movementSpeed;
            case LootManager.AffixType.Reduced_Duration_Of_Mvmt_Impairs:
                return _reducedMovementImpairs;
            case LootManager.AffixType.Slow:
                return _slowChance;
            case LootManager.AffixType.Strength:
                return _strength;
            case LootManager.AffixType.Stun:
                return _stunChance;
            case LootManager.AffixType.Vitality:
                return _vitality;
            case LootManager.AffixType.Block_Chance:
                return _blockChance;
            case LootManager.AffixType.Physical_Damage:
                return _physicalDamage;
            case LootManager.AffixType.Magic_Damage:
                return _magicDamage;
            case LootManager.AffixType.Armor_Penetration_Rating:
                return _armorPenetrationRating;
            case LootManager.AffixType.Gold_Bonus:
                return _goldBonus;
            case LootManager.AffixType.XP_Bonus:
                return _xpBonus;
            case LootManager.AffixType.Flee:
                return _fleeChance;
            default:
                return null;
        }
    }

    /// <summary>
    /// Stores the main weapon's speed in raw units; AttackSpeed multiplies it by 100 when reading.
    /// Notifies with Total_Attack_Speed because the combined value changes.
    /// </summary>
    public void SetMainHandAttackSpeed(float atkSpd)
    {
        _mainHandAttackSpeed = atkSpd;
        _owner.OnStatChanged(LootManager.AffixType.Total_Attack_Speed);
    }

    public void SetOffHandAttackSpeed(float atkSpd)
    {
        _offHandAttackSpeed = atkSpd;
        _owner.OnStatChanged(LootManager.AffixType.Total_Attack_Speed);
    }

    /// <summary>
    /// Adds to the buff fields, which are kept apart from the gear bonus fields, so buffs and
    /// equipment can be applied and removed in any order. A buff is removed by calling again with
    /// the negated amount and the same isPercentage. Types not listed here go to
    /// CombatActorStats.ModifyStat.
    /// </summary>
    public override void ModifyStat(LootManager.AffixType statToModify, float amount, bool isPercentage)
    {
        switch (statToModify)
        {
            case LootManager.AffixType.Cooldown_Reduction:
                if (!isPercentage)
                {
                    _cooldownReduction.buffValue += amount;
                }
                else
                {
                    _cooldownReduction.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Energy_Reduction:
                if (!isPercentage)
                {
                    _energyReduction.buffValue += amount;
                }
                else
                {
                    _energyReduction.buffPercent += amount;
                }
                break;
            // A damage buff goes to all four damage containers, so it covers both hands and both
            // ends of each range. For a dual wielder, Damage later halves the off-hand share.
            case LootManager.AffixType.Damage:
                if (!isPercentage)
                {
                    _minMainHandDmg.buffValue += amount;
                    _maxMainHandDmg.buffValue += amount;
                    _minOffHandDmg.buffValue += amount;
                    _maxOffHandDmg.buffValue += amount;
                }
                else
                {
                    _minMainHandDmg.buffPercent += amount;
                    _maxMainHandDmg.buffPercent += amount;
                    _minOffHandDmg.buffPercent += amount;
                    _maxOffHandDmg.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Damage_Reflection:
                if (!isPercentage)
                {
                    _damageReflection.buffValue += amount;
                }
                else
                {
                    _damageReflection.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Energy:
                if (!isPercentage)
                {
                    _energy.buffValue += amount;
                }
                else
                {
                    _energy.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Energy_On_Hit:
                if (!isPercentage)
                {
                    _energyOnHit.buffValue += amount;
                }
                else
                {
                    _energyOnHit.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.HasteRating:
                if (!isPercentage)
                {
                    _hasteRating.buffValue += amount;
                }
                else
                {
                    _hasteRating.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.HP_Regen:
                if (!isPercentage)
                {
                    _hpRegen.buffValue += amount;
                }
                else
                {
                    _hpRegen.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Increased_Armor_Vs_Elites:
                if (!isPercentage)
                {
                    _increasedArmorVsElites.buffValue += amount;
                }
                else
                {
                    _increasedArmorVsElites.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Increased_Dmg_Reduction_Vs_Magic:
                if (!isPercentage)
                {
                    _magicDmgReduction.buffValue += amount;
                }
                else
                {
                    _magicDmgReduction.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Increased_Dmg_Reduction_Vs_Physical:
                if (!isPercentage)
                {
                    _physicalDmgReduction.buffValue += amount;
                }
                else
                {
                    _physicalDmgReduction.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Increased_Dmg_Vs_Elites:
                if (!isPercentage)
                {
                    _increasedDmgVsElites.buffValue += amount;
                }
                else
                {
                    _increasedDmgVsElites.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Increased_Dmg_Vs_Bosses:
                if (!isPercentage)
                {
                    _increasedDmgVsBosses.buffValue += amount;
                }
                else
                {
                    _increasedDmgVsBosses.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Gold_Bonus:
                if (!isPercentage)
                {
                    _goldBonus.buffValue += amount;
                }
                else
                {
                    _goldBonus.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Increased_Potion_Effectiveness:
                if (!isPercentage)
                {
                    _potionEffectiveness.buffValue += amount;
                }
                else
                {
                    _potionEffectiveness.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Life_Steal:
                if (!isPercentage)
                {
                    _lifeSteal.buffValue += amount;
                }
                else
                {
                    _lifeSteal.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Magic_Find:
                if (!isPercentage)
                {
                    _magicFind.buffValue += amount;
                }
                else
                {
                    _magicFind.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Slow:
                if (!isPercentage)
                {
                    _slowChance.buffValue += amount;
                }
                else
                {
                    _slowChance.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Stun:
                if (!isPercentage)
                {
                    _stunChance.buffValue += amount;
                }
                else
                {
                    _stunChance.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Magic_Damage:
                if (!isPercentage)
                {
                    _magicDamage.buffValue += amount;
                }
                else
                {
                    _magicDamage.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Magic_Attack_Speed:
                if (!isPercentage)
                {
                    _magicAttackSpeed.buffValue += amount;
                }
                else
                {
                    _magicAttackSpeed.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Physical_Damage:
                if (!isPercentage)
                {
                    _physicalDamage.buffValue += amount;
                }
                else
                {
                    _physicalDamage.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Physical_Attack_Speed:
                if (!isPercentage)
                {
                    _physicalAttackSpeed.buffValue += amount;
                }
                else
                {
                    _physicalAttackSpeed.buffPercent += amount;
                }
                break;
            case LootManager.AffixType.Energy_Regen:
                if (!isPercentage)
                {
                    _energyRegen.buffValue += amount;
                }
                else
                {
                    _energyRegen.buffPercent += amount;
                }
                break;

            default:
                base.ModifyStat(statToModify, amount, isPercentage);
                break;
        }
        // Runs for every type, including those passed to the base class.
        _owner.OnStatChanged(statToModify);
        // Refreshes the menu stat display only while some menu is open.
        if (InterfaceManager.GetInstance().currentMenuType != InterfaceManager.MenuType.None)
        {
            InterfaceManager.GetInstance().UpdateMainMenuStats();
        }
    }

    /// <summary>
    /// Each level adds 2 to the base of all four attributes and, from level 5 onward, grants one
    /// ability point. The loading constructor calls this once per earned level, so anything added
    /// here also runs when a saved character is rebuilt.
    /// </summary>
    public void LevelUp()
    {
        ++_level;

        _strength.baseValue += 2f;
        _dexterity.baseValue += 2f;
        _intelligence.baseValue += 2f;
        _vitality.baseValue += 2f;
        
        // Levels 2 to 4 give no point. A character at level 10 has earned 6 points here, on top of
        // the 3 from the loading constructor.
        if(_level >= 5)
        {
            //increase AP, when player reaches lvl 5
            AddAbilityPoints(1);
        }
        // Recomputed from scratch rather than incremented, so replaying levels gives the same
        // value as playing them. The level is measured against 1 and Constants.MAX_PLAYER_LEVEL,
        // then passed to Defuzzify together with 10 and 30.
        _vitalityMod = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMax(this._level, 1f, Constants.MAX_PLAYER_LEVEL, true), 10f, 30f);
        
        //Update UI/stats
        _owner.OnStatChanged(LootManager.AffixType.Strength);
        _owner.OnStatChanged(LootManager.AffixType.Dexterity);
        _owner.OnStatChanged(LootManager.AffixType.Intelligence);
        _owner.OnStatChanged(LootManager.AffixType.Vitality);
    }

    /// <summary>
    /// Zero or negative counts are ignored, so the total never shrinks. Both counters rise
    /// together, and since consumption only subtracts, unspent never exceeds total.
    /// </summary>
    public void AddAbilityPoints(int numPoints)
    {
        if (numPoints > 0)
        {
            _totalAbilityPoints += numPoints;
            _unspentAbilityPoints += numPoints;
        }
    }
    /// <summary>
    /// Ignores zero or negative amounts, so this cannot be used to hand points back.
    /// </summary>
    public void ConsumeAbilityPoints(int numPoints)
    {
        if (numPoints > 0)
        {
            _unspentAbilityPoints -= numPoints;
        }
    }

    /// <summary>
    /// Returns every earned point to the unspent pool. When respecced is true it also increments
    /// the counter behind NumberOfRespecsPurchased, whose setter clamps values below 0 to 0.
    /// </summary>
    public void RefundPoints(bool respecced)
    {
        _unspentAbilityPoints = _totalAbilityPoints;
        if (respecced)
        {
            _numRespecs++;
        }
    }
}
