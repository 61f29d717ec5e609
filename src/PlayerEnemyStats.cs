/*
 * Stat sheet for a PlayerEnemy, extending CombatActorStats with energy, regen, ratings, per-hand
 * damage ranges and other combat stats. Most stats are ActorStat containers. Item affixes enter
 * their bonus parts through IncrementStats and DecrementStats, buffs enter their buff parts
 * through ModifyStat, and weapon damage is written straight into the base values of the hand
 * damage containers. Crit, dodge, haste and armor penetration are derived on each read from
 * ratings scaled down by character level. After most changes the owner is told through
 * OnStatChanged.
 */
using UnityEngine;

public class PlayerEnemyStats : CombatActorStats
{
    // Owner
    private PlayerEnemy _owner;

    // Stats
    ActorStat _hpRegen;
    /// <summary>
    /// Each container keeps separate base, bonus (item and gem) and buff (status effect) parts,
    /// each as a value and a percent. The getters read the combined result through GetTotal_Float
    /// or GetTotal_Int.
    /// </summary>
    ActorStat _energyRegen;
    ActorStat _energy;
    ActorStat _damageReflection;
    ActorStat _lifeSteal;
    ActorStat _hasteRating;
    ActorStat _dodgeRating;
    ActorStat _slowChance;
    ActorStat _stunChance;
    ActorStat _potionEffectiveness;
    ActorStat _physicalDmgReduction;
    ActorStat _magicDmgReduction;
    ActorStat _energyOnHit;
    ActorStat _minMainHandDmg;
    ActorStat _maxMainHandDmg;
    ActorStat _minOffHandDmg;
    ActorStat _maxOffHandDmg;
    ActorStat _cooldownReduction;
    ActorStat _energyReduction;
    ActorStat _magicDamage;
    ActorStat _magicAttackSpeed;
    ActorStat _physicalDamage;
    ActorStat _physicalAttackSpeed;
    ActorStat _bonusDamage;
    ActorStat _armorPenetrationRating;

    /// <summary>
    /// Hand item types, set from outside. An off-hand of NONE counts as a two-hander, SHIELD as
    /// sword and shield, and any other type as dual wielding, which switches AttackSpeed and Damage
    /// to their two-hand blends.
    /// </summary>
    private InvHeldEquipmentItem.HeldItemType _mainHandType;
    private InvHeldEquipmentItem.HeldItemType _offHandType;

    // attack speeds are determined by the item being equipped in each hand
    private float _mainHandAttackSpeed;
    /// <summary>
    /// Raw per-hand weapon speeds, stored unscaled and multiplied by 100 inside AttackSpeed. Within
    /// this class they are written only by SetMainHandAttackSpeed and SetOffHandAttackSpeed.
    /// </summary>
    private float _offHandAttackSpeed;

    public enum WpnLoadout
    {
        SWORD_AND_SHIELD,
        SWORD_AND_SWORD,
        TWO_HAND_SWORD,
        TWO_HAND_MACE,
        STAFF,
        WAND_AND_SHIELD,
        WAND_AND_WAND,
        SWORD_AND_WAND
    }

    //===================================================================
    // CONSTRUCTORS
    //===================================================================
    public PlayerEnemyStats(PlayerEnemy owner)
    {
        _owner = owner;
        // _level must be set before InitializeContainers runs, because that method derives the
        // core stat bases from it.
        _level = 1;
        InitializeContainers();
    }

    public PlayerEnemyStats(PlayerEnemy owner, int characterLevel)
    {
        _owner = owner;
        _level = characterLevel;
        InitializeContainers();
    }

    //===================================================================
    // GETTERS & SETTERS
    //===================================================================
    public InvHeldEquipmentItem.HeldItemType MainHandType
    {
        get { return _mainHandType; }
        set { _mainHandType = value; }
    }

    public InvHeldEquipmentItem.HeldItemType OffHandType
    {
        get { return _offHandType; }
        set { _offHandType = value; }
    }

    public bool IsDualWielding
    {
        get
        {
            // Any off-hand other than NONE or SHIELD, such as a second sword or a wand, counts as
            // dual wielding. AttackSpeed repeats this same test.
            if (_offHandType == InvHeldEquipmentItem.HeldItemType.NONE || _offHandType == InvHeldEquipmentItem.HeldItemType.SHIELD)
                return false;
            else
                return true;
        }
    }

    public bool IsUsingTwoHander
    {
        get
        {
            // True whenever the off-hand slot is NONE, so an empty off-hand next to a one-hand
            // main weapon also reads as a two-hander.
            return _offHandType == InvHeldEquipmentItem.HeldItemType.NONE;
        }
    }

    public bool IsUsingStaff
    {
        get { return _mainHandType == InvHeldEquipmentItem.HeldItemType.STAFF || _offHandType == InvHeldEquipmentItem.HeldItemType.STAFF; }
    }

    public bool IsUsingSwordAndShield
    {
        get { return _offHandType == InvHeldEquipmentItem.HeldItemType.SHIELD; }
    }
    public float HP_Regen
    {
        // The regen total is a percent of MaxHealth: a total of 2 with 500 max health gives 10.
        get { return (_hpRegen.GetTotal_Float() / 100.0f) * MaxHealth; }
    }

    public float Energy_Regen
    {
        get { return _energyRegen.GetTotal_Float(); }
    }

    public int MaxEnergy
    {
        get { return _energy.GetTotal_Int(); }
    }
    public override float DodgeChance
    {
        get
        {
            // The rating part is level * rating * (1/level)^1.4365 * 0.1, which equals rating *
            // 0.1 * level^-0.4365. So 100 rating gives 10 at level 1 but about 3.66 at level 10,
            // and the same rating is worth less as level rises.
            return _rawDodgeChance.GetTotal_Float() + (_level * _dodgeRating.GetTotal_Float() * (Mathf.Pow((1.0f / (float)_level), 1.4365f))) * 0.1f;
        }
    }

    public float DodgeRating
    {
        get { return _dodgeRating.GetTotal_Float(); }
    }

    public float LifeSteal
    {
        get { return _lifeSteal.GetTotal_Float(); }
    }

    public int CritRating
    {
        get { return _critRating.GetTotal_Int(); }
    }

    public override float CritChance
    {
        get {
            // Uses the same rating scaling as DodgeChance, added to the flat raw crit chance; here
            // the rating is read as an integer.
            return _rawCritChance.GetTotal_Float() + (float)_level * (float)_critRating.GetTotal_Int() * (Mathf.Pow((1.0f / (float)_level), 1.4365f)) * 0.1f;
        }
    }

    public float HasteRating
    {
        get { return _hasteRating.GetTotal_Float(); }
    }

    public float CooldownReduction
    {
        get { return _cooldownReduction.GetTotal_Float(); }
    }

    public float EnergyReduction
    {
        get { return _energyReduction.GetTotal_Float(); }
    }

    public override float AttackSpeed
    {
        get {
            float finalSpd;
            // Dual wielding averages both hand speeds: 1.2 and 0.8 give 100, while a lone main
            // hand of 1.2 gives 120. Raw attack speed and haste are then added as percentage
            // points and the sum is divided back by 100, so +10 turns 100 into 1.1.
            if (OffHandType != InvHeldEquipmentItem.HeldItemType.NONE && OffHandType != InvHeldEquipmentItem.HeldItemType.SHIELD)
                finalSpd = ((_mainHandAttackSpeed + _offHandAttackSpeed) / 2.0f) * 100.0f;
            else
                finalSpd = _mainHandAttackSpeed * 100.0f;

            finalSpd += (_rawAtkSpd.GetTotal_Float() + AttackSpeedFromHaste);
            finalSpd /= 100.0f;

            return finalSpd;
        }
    }
    
    private float AttackSpeedFromHaste
    {
        get {
            // Converts haste rating with the same level scaling as DodgeChance, giving percentage
            // points of attack speed.
            return ((float)_level * (float)_hasteRating.GetTotal_Int() * (Mathf.Pow((1.0f / (float)_level), 1.4365f))) * 0.1f;
        }
    }

    public float SlowChance
    {
        get { return _slowChance.GetTotal_Float(); }
    }

    public float StunChance
    {
        get { return _stunChance.GetTotal_Float(); }
    }

    public float PotionEffectiveness
    {
        get { return _potionEffectiveness.GetTotal_Float(); }
    }

    public float Physical_Dmg_Reduction
    {
        get { return _physicalDmgReduction.GetTotal_Float(); }
    }

    public float Magic_Dmg_Reduction
    {
        get { return _magicDmgReduction.GetTotal_Float(); }
    }

    public int Energy_On_Hit
    {
        get { return _energyOnHit.GetTotal_Int(); }
    }

    public override Vector2 Damage
    {
        get
        {
            // Dual wielding adds half the off-hand range to the main-hand range: (10,20) and
            // (6,12) give (13,26). A shield or an empty off-hand contributes nothing.
            if(IsDualWielding)
            {
                Vector2 mainHandDmg = MainHandDamage;
                Vector2 offHandDmg = OffHandDamage;
                
                return new Vector2(mainHandDmg.x + (offHandDmg.x / 2.0f), mainHandDmg.y + (offHandDmg.y / 2.0f));
            }
            else
            {
                return MainHandDamage;
            }
        }
    }

    private Vector2 MainHandDamage
    {
        get 
        { 
            // The minimum is capped at the maximum, so bonuses that push min to 25 above a max of
            // 20 yield (20,20) instead of an inverted range.
            return new Vector2(Mathf.Min(_minMainHandDmg.GetTotal_Float(), _maxMainHandDmg.GetTotal_Float()), _maxMainHandDmg.GetTotal_Float()); 
        }
    }

    private Vector2 OffHandDamage
    {
        get 
        { 
            return new Vector2(Mathf.Min(_minOffHandDmg.GetTotal_Float(), _maxOffHandDmg.GetTotal_Float()), _maxOffHandDmg.GetTotal_Float()); 
        }
    }

    public float Damage_Reflection
    {
        get { return _damageReflection.GetTotal_Float(); }
    }

    public float MagicAttackSpeed
    {
        get { return _magicAttackSpeed.GetTotal_Float(); }
    }

    public float MagicDamage
    {
        get { return _magicDamage.GetTotal_Float(); }
    }

    public float PhysicalAttackSpeed
    {
        get { return _physicalAttackSpeed.GetTotal_Float(); }
    }

    public float PhysicalDamage
    {
        get { return _physicalDamage.GetTotal_Float(); }
    }

    public int ArmorPenetrationRating
    {
        get { return _armorPenetrationRating.GetTotal_Int(); }
    }

    public float ArmorPenetration
    {
        get
        {
            // Uses the same level scaling as the other ratings, with no flat part: 50 rating at
            // level 1 gives 5.
            float result = (float)_level * (float)_armorPenetrationRating.GetTotal_Int() * (Mathf.Pow((1.0f / (float)_level), 1.4365f)) * 0.1f;

            return result;
        }
    }




    protected override void InitializeContainers()
    {
        // Inherited containers such as _strength are written below, so the base setup runs first.
        base.InitializeContainers();

        _energyRegen = new ActorStat();
        _energy = new ActorStat();
        _hpRegen = new ActorStat();
        _damageReflection = new ActorStat();
        _lifeSteal = new ActorStat();
        _stunChance = new ActorStat();
        _hasteRating = new ActorStat();
        _dodgeRating = new ActorStat();
        _slowChance = new ActorStat();
        _potionEffectiveness = new ActorStat();
        _physicalDmgReduction = new ActorStat();
        _magicDmgReduction = new ActorStat();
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
        
        // Core stats start at 2 and gain 2 per level after the first, so level 5 gives 10.
        // Vitality starts at 10 on the same slope, giving 18 at level 5.
        _strength.baseValue = (2 + (_level - 1) * 2);
        _dexterity.baseValue = (2 + (_level - 1) * 2);
        _intelligence.baseValue = (2 + (_level - 1) * 2);
        _vitality.baseValue = (10 + ((_level - 1) * 2));
        // The vitality modifier comes from the AI.FuzzyLogic helpers, which are fed the level
        // against a 1 to 40 range and map it onto 10 to 30.
        _vitalityMod = AI.FuzzyLogic.Defuzzify(AI.FuzzyLogic.IsItMax(_level, 1.0f, 40.0f, true), 10, 30);
        // Starting pools before any items: 100 energy, 8 energy regen and 100 potion
        // effectiveness.
        _energy.baseValue = 100.0f;
        _energyRegen.baseValue = 8.0f;
        _potionEffectiveness.baseValue = 100.0f;
        _critDamage.baseValue = Constants.DEFAULT_CRIT_MULTIPLIER;
    }

    // Adds each of the affixes on an item to the appropriate container in this class
    public void IncrementStats(LootManager.ItemSlot slot, ItemAffix[] affixes, bool fromGem)
    {
        // affixes must not be null, and an empty array changes nothing. Damage-type affixes go to
        // IncrementDmg, because weapon damage is stored per hand in base values rather than in one
        // container.
        for (int i = 0; i < affixes.Length; i++)
        {
            // handle damage seperately
            if (affixes[i].affixType == LootManager.AffixType.Damage ||
               affixes[i].affixType == LootManager.AffixType.Minimum_Damage ||
               affixes[i].affixType == LootManager.AffixType.Maximum_Damage)
            {
                IncrementDmg(slot, affixes[i], fromGem);
                continue;
            }

            // Types the switch does not map return null and are skipped silently, with no
            // OnStatChanged call.
            ActorStat affectedContainer = GetContainerFromAffixType(affixes[i].affixType);
            if (affectedContainer != null)
            {
                // Percent affixes raise bonusPercent and the rest raise bonusValue. DecrementStats
                // must receive the same affixes to subtract exactly what was added here.
                if (affixes[i].isPercent)
                    affectedContainer.bonusPercent += affixes[i].rolledAmount;
                else
                    affectedContainer.bonusValue += affixes[i].rolledAmount;

                // _owner is tested before notifying, so the stats still update when there is no
                // owner.
                if (_owner)
                    _owner.OnStatChanged(affixes[i].affixType);
            }
        }
    }


    // Removes the bonus attributes provided by each of the affixes on an item to the appropriate container in this class
    public void DecrementStats(LootManager.ItemSlot slot, ItemAffix[] affixes, bool fromGem)
    {
        // Mirrors IncrementStats. Passing the same slot, affixes and gem flag that were used when
        // equipping removes exactly the bonuses that were added.
        for (int i = 0; i < affixes.Length; i++)
        {
            // handle damage seperately
            if (affixes[i].affixType == LootManager.AffixType.Damage ||
               affixes[i].affixType == LootManager.AffixType.Minimum_Damage ||
               affixes[i].affixType == LootManager.AffixType.Maximum_Damage)
            {
                DecrementDmg(slot, affixes[i], fromGem);
                continue;
            }

            ActorStat affectedContainer = GetContainerFromAffixType(affixes[i].affixType);
            if (affectedContainer != null)
            {
                if (affixes[i].isPercent)
                    affectedContainer.bonusPercent -= affixes[i].rolledAmount;
                else
                    affectedContainer.bonusValue -= affixes[i].rolledAmount;

                if (_owner)
                    _owner.OnStatChanged(affixes[i].affixType);
            }
        }
    }

    public void CalculateStatsFromItemSwap(LootManager.ItemSlot slot, ItemAffix[] oldItemStats, ItemAffix[] newItemStats, bool fromGem)
    {
        // The old stats go first. For a weapon slot, DecrementDmg zeroes that hand's base damage,
        // so the reverse order would wipe the new weapon's damage right after IncrementDmg set it.
        DecrementStats(slot, oldItemStats, fromGem);
        IncrementStats(slot, newItemStats, fromGem);
    }


    // Helper functions to increment and decrement damage
    private void IncrementDmg(LootManager.ItemSlot slot, ItemAffix affix, bool fromGem)
    {
        // don't re-assign damage if it is coming from a gem OR from accessories
        if (!fromGem && slot != LootManager.ItemSlot.Ring && slot != LootManager.ItemSlot.Neck)
        {
            // Damage affixes on a non-gem item overwrite the hand's base range rather than adding
            // to it: a main-hand 5–9 sword sets main-hand min 5 and max 9. Non-gem items in other
            // slots also reach this branch but change nothing except sending the notification.
            if (slot == LootManager.ItemSlot.MainHand)
            {
                _minMainHandDmg.baseValue = affix.minAmount;
                _maxMainHandDmg.baseValue = affix.maxAmount;
            }

            if (slot == LootManager.ItemSlot.OffHand)
            {
                _minOffHandDmg.baseValue = affix.minAmount;
                _maxOffHandDmg.baseValue = affix.maxAmount;
            }

            if (_owner)
                _owner.OnStatChanged(LootManager.AffixType.Damage);
        }
        else
        {
            // Gems, rings and necklaces add their min or max damage affix to both hands at once,
            // as a percent or flat bonus. A plain Damage affix matches neither case and only
            // triggers the notification.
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

            if (_owner)
                _owner.OnStatChanged(LootManager.AffixType.Damage);
        }
    }

    private void DecrementDmg(LootManager.ItemSlot slot, ItemAffix affix, bool fromGem)
    {
        // don't keep track of damage if it is coming from a gem OR from accessories
        if (!fromGem && slot != LootManager.ItemSlot.Ring && slot != LootManager.ItemSlot.Neck)
        {
            // Removing a weapon zeroes that hand's base range outright, whatever the affix values
            // were. In this branch only MainHand and OffHand notify the owner.
            if (slot == LootManager.ItemSlot.MainHand)
            {
                _minMainHandDmg.baseValue = 0.0f;
                _maxMainHandDmg.baseValue = 0.0f;

                if (_owner)
                    _owner.OnStatChanged(LootManager.AffixType.Damage);
            }

            if (slot == LootManager.ItemSlot.OffHand)
            {
                _minOffHandDmg.baseValue = 0.0f;
                _maxOffHandDmg.baseValue = 0.0f;

                if (_owner)
                    _owner.OnStatChanged(LootManager.AffixType.Damage);
            }
        }
        else
        {
            // Takes accessory and gem damage bonuses back from both hands, mirroring IncrementDmg.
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

                if (_owner)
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

                if (_owner)
                    _owner.OnStatChanged(LootManager.AffixType.Damage);
            }
        }
    }

    private ActorStat GetContainerFromAffixType(LootManager.AffixType affixType)
    {
        // Maps affix types to containers, both this class's own and inherited ones. Damage and its
        // min and max forms are absent, so they must be routed before calling. Any other unlisted
        // type yields null, which every caller here treats as a no-op.
        switch (affixType)
        {
            // Core Stats
            case LootManager.AffixType.Strength:
                return _strength;
            case LootManager.AffixType.Dexterity:
                return _dexterity;
            case LootManager.AffixType.Intelligence:
                return _intelligence;
            case LootManager.AffixType.Vitality:
                return _vitality;

            // Advanced Stats
            case LootManager.AffixType.HP_Regen:
                return _hpRegen;
            case LootManager.AffixType.Damage_Reflection:
                return _damageReflection;
            case LootManager.AffixType.Life_Steal:
                return _lifeSteal;
            case LootManager.AffixType.HasteRating:
                return _hasteRating;
            case LootManager.AffixType.Slow:
                return _slowChance;
            case LootManager.AffixType.Stun:
                return _stunChance;
            case LootManager.AffixType.CritRating:
                return _critRating;
            case LootManager.AffixType.Dodge_Rating:
                return _dodgeRating;
            case LootManager.AffixType.Armor:
                return _armor;



            // Flat Bonuses (Tied to Model, not actor)
            case LootManager.AffixType.HP:
                return _health;
            case LootManager.AffixType.Increased_Dmg_Reduction_Vs_Magic:
                return _magicDmgReduction;
            case LootManager.AffixType.Increased_Dmg_Reduction_Vs_Physical:
                return _physicalDmgReduction;
            case LootManager.AffixType.Increased_Potion_Effectiveness:
                return _potionEffectiveness;

            // Flat Bonuses (Tied to Actor Stats, not Model)
            case LootManager.AffixType.Energy_Regen:
                return _energyRegen;
            case LootManager.AffixType.Energy_On_Hit:
                return _energyOnHit;
            case LootManager.AffixType.Energy:
                return _energy;
            case LootManager.AffixType.CritDamage:
                return _critDamage;
            case LootManager.AffixType.Block_Chance:
                return _blockChance;
            case LootManager.AffixType.Magic_Damage:
                return _magicDamage;
            case LootManager.AffixType.Physical_Damage:
                return _physicalDamage;
            case LootManager.AffixType.Movement_Speed:
                return _movementSpeed;
            case LootManager.AffixType.Reduced_Duration_Of_Mvmt_Impairs:
                return _reducedMovementImpairs;
            case LootManager.AffixType.Cooldown_Reduction:
                return _cooldownReduction;
            case LootManager.AffixType.Energy_Reduction:
                return _energyReduction;
            case LootManager.AffixType.Magic_Attack_Speed:
                return _magicAttackSpeed;
            case LootManager.AffixType.Physical_Attack_Speed:
                return _physicalAttackSpeed;
            case LootManager.AffixType.Total_Attack_Speed:
                return _rawAtkSpd;
            case LootManager.AffixType.Dodge_Chance:
                return _rawDodgeChance;
            case LootManager.AffixType.Raw_Crit_Chance:
                return _rawCritChance;
            case LootManager.AffixType.Armor_Penetration_Rating:
                return _armorPenetrationRating;

            default:
                return null;
        }
    }


    public void SetMainHandAttackSpeed(float atkSpd)
    {
        // Stored as a raw multiplier such as 1.2, which AttackSpeed multiplies by 100. The owner
        // is notified under Total_Attack_Speed because the combined speed changes.
        _mainHandAttackSpeed = atkSpd;

        if (_owner)
        {
            _owner.OnStatChanged(LootManager.AffixType.Total_Attack_Speed);
        }
    }

    public void SetOffHandAttackSpeed(float atkSpd)
    {
        // Works like the main-hand setter; the off-hand speed only counts in AttackSpeed while
        // dual wielding.
        _offHandAttackSpeed = atkSpd;

        if (_owner)
        {
            _owner.OnStatChanged(LootManager.AffixType.Total_Attack_Speed);
        }
    }

    public override void ModifyStat(LootManager.AffixType statToModify, float amount, bool isPercentage)
    {
        // Buffs land in the buff parts, separate from item bonuses, so removing a buff with
        // -amount leaves equipment stats untouched. Damage buffs apply the same amount to all four
        // hand min and max containers: +5 flat widens both hands' ranges by 5 at each end.
        if (statToModify == LootManager.AffixType.Damage)
        {
            // Damage is handled a little differently...
            if (!isPercentage)
            {
                _minMainHandDmg.buffValue += amount;
                _maxMainHandDmg.buffValue += amount;
                _minOffHandDmg.buffValue += amount;
                _maxOffHandDmg.buffValue += amount;
            }
            else
            {
                // Percent damage buffs raise buffPercent on all four containers instead.
                _minMainHandDmg.buffPercent += amount;
                _maxMainHandDmg.buffPercent += amount;
                _minOffHandDmg.buffPercent += amount;
                _maxOffHandDmg.buffPercent += amount;
            }

            if (_owner)
                _owner.OnStatChanged(statToModify);

            // The stat panel is refreshed only while InterfaceManager reports a menu type other
            // than None.
            if (InterfaceManager.GetInstance().currentMenuType != InterfaceManager.MenuType.None)
            {
                InterfaceManager.GetInstance().UpdateMainMenuStats();
            }
        }
        else // Handle the normal case..
        {
            ActorStat affectedContainer = GetContainerFromAffixType(statToModify);
            // Unmapped stat types do nothing at all here: no change, no owner notification and no
            // menu refresh.
            if (affectedContainer != null)
            {
                if (!isPercentage)
                {
                    affectedContainer.buffValue += amount;
                }
                else
                {
                    affectedContainer.buffPercent += amount;
                }

                if (_owner)
                    _owner.OnStatChanged(statToModify);

                if(InterfaceManager.GetInstance().currentMenuType != InterfaceManager.MenuType.None)
                {
                    InterfaceManager.GetInstance().UpdateMainMenuStats();
                }
            }
        }
    }
}
