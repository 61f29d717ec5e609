/*
 * Runs the loot system: it rolls random items and gold for enemies, chests and breakables, records
 * every dropped pile in id-keyed dictionaries, and each Tick lends pooled drop objects only to the
 * piles within Constants.LOOT_VISIBLE_RANGE of the player. Item generation passes from a spawner
 * type through weight arrays handed to FuzzyLogic.ChooseState to pick count, type, quality, slot,
 * tier and affixes, and then builds names from localisation keys. One shared instance holds the
 * pools and dictionaries, so Initialize must run before Tick or any spawn. Removals are queued and
 * applied after each Tick has finished enumerating. A consume feature merges nearby visible drops
 * into one new item and animates the result in a coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AI;

/// <summary>
/// The component acts as a singleton reached through GetInstance. Most generation helpers are
/// static, but spawning and removal reach the pools through the static _instance, so that instance
/// must exist and be initialized first.
/// </summary>
public class LootManager : MonoBehaviour
{
    /// <summary>
    /// Resource path used as the drop mesh for neck, ring and weapon items of Magic quality or
    /// better when the current map is neither town nor boss map.
    /// </summary>
    public const string TreasureChest_DropMesh_Ref = "LootDrops/Meshes/TreasureChest/treasureChest_dropMesh";

    // The block size below applies to Loot and Gold. Both should always have the same block size.
    private const int _lootDropBlockSize = 1;
    /// <summary>
    /// Each time a pool is found empty, SpawnNewLootDropBlock or SpawnNewGoldDropBlock instantiates
    /// this many objects, so at 1 the pool grows by exactly one object per empty pop.
    /// </summary>
    private const int _goldDropBlockSize = 1;


    #region CLASS HELPERS
    // Defines item types and their tiers
    public enum LootSpawner
    {
        /// <summary>
        /// SpawnLoot(Enemy) casts the enemy difficulty to int and adds one to reach this enum, so a
        /// difficulty whose value is 0 maps to NormalEnemy (1) and a value of 2 maps to BossEnemy
        /// (3). The spawner then selects the weight tables used in every roll.
        /// </summary>
        None = -1,
        TreasureChest,
        NormalEnemy,
        EliteEnemy,
        BossEnemy,
        BreakableObject
    }

    /// <summary>
    /// The order of Stat, Offensive and Defensive matters because RollForSocketType casts weight
    /// indices 0..2 straight to this enum. Prismatic is never rolled and is set directly for
    /// legendary gems. The integer value also forms the "gemType" localisation key.
    /// </summary>
    public enum SocketType
    {
        None = -1,
        Stat,
        Offensive,
        Defensive,
        Prismatic
    }
    
    /// <summary>
    /// Values are grouped in numeric blocks starting at 0, 40, 80 and 120.
    /// RollForOffensiveAffixType adds a rolled index to Damage (40), RollForDefensiveAffixType adds
    /// one to Armor (80), and RollForAffixAmount routes by these ranges. Inserting or reordering
    /// members would shift every rolled affix.
    /// </summary>
    public enum AffixType
    {
        None = -1,
        #region STATS
        Strength = 0, //primary stat
        Dexterity, //primary stat
        Intelligence, //primary stat
        Vitality,
        #endregion

        #region OFFENSIVE
        //OFFENSIVE
        Damage = 40, //no percentage in affix, weapon/held item only
        HasteRating, //affects attack speed and cooldown reduction (20% more effective vs cooldown reduction)
        Life_Steal,
        Energy,
        CritRating,
        CritDamage,
        Energy_On_Hit,
        Slow,
        Increased_Dmg_Vs_Elites,
        Stun,
        Flee,
        Armor_Penetration_Rating,
        Minimum_Damage,
        Maximum_Damage,
        Physical_Damage,
        Magic_Damage,
        Energy_Regen,
        Increased_Dmg_Vs_Bosses,
        #endregion

        #region DEFENSIVE
        //DEFENSIVE
        Armor = 80,
        Dodge_Rating,
        Damage_Reflection,
        HP,
        HP_Regen,
        Increased_Potion_Effectiveness,
        Reduced_Duration_Of_Mvmt_Impairs,
        Increased_Armor_Vs_Elites,
        Increased_Dmg_Reduction_Vs_Physical,
        Increased_Dmg_Reduction_Vs_Magic,
        Gold_Bonus,
        XP_Bonus,
        #endregion



        // NOT SEEN IN LOOT, BUT USED BY OTHER SYSTEMS
        #region MISC
        Physical_Attack_Speed = 120,
        Magic_Attack_Speed,
        Magic_Find,
        Raw_Crit_Chance,
        Raw_Attack_Speed,
        Total_Attack_Speed,
        Cooldown_Reduction,
        Movement_Speed,
        Dodge_Chance,
        Block_Chance, //for shields
        Energy_Reduction,
        #endregion
    }

    /// <summary>
    /// RollForGlyph casts a random integer directly to this enum, so the nine values after None
    /// must stay at 0..8.
    /// </summary>
    public enum Glyph
    {
        None = -1,
        Mighty_Strike_Dmg,
        Swift_Strike_Dmg,
        Fireball_Dmg,
        Power_Through_Armor_Absorb,
        Sprint_Duration,
        Heal_HP_Gained,
        Weapons_Master_Atk_Speed,
        Resourceful_Dmg_Bonus,
        Arcane_Master_Dmg_Bonus
    }

    /// <summary>
    /// Common is -1 so that Magic starts at 0. RollForQuality subtracts 1 from a state index 0..4
    /// to land on Common..Legendary, and RollForAffixNumber adds 2 to get affix counts of 1 through
    /// 5. Comparisons such as quality &gt;= Magic depend on this ordering.
    /// </summary>
    public enum ItemQuality
    {
        None = -2,
        Common = -1,
        Magic,
        Rare,
        Epic,
        Legendary,
        _LastDoNotUse
    }

    /// <summary>
    /// Helm through Boots are 3..7, and Ring and Neck are 8 and 9. RollForArmorSlot and
    /// GenerateStartingGear add 3 to a zero-based index to reach Helm, so these positions must not
    /// move.
    /// </summary>
    public enum ItemSlot
    {
        None = 0,
        MainHand,
        OffHand,
        Helm,
        Chest,
        Gloves,
        Legs,
        Boots,
        Ring,
        Neck,
        HeldItem, //no effect on inventory, this just drops held items to show on the drop mesh, no inventory slot for them

        _LastDoNotUse
    }

    /// <summary>
    /// RollForItemType and GetConsumeItem cast a weight index to this enum, so index 0 is Armor, 1
    /// is Gem, 2 is Glyph and 3 is HeldItem.
    /// </summary>
    public enum ItemType
    {
        None = -1,
        Armor, // includes anything worn
        Gem, // A socketable object for an ArmorItem
        Glyph, // A rare socketable object used to modify an ability
        HeldItem
    }

    /// <summary>
    /// NONE is 0 so that RollForLegendaryAffix can add 1 to a state index 0..14 and reach Torrent
    /// (1) through Remedy (15). GenerateName forms the localisation key "legendaryAffix" plus the
    /// integer value.
    /// </summary>
    public enum LegendaryAffix
    {
        NONE = 0,
        //swords
        Torrent,
        Frenzy,
        Spark,
        Arctic,
        //maces
        Fissure,
        Juggernaut,
        Twister,
        Thrash,
        //staves
        Spiral,
        Split,
        Undying,
        Destroyer,
        //wands
        Scathe,
        Tumult,
        Remedy
    }
    #endregion

    #region DROPPABLE ITEM RESOURCES
    #region ICON AND MESH CONTAINERS
    /// <summary>
    /// Builds icon names and loot-drop mesh paths for item families that have no equipment
    /// attachment, such as gems, amulets and rings, from two prefixes and an item count.
    /// </summary>
    public class ItemContainer
    {
        private string _iconPrefix;
        private string _lootDropPrefix;
        private int _numItems;

        
        public ItemContainer( string iconPrefix, string lootDropPrefix, int numItems )
        {
            _iconPrefix = iconPrefix;
            _lootDropPrefix = lootDropPrefix;
            _numItems = numItems;
        }

        /// <summary>
        /// The icon name is the prefix followed by the one-based index, with a leading 0 added
        /// below ten. For example, idx 2 gives the prefix followed by "03". A null or empty prefix
        /// returns null.
        /// </summary>
        public string GetIconName( int idx )
        {
            if ( string.IsNullOrEmpty(_iconPrefix) )
            {
                return null;
            }
            
            if ( idx < 10 )
            {
                return _iconPrefix + "0" + (idx + 1);
            }

            return _iconPrefix + (idx + 1);
        }

        /// <summary>
        /// Any index from 0 to _numItems - 1 resolves to the same prefix plus "01" mesh path. An
        /// index out of range, or a missing prefix, returns null.
        /// </summary>
        public string GetLootDropMeshRef( int idx )
        {
            if ( string.IsNullOrEmpty(_lootDropPrefix) )
            {
                return null;
            }
            
            if ( idx >= 0 && idx < _numItems )
            {
                return _lootDropPrefix + "01";
            }
            return null;
        }

        public int GetLength()
        {
            return _numItems;
        }
    }
    #endregion

    #region HAS SEEN CONTAINERS
    /// <summary>
    /// Holds the resource, icon and drop-mesh prefixes for one armour tier, plus a per-slot seen
    /// flag for the five armour slots.
    /// </summary>
    public class ArmorTierContainer
    {
        private string _resourcePrefix;
        private string _iconPrefix;
        private string _lootDropPrefix;
        /// <summary>
        /// Only Helm, Chest, Gloves, Legs and Boots are keys in this dictionary. HasSeenDrop routes
        /// other slots away from the lookup so that they never hit a missing key.
        /// </summary>
        private Dictionary<LootManager.ItemSlot, bool> _hasSeenDict;

        public ArmorTierContainer( string resourcePathPrefix, string iconPrefix, string lootDropPrefix )
        {
            _resourcePrefix = resourcePathPrefix;
            _iconPrefix = iconPrefix;
            _lootDropPrefix = lootDropPrefix;

            _hasSeenDict = new Dictionary<LootManager.ItemSlot, bool>();
            _hasSeenDict.Add(LootManager.ItemSlot.Helm, false);
            _hasSeenDict.Add(LootManager.ItemSlot.Chest, false);
            _hasSeenDict.Add(LootManager.ItemSlot.Gloves, false);
            _hasSeenDict.Add(LootManager.ItemSlot.Legs, false);
            _hasSeenDict.Add(LootManager.ItemSlot.Boots, false);
        }

        /// <summary>
        /// Loads the equipment resource for one of the five armour slots by appending the slot name
        /// to the tier's resource prefix. Any other slot returns null.
        /// </summary>
        public Object GetAttachment( LootManager.ItemSlot slot )
        {
            switch ( slot )
            {
                case (ItemSlot.Helm):
                    return ResourceManager.GetResource( _resourcePrefix + "Helm" );
                case (ItemSlot.Chest):
                    return ResourceManager.GetResource( _resourcePrefix + "Chest" );
                case (ItemSlot.Gloves):
                    return ResourceManager.GetResource( _resourcePrefix + "Gloves" );
                case (ItemSlot.Legs):
                    return ResourceManager.GetResource( _resourcePrefix + "Legs" );
                case (ItemSlot.Boots):
                    return ResourceManager.GetResource( _resourcePrefix + "Boots" );
                default:
                    return null;
            }
        }

        /// <summary>
        /// Before returning the slot's icon name, this sets every armour slot of the tier as seen,
        /// with the same effect as SetDropAsSeen.
        /// </summary>
        public string GetIconName( LootManager.ItemSlot slot )
        {
            _hasSeenDict[LootManager.ItemSlot.Helm] = true;
            _hasSeenDict[LootManager.ItemSlot.Chest] = true;
            _hasSeenDict[LootManager.ItemSlot.Gloves] = true;
            _hasSeenDict[LootManager.ItemSlot.Legs] = true;
            _hasSeenDict[LootManager.ItemSlot.Boots] = true;

            switch ( slot )
            {
                case (ItemSlot.Helm):
                    return _iconPrefix + "helm";
                case (ItemSlot.Chest):
                    return _iconPrefix + "chest";
                case (ItemSlot.Gloves):
                    return _iconPrefix + "gloves";
                case (ItemSlot.Legs):
                    return _iconPrefix + "legs";
                case (ItemSlot.Boots):
                    return _iconPrefix + "boots";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Appends the enum name (for example "Helm") to the drop prefix. The t2 to t8 tiers share
        /// the T1 prefix, so they produce the same mesh paths as t1.
        /// </summary>
        public string GetLootDropMeshRef( LootManager.ItemSlot slot )
        {
            return _lootDropPrefix + slot.ToString();
        }

        /// <summary>
        /// Slots that are not one of the five armour slots report true, so callers treat them as
        /// already seen.
        /// </summary>
        public bool HasSeenDrop( LootManager.ItemSlot slot )
        {
            switch ( slot )
            {
                case (ItemSlot.Helm):
                case (ItemSlot.Chest):
                case (ItemSlot.Gloves):
                case (ItemSlot.Legs):
                case (ItemSlot.Boots):
                    return _hasSeenDict[slot];
                default:
                    return true;
            }
        }

        /// <summary>
        /// Seeing any one armour slot marks all five slots of this tier at once. Slots that are not
        /// armour are ignored.
        /// </summary>
        public void SetDropAsSeen( LootManager.ItemSlot slot )
        {
            switch ( slot )
            {
                case( ItemSlot.Helm ):
                case( ItemSlot.Chest ):
                case( ItemSlot.Gloves ):
                case( ItemSlot.Legs ):
                case( ItemSlot.Boots ):
                    _hasSeenDict[LootManager.ItemSlot.Helm] = true;
                    _hasSeenDict[LootManager.ItemSlot.Chest] = true;
                    _hasSeenDict[LootManager.ItemSlot.Gloves] = true;
                    _hasSeenDict[LootManager.ItemSlot.Legs] = true;
                    _hasSeenDict[LootManager.ItemSlot.Boots] = true;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Holds the paths for one weapon family that has _numTiers visual tiers. A zero-based tier is
    /// turned into a one-based, zero-padded suffix, and each tier has its own seen flag.
    /// </summary>
    public class WeaponContainer
    {
        private string _resourcePrefix;
        private string _iconPrefix;
        private string _lootDropPrefix;
        private int _numTiers;
        /// <summary>
        /// The keys are created for 0 to numTiers - 1 in the constructor, so tiers inside that
        /// range always have an entry.
        /// </summary>
        private Dictionary<int, bool> _hasSeenDict;


        public WeaponContainer( string resourcePathPrefix, string iconPrefix, string lootDropPrefix, int numTiers )
        {
            _resourcePrefix = resourcePathPrefix;
            _iconPrefix = iconPrefix;
            _lootDropPrefix = lootDropPrefix;
            _numTiers = numTiers;

            _hasSeenDict = new Dictionary<int, bool>();
            for ( int i = 0; i < numTiers; i++ )
            {
                _hasSeenDict.Add( i, false );
            }
        }

        /// <summary>
        /// Tier 0 loads prefix plus "01" and tier 5 loads prefix plus "06". A negative tier, a tier
        /// of _numTiers or more, or an empty prefix yields null.
        /// </summary>
        public Object GetAttachment( int tier )
        {
            if ( string.IsNullOrEmpty(_resourcePrefix) )
            {
                return null;
            }
            
            if ( tier > -1 && tier < _numTiers )
            {
                if ( tier < 10 )
                {
                    return ResourceManager.GetResource( _resourcePrefix + "0" + (tier + 1) );
                }

                return ResourceManager.GetResource( _resourcePrefix + (tier + 1) );
            }

            return null;
        }

        /// <summary>
        /// Returns the padded icon name and marks that tier as seen. It has no range check, so an
        /// out-of-range tier still gets a name, and the dictionary indexer adds a new seen entry
        /// for it.
        /// </summary>
        public string GetIconName( int tier )
        {
            if ( string.IsNullOrEmpty(_iconPrefix) )
            {
                return null;
            }
            
            if ( tier < 10 )
            {
                _hasSeenDict[tier] = true;
                return _iconPrefix + "0" + (tier + 1);
            }
            else
            {
                _hasSeenDict[tier] = true;
                return _iconPrefix + (tier + 1);
            }
        }

        /// <summary>
        /// Uses the same zero-padded one-based suffix as GetAttachment. A tier outside 0 to
        /// _numTiers - 1, or an empty prefix, gives null.
        /// </summary>
        public string GetLootDropMeshRef( int tier )
        {
            if ( string.IsNullOrEmpty(_lootDropPrefix) )
            {
                return null;
            }
            
            if ( tier >= 0 && tier < _numTiers )
            {
                if ( tier < 10 )
                {
                    return _lootDropPrefix + "0" + (tier + 1);
                }

                return _lootDropPrefix + (tier + 1);
            }
            return null;
        }

        /// <summary>
        /// The integer overload of Random.Range excludes its upper bound, so this loads a tier from
        /// 0 to _numTiers - 1.
        /// </summary>
        public Object GetRandomItem()
        {
            return GetAttachment( Random.Range( 0, _numTiers ) );
        }

        public int GetNumTiers()
        {
            return _numTiers;
        }

        /// <summary>
        /// Unlike ArmorTierContainer, a tier out of range reports false here rather than true.
        /// </summary>
        public bool HasSeenDrop( int tier )
        {
            if ( tier > -1 && tier < _numTiers )
            {
                return _hasSeenDict[tier];
            }
            return false;
        }

        public void SetDropAsSeen( int tier )
        {
            if ( tier > -1 && tier < _numTiers )
            {
                _hasSeenDict[tier] = true;
            }
        }
    }
    #endregion

    //Default gear doesn't care about held or extra item stuff
    public static ArmorTierContainer defaultGearRef = new ArmorTierContainer( "Equipment/Default/Default_", "icon_T0_", null );
    /// <summary>
    /// Tier index 0 to 7 maps to t1 to t8 in GetIconName_Armor and RollForArmorIconName. Legendary
    /// armour is forced to tier 7, so it always uses t8GearRef.
    /// </summary>
    public static ArmorTierContainer t1GearRef = new ArmorTierContainer( "Equipment/T1/T1_", "icon_T1_", "LootDrops/Meshes/Armor/T1/T1_" );
    public static ArmorTierContainer t2GearRef = new ArmorTierContainer( "Equipment/T2/T2_", "icon_T2_", "LootDrops/Meshes/Armor/T1/T1_" );
    public static ArmorTierContainer t3GearRef = new ArmorTierContainer( "Equipment/T3/T3_", "icon_T3_", "LootDrops/Meshes/Armor/T1/T1_" );
    public static ArmorTierContainer t4GearRef = new ArmorTierContainer( "Equipment/T4/T4_", "icon_T4_", "LootDrops/Meshes/Armor/T1/T1_" );
    public static ArmorTierContainer t5GearRef = new ArmorTierContainer( "Equipment/T5/T5_", "icon_T5_", "LootDrops/Meshes/Armor/T1/T1_" );
    public static ArmorTierContainer t6GearRef = new ArmorTierContainer( "Equipment/T6/T6_", "icon_T6_", "LootDrops/Meshes/Armor/T1/T1_" );
    public static ArmorTierContainer t7GearRef = new ArmorTierContainer( "Equipment/T7/T7_", "icon_T7_", "LootDrops/Meshes/Armor/T1/T1_" );
    public static ArmorTierContainer t8GearRef = new ArmorTierContainer( "Equipment/T8/T8_", "icon_T8_", "LootDrops/Meshes/Armor/T1/T1_" );

    /// <summary>
    /// Each weapon family has 6 tiers, indices 0 to 5. This matches the clamp in
    /// RollForWeaponMeshAndIcon and the legendary tier 5 in RollNewHeldItem.
    /// </summary>
    public static WeaponContainer oneHandSwords = new WeaponContainer( "Equipment/Weapons/OneHandedSwords/OneHandSword_",
                                                                       "icon_oneHandSword_",
                                                                       "LootDrops/Meshes/Weapons/1H_Swords/oneHandSword_", 6 );
    public static WeaponContainer twoHandSwords = new WeaponContainer( "Equipment/Weapons/TwoHandedSwords/TwoHandSword_",
                                                                       "icon_twoHandSword_",
                                                                       "LootDrops/Meshes/Weapons/2H_Swords/twoHandSword_", 6 );
    public static WeaponContainer twoHandMaces = new WeaponContainer( "Equipment/Weapons/TwoHandedMaces/TwoHandMace_",
                                                                      "icon_twoHandMace_",
                                                                      "LootDrops/Meshes/Weapons/2H_Maces/twoHandMace_", 6 );
    public static WeaponContainer staves = new WeaponContainer( "Equipment/Weapons/TwoHandedStaves/TwoHandStaff_",
                                                                "icon_staff_",
                                                                "LootDrops/Meshes/Weapons/Staves/staff_", 6 );
    public static WeaponContainer wands = new WeaponContainer( "Equipment/Weapons/OneHandedWands/OneHandWand_",
                                                               "icon_wand_",
                                                               "LootDrops/Meshes/Weapons/Wands/wand_", 6 );
    public static WeaponContainer shields = new WeaponContainer( "Equipment/Shields/Shield_",
                                                                 "icon_shield_",
                                                                 "LootDrops/Meshes/Shields/shield_", 6 );

    /// <summary>
    /// RollNewGem indexes these with quality + 1, so Common uses icon 01 and Epic uses icon 04.
    /// That fits the 4 entries. Legendary gems are prismatic and take a fixed icon name instead.
    /// </summary>
    public static ItemContainer statGems = new ItemContainer( "icon_gem_blue_", "LootDrops/Meshes/Gems/gem_", 4 );
    public static ItemContainer offensiveGems = new ItemContainer( "icon_gem_red_", "LootDrops/Meshes/Gems/gem_", 4 );
    public static ItemContainer defensiveGems = new ItemContainer( "icon_gem_green_", "LootDrops/Meshes/Gems/gem_", 4 );

    /// <summary>
    /// RollNewArmorItem picks an index with Random.Range(0, 3), which gives 0 to 2, to fit the 3
    /// entries here.
    /// </summary>
    public static ItemContainer amulets = new ItemContainer( "icon_amulet_", "LootDrops/Meshes/Amulets/amulet_", 3 );
    public static ItemContainer rings = new ItemContainer( "icon_ring_", "LootDrops/Meshes/Rings/ring_", 3 );
    #endregion

    #region AFFIX DATA
    /// <summary>
    /// These values are thresholds on the summed consume value. ConsumeLoot_Internal scores each
    /// drop at 1, 3, 9, 30 or 100 by quality, and RollForQuality and ConsumeRoutine compare the
    /// total against these values from the highest threshold down.
    /// </summary>
    private const int CONSUME_LEGENDARY_VALUE = 90;
    private const int CONSUME_EPIC_VALUE = 45;
    private const int CONSUME_RARE_VALUE = 20;
    private const int CONSUME_MAGIC_VALUE = 8;
    #endregion
    #region PRIVATE MEMBER DATA OBJECTS
    /// <summary>
    /// This is set lazily by GetInstance and cleared on quit. Static helpers such as
    /// CreateLootDropFromItem and AddLootDrop reach the pools and dictionaries through it, so they
    /// need the instance to exist and be initialized.
    /// </summary>
    private static LootManager _instance;
    private bool _initialized;
    /// <summary>
    /// ConsumeLoot sets this flag, and the next Tick clears it after running the consume pass. This
    /// keeps the pass at the start of a frame instead of inside the caller.
    /// </summary>
    private bool _consumeItems;

    #region LOOT DROP
    //LootDrop -- this dictionary has different behavior than dropped loot, since loot can share prefabs
    private Dictionary<string, Stack<GameObject> > _dropMeshPool;
    #endregion
    #region DROPPED LOOT
    //DroppedLoot
    private int _lootId;
    /// <summary>
    /// Maps a loot id to its container for every loot pile in the world, rendered or not. The
    /// container keeps the pile's position even while no drop object is assigned to it.
    /// </summary>
    private Dictionary<int, DroppedLootContainer> _droppedLootDictionary;
    /// <summary>
    /// Holds drop objects that are inactive and parked. Tick and CreateLootDropFromItem pop from
    /// it, and it is refilled when piles move out of range or are removed.
    /// </summary>
    private Stack<BaseDrop> _lootDropPool;
    /// <summary>
    /// Ids queued by RemoveLootDrop. They are removed from the dictionary only after Tick finishes
    /// enumerating it, because changing a Dictionary during foreach throws.
    /// </summary>
    private List<int> _lootToClear;
    #endregion
    #region DROPPED GOLD
    //DroppedGold
    private int _goldId;
    /// <summary>
    /// The gold version of _droppedLootDictionary. It uses the same pooling and deferred-removal
    /// scheme with _goldDropPool and _goldToClear.
    /// </summary>
    private Dictionary<int, DroppedGoldContainer> _droppedGoldDictionary;
    private Stack<BaseDrop> _goldDropPool;
    private List<int> _goldToClear;
    #endregion
    #endregion
    #region EVENTS
    /// <summary>
    /// Raised at the end of a successful consume in ConsumeLoot_Internal, after the merged item has
    /// been created and its animation started.
    /// </summary>
    public static event System.Action onConsumeUsedEvent;
    #endregion

    #region PUBLIC MEMBER DATA OBJECTS
    public bool renderLoot;
    #endregion

    #region RESOURCES
    /// <summary>
    /// Each read looks the prefab up through ResourceManager again. The spawn-block methods call it
    /// once per object they instantiate.
    /// </summary>
    private Object _lootDropResource { get { return ResourceManager.GetResource ("LootDrops/Prefabs/LootDrop"); } }
    private Object _goldDropResource { get { return ResourceManager.GetResource ("LootDrops/Prefabs/GoldDrop"); } }
    #endregion

    #region PUBLIC API

    public static bool canPickupLoot = true;


    /// <summary>
    /// Clears the singleton and several static containers when the application quits, so nothing
    /// holds on to them at shutdown.
    /// </summary>
    private void OnApplicationQuit()
    {
        _instance = null;
        defaultGearRef = null;
        statGems = null;
        amulets = null;
        rings = null;
    }

    /// <summary>
    /// Unity's overloaded bool test also treats a destroyed component as missing. In that case the
    /// method searches the scene, and only if none is found does it create a new GameObject
    /// carrying a fresh LootManager.
    /// </summary>
    public static LootManager GetInstance ()
    {
        if (!_instance)
        {
            _instance = (LootManager)FindObjectOfType(typeof(LootManager));
            if( !_instance )
            {
                _instance = ( new GameObject( "LootManager" ) ).AddComponent<LootManager>();
            }
        }
        return _instance;
    }

    /// <summary>
    /// Allocates the pools, dictionaries and clear lists once. Repeated calls do nothing because of
    /// the _initialized flag.
    /// </summary>
    public void Initialize ()
    {
        if( !_initialized )
        {
            _initialized = true;

            _dropMeshPool = new Dictionary<string, Stack<GameObject>>();

            // Loot drops
            _lootDropPool = new Stack<BaseDrop>();
            _droppedLootDictionary = new Dictionary<int, DroppedLootContainer> ();
            _lootToClear = new List<int> ();

            // Gold drops
            _goldDropPool = new Stack<BaseDrop>();
            _droppedGoldDictionary = new Dictionary<int, DroppedGoldContainer>();
            _goldToClear = new List<int>();

        }
    }

	/// <summary>
	/// Converts an enemy into a spawner and level, rolls its drops and spawns them at the enemy's
	/// position.
	/// </summary>
	public static void SpawnLoot( Enemy enemy )
	{
		InvBaseItem[] items = null;
		uint[] gold = null;
		// A normal-difficulty swarm enemy rolls only gold, so items stays null and SpawnLoot skips
		// the item loop.
		if(enemy.enemyType == Enemy.EnemyType.Swarm && enemy.difficulty == Enemy.EnemyDifficulty.Normal){
			gold = RollForGold( (LootSpawner) (int) enemy.difficulty + 1, enemy.Stats.CurrentLevel );
        }else{
			gold = RollForGold( (LootSpawner) (int) enemy.difficulty + 1, enemy.Stats.CurrentLevel );
			items = RollForLoot( (LootSpawner) (int) enemy.difficulty + 1, enemy.Stats.CurrentLevel );
        }
		SpawnLoot( items, gold, enemy.transform.position );
    }
    /// <summary>
    /// Rolls items and gold for an explicit spawner type and level, then spawns both at the given
    /// position.
    /// </summary>
    public static void SpawnLoot(Vector3 spawnPos, LootManager.LootSpawner spawner, int lootSpawnerLevel)
    {
        InvBaseItem[] items = RollForLoot(spawner, lootSpawnerLevel);
        uint[] gold = RollForGold(spawner, lootSpawnerLevel);
        SpawnLoot(items, gold, spawnPos);
    }

	/// <summary>
	/// Either array may be null or empty. Items and gold are created one pile each at the same
	/// spawn position.
	/// </summary>
	public static void SpawnLoot(InvBaseItem[] itemDrops, uint[] goldDrops, Vector3 spawnPos )
	{
		// Loot
		if ( itemDrops != null && itemDrops.Length > 0 )
		{
			for ( int i = 0; i < itemDrops.Length; ++i )
			{
				// RollForLoot leaves null entries for item types its switch does not handle, so
				// they are skipped here.
				if ( itemDrops[ i ] != null )
				{
					CreateLootDropFromItem( itemDrops[ i ], spawnPos );
				}
			}
		}

		// Gold
		if ( goldDrops != null && goldDrops.Length > 0  )
		{
			for ( int i = 0; i < goldDrops.Length; ++i )
			{
				CreateGoldDropFromAmount( goldDrops[ i ], spawnPos );
			}
		}
	}
    #region ITEM DATA ACCESSORS
    /// <summary>
    /// Tier 0 to 7 selects t1 to t8. Any other tier, including negative values, falls back to the
    /// default gear icons.
    /// </summary>
    public static string GetIconName_Armor( ItemSlot slot, int tier )
    {
        switch ( tier )
        {
            case( 0 ):
                return t1GearRef.GetIconName( slot );
            case( 1 ):
                return t2GearRef.GetIconName( slot );
            case( 2 ):
                return t3GearRef.GetIconName( slot );
            case( 3 ):
                return t4GearRef.GetIconName( slot );
            case( 4 ):
                return t5GearRef.GetIconName( slot );
            case( 5 ):
                return t6GearRef.GetIconName( slot );
            case( 6 ):
                return t7GearRef.GetIconName(slot);
            case( 7 ):
                return t8GearRef.GetIconName(slot);
            default:
                return defaultGearRef.GetIconName( slot );
        }
    }

    /// <summary>
    /// Delegates to the container for the held type. A type without a case returns string.Empty
    /// rather than null.
    /// </summary>
    public static string GetIconName_Weapon( InvHeldEquipmentItem.HeldItemType heldType, int tier )
    {
        switch ( heldType )
        {
            case( InvHeldEquipmentItem.HeldItemType.ONE_HAND_SWORD ):
            {
                return oneHandSwords.GetIconName( tier ); 
            }
            case( InvHeldEquipmentItem.HeldItemType.TWO_HAND_SWORD ):
            {
                return twoHandSwords.GetIconName( tier ); 
            }
            case( InvHeldEquipmentItem.HeldItemType.TWO_HAND_MACE ):
            {
                return twoHandMaces.GetIconName( tier ); 
            }
            case( InvHeldEquipmentItem.HeldItemType.STAFF ):
            {
                return staves.GetIconName( tier ); 
            }
            case( InvHeldEquipmentItem.HeldItemType.WAND ):
            {
                return wands.GetIconName( tier ); 
            }
            case( InvHeldEquipmentItem.HeldItemType.SHIELD ):
            {
                return shields.GetIconName( tier ); 
            }
        }
        return string.Empty;
    }
    #endregion

    

    /// <summary>
    /// Runs once per frame. It first handles a pending consume, then for loot and for gold in turn
    /// gives drop objects to piles in range, ticks the piles already rendered, and returns the
    /// drops of distant piles to the pool. Queued removals are applied only after each foreach has
    /// ended.
    /// </summary>
    public void Tick ( float deltaTime )
    {
        if ( _consumeItems )
        {
            ConsumeLoot_Internal();
            _consumeItems = false;
        }
        #region LOOT DROPS
		// The dictionary can be null before Initialize, and this check skips the whole loot pass
		// in that case.
		if ( _droppedLootDictionary != null && _droppedLootDictionary.Count > 0 )
		{
			// Decide which loot needs to be instantiated, which is not being used and should go into a pool,
			// and which drop should be ticked
			foreach ( KeyValuePair<int, DroppedLootContainer> lootDrop in _droppedLootDictionary )
			{
				if ( lootDrop.Value == null )
				{
					continue;
				}

				// Range is measured from the stored container position, not from a live object, so
				// piles that have no drop object can still be brought back into view.
				// ActorManager.Player must exist whenever any drops do.
				if ( Vector3.Distance( ActorManager.Player.transform.position, lootDrop.Value.position ) <= Constants.LOOT_VISIBLE_RANGE ) // gather all in distance
				{
					if ( ! lootDrop.Value.beingRendered ) //should be rendered, is not rendered
					{
						lootDrop.Value.beingRendered = true; //now we're going to render this since we're close to it and it was not yet
                        // With a block size of 1, an empty pool grows by exactly one drop object
                        // before the Pop below.
                        if ( _instance._lootDropPool.Count < 1 )
                        {
                            _instance.SpawnNewLootDropBlock();
                        }

						BaseDrop drop = _instance._lootDropPool.Pop(); // obtain a loot drop object and render it
						lootDrop.Value.drop = drop;
						if ( drop )
						{
							drop.gameObject.SetActive(true);
							// The dictionary key is passed as the drop's id. RemoveLootDrop later
							// receives that id back through the drop's LootId.
							drop.Initialize( lootDrop.Value.item, lootDrop.Value.position, lootDrop.Value.rotation, lootDrop.Key, false );
						}

					} // end if beingRendered == false
					else if ( lootDrop.Value.drop != null && !lootDrop.Value.drop.needFree && ! lootDrop.Value.controlledByConsume ) // abuse the connection to the actual object
					{
						// Copies the live mesh pose back into the container every tick, so that if
						// the pile leaves range it reappears where it last rested.
						if ( lootDrop.Value.drop.LootMesh != null) // store old data
						{
							lootDrop.Value.position = lootDrop.Value.drop.LootMesh.transform.position;
							lootDrop.Value.rotation = lootDrop.Value.drop.LootMesh.transform.rotation;
						}
						
						// Piles flagged needFree, and piles held by a consume animation, are not
						// ticked here, so nothing competes with the consume routine for their
						// motion.
						lootDrop.Value.drop.Tick(deltaTime);
					}

				} // end handling loot % render
				else // not close to player - either needs to be pulled or is not being rendered and is far away (ignore this last part)
				{
					// Doing this manually because we don't want to dispatch any events or anything.
					// We want to tick the loot drop one last time to make sure that it stays put
					if ( ! lootDrop.Value.controlledByConsume && lootDrop.Value.beingRendered )
					{
						//need to keep this data stored for when we need to move again
						lootDrop.Value.beingRendered = false; //no longer rendered
						// A pile that left range gives its drop object back: its last pose is
						// saved, the drop is killed, pushed to the pool and deactivated, and the
						// container keeps only the data.
						if ( lootDrop.Value.drop != null )
						{
							if ( lootDrop.Value.drop.LootMesh != null) // store old data
							{
								lootDrop.Value.position = lootDrop.Value.drop.LootMesh.transform.position;
								lootDrop.Value.rotation = lootDrop.Value.drop.LootMesh.transform.rotation;
							}

							lootDrop.Value.drop.Kill();
							_lootDropPool.Push( lootDrop.Value.drop );
							lootDrop.Value.drop.gameObject.SetActive(false);
							lootDrop.Value.drop = null;

						} // end drop null check

					} // end pull loot drop check

				} // end pull loot & is not being rendered handling

			} // end foreach loot in dictionary

		} // end _droppedLootDictionary.Count < 1

		// Deal with dead objects
		if ( _lootToClear != null && _lootToClear.Count > 0 )
		{
			// Ids queued during this or earlier frames are removed now, after enumeration.
			// RemoveLootDrop already returned their drop objects, so only the containers remain to
			// drop.
			for ( int i = 0; i < _lootToClear.Count; ++i )
			{
				_droppedLootDictionary.Remove( _lootToClear[ i ] ); 
			}
			_lootToClear.Clear();
		}
        #endregion

        #region GOLD DROPS
		// Gold follows the same render-in-range and pool-when-far pattern as loot, except that
		// gold has no consume lock to check.
		if ( _droppedGoldDictionary != null && _droppedGoldDictionary.Count > 0 )
		{
			// Decide which loot needs to be instantiated, which is not being used and should go into a pool,
			// and which drop should be ticked
			foreach ( KeyValuePair<int, DroppedGoldContainer> goldDrop in _droppedGoldDictionary )
			{
				if ( goldDrop.Value == null )
				{
					continue;
				}

				// Uses the same LOOT_VISIBLE_RANGE as loot, so loot and gold appear and vanish at
				// the same distance.
				if ( Vector3.Distance( ActorManager.Player.transform.position, goldDrop.Value.position ) <= Constants.LOOT_VISIBLE_RANGE )
				{
					if ( ! goldDrop.Value.beingRendered )
					{
						goldDrop.Value.beingRendered = true;

                        if ( _instance._goldDropPool.Count < 1 )
                        {
                            _instance.SpawnNewGoldDropBlock();
                        }
						
						BaseDrop drop = _instance._goldDropPool.Pop();
						goldDrop.Value.drop = drop;
						if ( drop )
						{
							drop.gameObject.SetActive(true);
							drop.Initialize( goldDrop.Value.amount, goldDrop.Value.position, goldDrop.Value.rotation, goldDrop.Key, false );
						}

					} // end if gold was being rendered
					else if ( goldDrop.Value.drop != null && !goldDrop.Value.drop.needFree )
					{
						if ( goldDrop.Value.drop.LootMesh != null)
						{
							goldDrop.Value.position = goldDrop.Value.drop.LootMesh.transform.position;
							goldDrop.Value.rotation = goldDrop.Value.drop.LootMesh.transform.rotation;
						}
						goldDrop.Value.drop.Tick(deltaTime);
					}

				} // end handling gold within distance
				else
				{
					// A gold pile that left range saves its pose, kills its drop and returns it to
					// the pool, as loot does.
					if ( goldDrop.Value.beingRendered )
					{
						goldDrop.Value.beingRendered = false;

						if ( goldDrop.Value.drop.LootMesh != null)
						{
							goldDrop.Value.position = goldDrop.Value.drop.LootMesh.transform.position;
							goldDrop.Value.rotation = goldDrop.Value.drop.LootMesh.transform.rotation;
						}
						goldDrop.Value.drop.Kill();
						_goldDropPool.Push( goldDrop.Value.drop );
						goldDrop.Value.drop.gameObject.SetActive(false);
						goldDrop.Value.drop = null;

					} // end not close gold drop handling

				} // end gold outside tick distance handling

			} // end foreach gold drop in dictionary

		} // end _droppedGoldDictionary check

		// Deal with dead gold objects
		if ( _goldToClear != null && _goldToClear.Count > 0 )
		{
			// As with loot, removal of gold ids is deferred until the gold foreach has finished.
			for ( int i = 0; i < _goldToClear.Count; ++i )
			{
				_droppedGoldDictionary.Remove( _goldToClear[ i ] ); 
			}
			_goldToClear.Clear();
		}
        #endregion

        // BaseDrop.zOffset is a static value, and it is set back to 0 once per Tick after all
        // drops have been handled.
        BaseDrop.zOffset = 0;
    }
    #endregion

    #region PUBLIC OBJECT MANAGEMENT
    /// <summary>
    /// Returns the pile's drop object to the pool at once but only queues the id. Until the next
    /// Tick clears it, the container stays in the dictionary with drop set to null, so Tick's
    /// rendered branch skips it. An unknown id does nothing.
    /// </summary>
    public void RemoveLootDrop ( int id )
    {
        DroppedLootContainer currLootDrop = null;
        _droppedLootDictionary.TryGetValue( id, out currLootDrop );

        if ( currLootDrop != null )
        {
            _lootToClear.Add( id ); // Clear this later, since they are currently being ticked. Clearing as it is ticked will break out.
            if ( currLootDrop.drop != null )
            {
                currLootDrop.drop.Kill();
                _lootDropPool.Push( currLootDrop.drop );
                currLootDrop.drop.gameObject.SetActive(false);
                currLootDrop.drop = null;
            }
        }
    }
    /// <summary>
    /// The gold version of RemoveLootDrop. It pools the drop immediately and queues the id for the
    /// next Tick.
    /// </summary>
    public void RemoveGoldDrop ( int id )
    {
        DroppedGoldContainer currGoldDrop = null;
        _droppedGoldDictionary.TryGetValue( id, out currGoldDrop );
        
        if ( currGoldDrop != null )
        {
            _goldToClear.Add( id ); // Clear this later, since they are currently being ticked. Clearing as it is ticked will break out.
            if ( currGoldDrop.drop != null )
            {
                currGoldDrop.drop.Kill();
                _goldDropPool.Push( currGoldDrop.drop );
                currGoldDrop.drop.gameObject.SetActive(false);
                currGoldDrop.drop = null;
            }
        }
    }

    /// <summary>
    /// Copies the containers into a new array in dictionary enumeration order. Piles queued for
    /// removal are still included until the next Tick applies the queue.
    /// </summary>
    public DroppedLootContainer[] GetLootDropArray()
    {
        DroppedLootContainer[] lootDropArray = new DroppedLootContainer[_droppedLootDictionary.Count];
        int idx = 0;

        foreach ( KeyValuePair < int, DroppedLootContainer > container in _droppedLootDictionary )
        {
            lootDropArray[ idx ] = container.Value;
            idx = idx + 1;
        }

        return lootDropArray;
    }

    /// <summary>
    /// Gold version of GetLootDropArray, with the same snapshot and ordering behaviour.
    /// </summary>
    public DroppedGoldContainer[] GetGoldDropArray()
    {
        DroppedGoldContainer[] goldDropArray = new DroppedGoldContainer[_droppedGoldDictionary.Count];
        int idx = 0;

        foreach ( KeyValuePair < int, DroppedGoldContainer > container in _droppedGoldDictionary )
        {
            goldDropArray[ idx ] = container.Value;
            idx = idx + 1;
        }

        return goldDropArray;
    }

    /// <summary>
    /// Only sets a flag. The merge itself runs at the start of the next Tick through
    /// ConsumeLoot_Internal.
    /// </summary>
    public void ConsumeLoot()
    {
        _consumeItems = true;
    }

    #endregion

    #region TEMPLATE AND OBJECT GENERATION

    #region LOOT DROPS & GOLD DROPS

    // Loot Drops
    private void SpawnNewLootDropBlock ()
    {
        // New drop objects are instantiated at Constants.Instance.deadZone, so they start out of
        // sight until a pile initializes them at its own position.
        for ( int i = 0; i < _lootDropBlockSize; ++i )
        {
            _lootDropPool.Push( ((GameObject)GameObject.Instantiate( _lootDropResource, Constants.Instance.deadZone.position, Quaternion.identity )).GetComponent< LootDrop >() );
        }
    }

    // Gold Drops
    private void SpawnNewGoldDropBlock ()
    {
        // Gold version of SpawnNewLootDropBlock. It pushes GoldDrop components onto the gold pool.
        for ( int i = 0; i < _goldDropBlockSize; ++i )
        {
            _goldDropPool.Push( ((GameObject)GameObject.Instantiate( _goldDropResource, Constants.Instance.deadZone.position, Quaternion.identity )).GetComponent< GoldDrop >() );
        }
    }

    /// <summary>
    /// Mesh pools are keyed by resource path because many items share one mesh prefab. When the
    /// pool for a path is empty or missing, a new instance is created at the dead zone. Otherwise a
    /// pooled mesh is reactivated and reused.
    /// </summary>
    public GameObject GetLootDropMesh( string resourceRef )
    {
        Stack<GameObject> meshPool = null;
        _dropMeshPool.TryGetValue( resourceRef, out meshPool );
        
        if ( meshPool == null || meshPool.Count < 1 )
        {
            return (GameObject)GameObject.Instantiate( ResourceManager.GetResource(resourceRef), Constants.Instance.deadZone.position, Quaternion.identity );

        }

        GameObject mesh = meshPool.Pop();
        mesh.SetActive(true);
        return mesh;
    }

    /// <summary>
    /// Parents the mesh under this manager, parks it at the dead zone and deactivates it, then
    /// pushes it onto the stack for its resource path, creating that stack the first time the path
    /// is seen. A null mesh is ignored.
    /// </summary>
    public void AddLootDropMeshToPool( string resourceRef, GameObject lootMesh )
    {
        if( lootMesh != null )
        {

            lootMesh.transform.parent = this.transform;
            lootMesh.transform.position = Constants.Instance.deadZone.position;
            lootMesh.SetActive(false);

            Stack<GameObject> meshPool = null;
            _dropMeshPool.TryGetValue( resourceRef, out meshPool );
            if ( meshPool != null )
            {
                meshPool.Push( lootMesh );
            }
            else
            {
                meshPool = new Stack<GameObject>();
                meshPool.Push( lootMesh );
                _dropMeshPool.Add( resourceRef, meshPool );
            }
        }
    }

    /// <summary>
    /// Stores the container under the current _lootId and then advances the counter. Callers
    /// initialize the drop with the value the counter has before this call, so the drop's id and
    /// its dictionary key match.
    /// </summary>
    public static void AddLootDrop ( DroppedLootContainer dropped )
    {
        _instance._droppedLootDictionary.Add( _instance._lootId, dropped );
        _instance._lootId++;
    }

    /// <summary>
    /// Stores the gold container under the current shared id counter and then advances it.
    /// CreateGoldDropFromAmount passes the same pre-call value to the drop's Initialize.
    /// </summary>
    public static void AddGoldDrop ( DroppedGoldContainer dropped )
    {
        _instance._droppedGoldDictionary.Add( _instance._lootId, dropped );
        _instance._lootId++;
    }

    // Helper functions
    // Will return up to three random items
    private static InvBaseItem[] RollForLoot ( LootSpawner spawner, int lootSpawnerLevel )
    {
        // The number of items comes from the spawner's count table. Zero items returns null
        // instead of an empty array.
        int numItemsToMake = RollForNumberOfItems( spawner );
        if ( numItemsToMake > 0 )
        {
            InvBaseItem[] itemDropped = new InvBaseItem[ numItemsToMake ];
            for ( int i = 0; i < numItemsToMake; ++i )
            {
                // Each item rolls its own type, so one drop can mix armour, gems, glyphs and held
                // items.
                ItemType itemType = RollForItemType( spawner );
                switch ( itemType )
                {
                    case ( ItemType.Gem ):
                        itemDropped[ i ] = RollNewGem( spawner, lootSpawnerLevel );
                        break;
                    case ( ItemType.Glyph ):
                        // A glyph item carries only a random Glyph value and a fixed placeholder
                        // name. It has no quality roll and no affixes.
                        itemDropped[ i ] = new InvGlyph();
                        ((InvGlyph)itemDropped[ i ]).glyph = RollForGlyph();
                        itemDropped[i].name = "Temp Glyph Name";
                        break;
                    case ( ItemType.HeldItem ):
                        itemDropped[ i ] = RollNewHeldItem( spawner, lootSpawnerLevel );
                        break;
                    case ( ItemType.Armor ):
                        itemDropped[ i ] = RollNewArmorItem( spawner, lootSpawnerLevel );
                        break;
                    default:
                        break;
                }
            }
            return itemDropped;
        }
        return null;
    }

    // Will generate up to three random items
    private static uint[] RollForGold ( LootSpawner spawner, int lootSpawnerLevel )
    {
        // Weight index n means n gold piles, from 0 to 8. Index 0 starts at 1, so a spawner
        // without a case, such as None, always rolls zero piles. For NormalEnemy the weights 0.5,
        // 0.4 and 0.1 cover zero, one and two piles.
        float[] fuzzyInput = new float[9];
        fuzzyInput[0] = 1;
        switch (spawner)
        {
            case(LootSpawner.NormalEnemy):
                    fuzzyInput[0] = 0.5f;
                    fuzzyInput[1] = 0.4f;
                    fuzzyInput[2] = 0.1f;
                    break;

            case (LootSpawner.EliteEnemy):
                    fuzzyInput[0] = 0f;
                    fuzzyInput[2] = 0.15f;
                    fuzzyInput[3] = 0.35f;
                    fuzzyInput[4] = 0.3f;
                    fuzzyInput[5] = 0.15f;
                    fuzzyInput[6] = 0.05f;
                    break;

            case (LootSpawner.BossEnemy):
                    fuzzyInput[0] = 0f;
                    fuzzyInput[5] = 0.35f;
                    fuzzyInput[6] = 0.45f;
                    fuzzyInput[7] = 0.15f;
                    fuzzyInput[8] = 0.05f;
                    break;

            case (LootSpawner.TreasureChest):
                    fuzzyInput[0] = 0f;
                    fuzzyInput[1] = 0f;
                    fuzzyInput[2] = 0.3f;
                    fuzzyInput[3] = 0.5f;
                    fuzzyInput[4] = 0.15f;
                    fuzzyInput[5] = 0.05f;
                    break;

            case (LootSpawner.BreakableObject):
                    fuzzyInput[0] = 0.7f;
                    fuzzyInput[1] = 0.3f;
                    break;
        }
        // The chosen state index is used directly as the number of gold piles to create.
        int maxAmountToCreate = FuzzyLogic.ChooseState( fuzzyInput.Length, fuzzyInput, true );

        if ( maxAmountToCreate > 0 )
        {
            uint[] goldAmounts = new uint[maxAmountToCreate];
            for ( int i = 0; i < maxAmountToCreate; ++i )
            {
                if ( spawner != LootSpawner.BreakableObject )
                {
                    // Random.Range with int arguments excludes its maximum. At level 10 a normal
                    // pile is therefore 10 to 49 gold, and a breakable pile is 20 to 69.
                    goldAmounts[ i ] = (uint)UnityEngine.Random.Range( lootSpawnerLevel, lootSpawnerLevel * 5 );
                }
                else
                {
                    goldAmounts[i] = (uint)UnityEngine.Random.Range(lootSpawnerLevel * 2, lootSpawnerLevel * 7);
                }

                // GoldBonus is read as a percentage and the added part is truncated by the uint
                // cast. A 30-gold pile with a GoldBonus of 20 becomes 30 + 6 = 36.
                goldAmounts[ i ] += (uint) ((float)goldAmounts[ i ] * (ActorManager.Player.PlayerStats.GoldBonus / 100f));
            }
            return goldAmounts;
        }

        return null;
    }

    // Does not return a gold drop - blocks need to be instantiated first
    private static DroppedLootContainer CreateLootDropFromItem( InvBaseItem item, Vector3 spawnPos )
    {
        // Takes a drop object from the pool, creates a rendered container at spawnPos, registers
        // it and updates the map drop statistics by quality. A null item returns null.
        if ( item == null )
        {
            return null;
        }

        // With a block size of 1, this guarantees the Pop below has exactly one object available
        // when the pool was empty.
        if ( _instance._lootDropPool.Count < 1 ) // Need a block instantiated
        {
            _instance.SpawnNewLootDropBlock();
        }
        
        BaseDrop drop = _instance._lootDropPool.Pop();
        if ( drop != null )
        {
            drop.gameObject.SetActive(true);

            // The container starts with beingRendered set, so Tick treats the pile as already on
            // screen and does not pop a second drop for it.
            DroppedLootContainer newItem = new DroppedLootContainer{ drop = drop, beingRendered = true, item = item, position = spawnPos, rotation = Quaternion.identity };
            if ( newItem != null )
            {
                // The drop is initialized with the current _lootId before AddLootDrop stores the
                // container under that same value, which lets RemoveLootDrop find it later through
                // drop.LootId.
                newItem.drop.Initialize( newItem.item, newItem.position, newItem.rotation, _instance._lootId, true );
                // Add dropped loot to the dictionary
                AddLootDrop( newItem );
                _instance._lootId ++;

                // The map data container can be null. In that case only the player's rare and epic
                // lifetime counters below are still updated.
                BaseMapData.MapDataContainer mapContainer = GameManager.GetCurrentMapDataContainer();
                // Append to any relevant achievement data containers/drop stats
                switch( item.quality )
                {
                    case ( LootManager.ItemQuality.Common ):
                    {
                        if(mapContainer != null) { mapContainer.commonDrops++; }
                        break;
                    }
                    case ( LootManager.ItemQuality.Magic ):
                    {
                        if(mapContainer != null) { mapContainer.magicDrops++; }
                        break;
                    }
                    case ( LootManager.ItemQuality.Rare ):
                    {
                        if(mapContainer != null) { mapContainer.rareDrops++; }
                        ActorManager.Player.PlayerStats.TotalRareItemsDropped++;
                        break;
                    }
                    case ( LootManager.ItemQuality.Epic ):
                    {
                        if(mapContainer != null) { mapContainer.epicDrops++; }
                        ActorManager.Player.PlayerStats.TotalEpicItemsDropped++;
                        break;
                    }
                    case ( LootManager.ItemQuality.Legendary ):
                    {
                        if(mapContainer != null) { mapContainer.LegendaryDrops++; }
                        break;
                    }
                }

                return newItem;
            }
        }
        return null;
    }

    // Will return a gold drop, but blocks need to be instantiated first
    private static DroppedGoldContainer CreateGoldDropFromAmount( uint amount, Vector3 spawnPos )
    {
        // Same flow as CreateLootDropFromItem but for a gold amount. Gold drops are not recorded
        // by quality, only added to the map's goldDropped total.
        if ( _instance._goldDropPool.Count < 1 ) // Need a block instantiated
        {
            _instance.SpawnNewGoldDropBlock();
        }
        
        BaseDrop drop = _instance._goldDropPool.Pop();
        if ( drop != null )
        {
            drop.gameObject.SetActive(true);
            
            DroppedGoldContainer newGoldDrop = new DroppedGoldContainer{ drop = drop, beingRendered = true, amount = amount, position = spawnPos, rotation = Quaternion.identity };
            // The id passed here is the counter value that AddGoldDrop uses as the key in the next
            // statement, so the drop and its entry agree.
            newGoldDrop.drop.Initialize( newGoldDrop.amount, newGoldDrop.position, newGoldDrop.rotation, _instance._lootId, true );
            // Add dropped loot to the dictionary
            AddGoldDrop( newGoldDrop );
            _instance._lootId ++;

            BaseMapData.MapDataContainer mapContainer = GameManager.GetCurrentMapDataContainer();
            // The uint amount is cast to int before it is added to the map's running total.
            if(mapContainer != null) { mapContainer.goldDropped += (int) amount; }

            return newGoldDrop;
        }

        return null;
    }

    // Private support functions
    private static int RollForNumberOfItems ( LootSpawner spawner )
    {
        // Weight index n means n items, from 0 to 8. A spawner without a case keeps weight 1 on
        // index 0 and always drops nothing.
        float[] fuzzyInput = new float[9];
        fuzzyInput[0] = 1;
        for ( int i = 1; i < 9; ++i )
        {
            fuzzyInput[i] = 0;
        }

        switch ( spawner )
        {
            // A normal enemy drops no item 80% of the time by weight, one item 19% and two items
            // 1%.
            case ( LootSpawner.NormalEnemy ):
                    fuzzyInput[0] = 0.8f;
                    fuzzyInput[1] = 0.19f;
                    fuzzyInput[2] = 0.01f;
                    break;

            case ( LootSpawner.EliteEnemy ):
                    fuzzyInput[0] = 0f;
                    fuzzyInput[1] = 0.4f;
                    fuzzyInput[2] = 0.5f;
                    fuzzyInput[3] = 0.1f;
                    break;

            // A boss never drops fewer than three items, because indices 0 to 2 have zero weight.
            // The upper tail reaches eight items at weight 0.01.
            case ( LootSpawner.BossEnemy ):
                    fuzzyInput[0] = 0f;
                    fuzzyInput[1] = 0f;
                    fuzzyInput[2] = 0f;
                    fuzzyInput[3] = 0.35f;
                    fuzzyInput[4] = 0.3f;
                    fuzzyInput[5] = 0.2f;
                    fuzzyInput[6] = 0.1f;
                    fuzzyInput[7] = 0.04f;
                    fuzzyInput[8] = 0.01f;
                    break;

            case ( LootSpawner.TreasureChest ):
                    fuzzyInput[0] = 0f;
                    fuzzyInput[1] = 0.5f;
                    fuzzyInput[2] = 0.4f;
                    fuzzyInput[3] = 0.1f;
                    break;

            case ( LootSpawner.BreakableObject ):
                    fuzzyInput[0] = 0.97f;
                    fuzzyInput[1] = 0.03f;
                    break;
        }
        // The returned state index is used as the number of items, which RollForLoot uses to size
        // its array.
        return FuzzyLogic.ChooseState( fuzzyInput.Length, fuzzyInput, true );
    }

    private static ItemType RollForItemType( LootSpawner spawner )
    {
        // Weight index n is cast to ItemType, so index 0 is Armor, 1 Gem, 2 Glyph and 3 HeldItem.
        // For a spawner without a case, all four weights stay 0.
        float[] fuzzyInput = new float[4];
        switch ( spawner )
        {
            case ( LootSpawner.NormalEnemy ):
                    fuzzyInput[0] = 0.2f; // armor
                    fuzzyInput[1] = 0.6f; // held item
                    fuzzyInput[2] = 0f; // gem
                    fuzzyInput[3] = 0.2f;
                    break;

            case ( LootSpawner.EliteEnemy ):
                    fuzzyInput[0] = 0.25f; // armor
                    fuzzyInput[1] = 0.5f; // held item
                    fuzzyInput[2] = 0f; // gem
                    fuzzyInput[3] = 0.25f;
                    break;

            case ( LootSpawner.BossEnemy ):
                    fuzzyInput[0] = 0.3f; // armor
                    fuzzyInput[1] = 0.4f; // held item
                    fuzzyInput[2] = 0f; // gem
                    fuzzyInput[3] = 0.3f;
                    break;

            case ( LootSpawner.TreasureChest ):
                    fuzzyInput[0] = 0.5f; // armor
                    fuzzyInput[1] = 0.25f; // held item
                    fuzzyInput[2] = 0f; // gem
                    fuzzyInput[3] = 0.25f;
                    break;

            case ( LootSpawner.BreakableObject ):
                    fuzzyInput[0] = 0.8f; // armor
                    fuzzyInput[1] = 0.1f; // held item
                    fuzzyInput[2] = 0f; // gem
                    fuzzyInput[3] = 0.1f;
                    break;
        }
        // The cast relies on the ItemType order Armor, Gem, Glyph, HeldItem from value 0 upward.
        return (ItemType) FuzzyLogic.ChooseState( fuzzyInput.Length, fuzzyInput, true );
    }

    /// <summary>
    /// Unlike the other quality rolls, this casts the index without subtracting 1: index 0 is Magic
    /// (weight 0), 1 Rare, 2 Epic and 3 Legendary, so Common can never result.
    /// </summary>
    public static ItemQuality RollForQuality_Random_NoCommonOrMagic()
    {
        float[] fuzzyInput = new float[4];
        fuzzyInput[0] = 0f; // magic
        fuzzyInput[1] = 0.2f; // rare
        fuzzyInput[2] = 0.5f; // epic
        fuzzyInput[3] = 0.3f; // legendary
        return (ItemQuality) FuzzyLogic.ChooseState( fuzzyInput.Length, fuzzyInput, true );
    }

    /// <summary>
    /// Weight index n corresponds to ItemQuality n - 1, from Common to Legendary. Index 0 starts at
    /// 1, so item types or spawners without a case, such as Glyph, always come out Common. None of
    /// these tables gives legendary any weight.
    /// </summary>
    private static ItemQuality RollForQuality( LootSpawner spawner, ItemType typeOfItem )
    {
        float[] fuzzyInput = new float[5];
        fuzzyInput[0] = 1;
        for ( int i = 1; i < 5; ++i )
        {
            fuzzyInput[i] = 0;
        }

        // Armour and held items share one table per spawner. RollForQuality(spawner, slot) also
        // routes enemy drops here.
        if ( typeOfItem == ItemType.Armor || typeOfItem == ItemType.HeldItem )
        {
            switch ( spawner )
            {
                case ( LootSpawner.NormalEnemy ):
                        fuzzyInput[0] = 0.75f; // none
                        fuzzyInput[1] = 0.2f; // magic
                        fuzzyInput[2] = 0.02f; // rare
                        fuzzyInput[3] = 0.004f; // epic
                        fuzzyInput[4] = 0f; // legendary
                        break;

                case ( LootSpawner.EliteEnemy ):
                        fuzzyInput[0] = 0.1f; // none
                        fuzzyInput[1] = 0.55f; // magic
                        fuzzyInput[2] = 0.3f; // rare
                        fuzzyInput[3] = 0.05f; // epic
                        fuzzyInput[4] = 0f; // legendary
                        break;

                case ( LootSpawner.BossEnemy ):
                        fuzzyInput[0] = 0.1f; // none
                        fuzzyInput[1] = 0.22f; // magic
                        fuzzyInput[2] = 0.5f; // rare
                        fuzzyInput[3] = 0.18f; // epic
                        fuzzyInput[4] = 0f; // legendary
                        break;

                case ( LootSpawner.TreasureChest ):
                        fuzzyInput[0] = 0.35f; // none
                        fuzzyInput[1] = 0.5f; // magic
                        fuzzyInput[2] = 0.125f; // rare
                        fuzzyInput[3] = 0.022f; // epic
                        fuzzyInput[4] = 0f; // legendary
                        break;

                case ( LootSpawner.BreakableObject ):
                        fuzzyInput[0] = 0.695f; // none
                        fuzzyInput[1] = 0.2f; // magic
                        fuzzyInput[2] = 0.075f; // rare
                        fuzzyInput[3] = 0.03f; // epic
                        fuzzyInput[4] = 0f; // legendary
                        break;
            }
        }
        else if ( typeOfItem == ItemType.Gem )
        {
            switch ( spawner )
            {
                case ( LootSpawner.NormalEnemy ):
                        fuzzyInput[0] = 0.7f; // none
                        fuzzyInput[1] = 0.26f; // magic
                        fuzzyInput[2] = 0.03f; // rare
                        fuzzyInput[3] = 0.01f; // epic
                        fuzzyInput[4] = 0f; // legendary
                        break;

                case ( LootSpawner.EliteEnemy ):
                        fuzzyInput[0] = 0.34f; // none
                        fuzzyInput[1] = 0.46f; // magic
                        fuzzyInput[2] = 0.17f; // rare
                        fuzzyInput[3] = 0.03f; // epic
                        fuzzyInput[4] = 0f; // legendary
                        break;

                case ( LootSpawner.BossEnemy ):
                        fuzzyInput[0] = 0.1f; // none
                        fuzzyInput[1] = 0.4f; // magic
                        fuzzyInput[2] = 0.3f; // rare
                        fuzzyInput[3] = 0.2f; // epic
                        fuzzyInput[4] = 0f; // legendary
                        break;

                case ( LootSpawner.TreasureChest ):

                case ( LootSpawner.BreakableObject ):
                        // The empty TreasureChest case falls through to this one. Both hand over
                        // to the slot-based overload with ItemSlot.None, which uses that
                        // overload's chest or breakable table, where legendary weight stays 0
                        // because the slot is neither Neck nor Ring.
                        return RollForQuality( spawner, ItemSlot.None );
            }
        }
        // Shifts the state index down by one to match ItemQuality. For example, state 2 becomes 1
        // (Rare) and state 0 becomes -1 (Common).
        return (ItemQuality) ( FuzzyLogic.ChooseState( fuzzyInput.Length, fuzzyInput, true ) - 1 );
    }

    /// <summary>
    /// Enemy spawners are handed back to the ItemType-based table, with HeldItem for the HeldItem
    /// slot and Armor for every other slot. Chests and breakables use their own tables here, and
    /// only neck and ring slots get a small legendary weight.
    /// </summary>
    private static ItemQuality RollForQuality( LootSpawner spawner, ItemSlot slot )
    {
        float[] fuzzyInput = new float[5];
        fuzzyInput[0] = 1;
        for ( int i = 1; i < 5; ++i )
        {
            fuzzyInput[i] = 0f;
        }

        switch ( spawner )
        {
            case ( LootSpawner.NormalEnemy ):
            case ( LootSpawner.EliteEnemy ):
            case ( LootSpawner.BossEnemy ):
                if ( slot == ItemSlot.HeldItem )
                {
                    return RollForQuality( spawner, ItemType.HeldItem );
                }
                else
                {
                    return RollForQuality( spawner, ItemType.Armor );
                }

            case ( LootSpawner.TreasureChest ):
                    fuzzyInput[0] = 0.35f; // none
                    fuzzyInput[1] = 0.5f; // magic
                    fuzzyInput[2] = 0.125f; // rare
                    fuzzyInput[3] = 0.022f; // epic
                    // Only amulets and rings from a chest can become legendary, with weight
                    // 0.0003. Other slots keep legendary at 0.
                    if ( slot == ItemSlot.Neck || slot == ItemSlot.Ring )
                    {
                        fuzzyInput[4] = 0.0003f; // legendary
                    }
                    break;

            case ( LootSpawner.BreakableObject ):
                    fuzzyInput[0] = 0.695f; // none
                    fuzzyInput[1] = 0.2f; // magic
                    fuzzyInput[2] = 0.075f; // rare
                    fuzzyInput[3] = 0.03f; // epic
                    if ( slot == ItemSlot.Neck || slot == ItemSlot.Ring )
                    {
                        fuzzyInput[4] = 0.02f; // legendary
                    }
                    break;
        }
        return (ItemQuality) ( FuzzyLogic.ChooseState( fuzzyInput.Length, fuzzyInput, true ) - 1 );
    }

    /// <summary>
    /// Used only by the consume path. The summed value selects a band whose weight peaks at the
    /// matching quality, highestQuality then removes the qualities below it, and canRollLegendary
    /// can remove Legendary.
    /// </summary>
    private static ItemQuality RollForQuality( int consumeValue, bool canRollLegendary, ItemQuality highestQuality )
    {
        float[] fuzzyInput = new float[5];
        fuzzyInput[0] = 1;
        for ( int i = 1; i < 5; ++i )
        {
            fuzzyInput[i] = 0f;
        }

        // The bands are checked from the highest threshold down. A value of 22 fails the 90 and 45
        // checks and lands in the rare band, where Rare has weight 1 and its neighbours 0.1.
        if ( consumeValue >= CONSUME_LEGENDARY_VALUE )
        {
            fuzzyInput[0] = 0.0001f; // none
            fuzzyInput[1] = 0.001f; // magic
            fuzzyInput[2] = 0.01f; // rare
            fuzzyInput[3] = 0.1f; // epic
            fuzzyInput[4] = 1f; // legendary
        }
        else if ( consumeValue >= CONSUME_EPIC_VALUE )
        {
            fuzzyInput[0] = 0.001f; // none
            fuzzyInput[1] = 0.01f; // magic
            fuzzyInput[2] = 0.1f; // rare
            fuzzyInput[3] = 1f; // epic
            fuzzyInput[4] = 0.2f; // legendary
        }
        else if ( consumeValue >= CONSUME_RARE_VALUE )
        {
            fuzzyInput[0] = 0.01f; // none
            fuzzyInput[1] = 0.1f; // magic
            fuzzyInput[2] = 1f; // rare
            fuzzyInput[3] = 0.1f; // epic
            fuzzyInput[4] = 0.01f; // legendary
        }
        else if ( consumeValue >= CONSUME_MAGIC_VALUE )
        {
            fuzzyInput[0] = 0.1f; // none
            fuzzyInput[1] = 1f; // magic
            fuzzyInput[2] = 0.1f; // rare
            fuzzyInput[3] = 0.02f; // epic
            fuzzyInput[4] = 0.002f; // legendary
        }
        else
        {
            fuzzyInput[0] = 1f; // none
            fuzzyInput[1] = 0.1f; // magic
            fuzzyInput[2] = 0.01f; // rare
            fuzzyInput[3] = 0.001f; // epic
            fuzzyInput[4] = 0.0001f; // legendary
        }

        // The result is never below the best quality that was consumed. With highestQuality Rare,
        // Common and Magic weights are zeroed, so the rare band leaves Rare 1, Epic 0.1 and
        // Legendary 0.01. Common and Legendary inputs leave the weights unchanged.
        switch (highestQuality)
        {
            case ItemQuality.Magic:
                fuzzyInput[0] = 0f;
                break;
            case ItemQuality.Rare:
                fuzzyInput[0] = 0f;
                fuzzyInput[1] = 0f;
                break;
            case ItemQuality.Epic:
                fuzzyInput[0] = 0f;
                fuzzyInput[1] = 0f;
                fuzzyInput[2] = 0f;
                break;
        }

        // When set to false this removes the legendary outcome entirely. Every call in this
        // document passes true.
        if (!canRollLegendary)
        {
            fuzzyInput[4] = 0f;
        }

        return (ItemQuality) ( FuzzyLogic.ChooseState( fuzzyInput.Length, fuzzyInput, true ) - 1 );
    }
    #endregion

    #region GEM GENERATION
    // Does not add to dropped loot dictionary, as it needs to be scaled first.
    private static InvGem RollNewGem ( LootSpawner spawner, int lootSpawnerLevel )
    {
        // Rolls quality from the spawner's gem table and leaves the socket type to be rolled
        // inside RollNewGem.
        return RollNewGem( lootSpawnerLevel, RollForQuality( spawner, ItemType.Gem ), SocketType.None );
    }

    private static InvGem RollNewGem_Consume( int consumeValue, ItemQuality highestQuality )
    {
        // Picks a level near the player's current level (offsets of -2 to +2 passed to
        // NGUITools.RandomRange), clamped to the enemy level range from Constants.
        int level = Mathf.Clamp( NGUITools.RandomRange( ActorManager.Player.Stats.CurrentLevel - 2, ActorManager.Player.Stats.CurrentLevel + 2 ), Constants.GetEnemyMinLevel(), Constants.GetEnemyMaxLevel() );
        
        return RollNewGem( level, RollForQuality( consumeValue, true, highestQuality ), SocketType.None );
    }

    /// <summary>
    /// Builds a gem from its level and quality. Legendary gems become prismatic with a Prismatic
    /// socket, and other gems roll a socket type unless one is passed in. The gem then gets an
    /// icon, affixes from its socket and a generated name.
    /// </summary>
    public static InvGem RollNewGem ( int itemLevel, ItemQuality quality, SocketType socketType = SocketType.None )
    {
        InvGem newGem = new InvGem();
        newGem.itemLevel = itemLevel;
        newGem.quality = quality;
        // Quality alone decides whether a gem is prismatic, so only Legendary gems are prismatic.
        if ( newGem.quality == ItemQuality.Legendary ) //less chance to roll for
        {
            newGem.isPrismatic = true;
        }
        else
        {
            newGem.isPrismatic = false;
        }
        
        // An explicit socket type overrides the roll even for a prismatic gem, while isPrismatic
        // stays as set above.
        if ( socketType == SocketType.None )
        {
            if ( newGem.isPrismatic ) // Looks the same as a 'None' socket type, so just set it myself
            {
                newGem.socketType = SocketType.Prismatic;
            }
            else
            {
                newGem.socketType = RollForSocketType();
            }
        }
        else
        {
            newGem.socketType = socketType;
        }
        
        newGem.attachment = null; // Doesn't exist; gems are looked with mesh filter / renderer combo
        
        // The icon index is quality + 1: Common uses 0, which gives "01", Magic uses 1, which
        // gives "02". A socket type with no case leaves iconName unset.
        switch ( newGem.socketType )
        {
            case ( SocketType.Stat ):
                newGem.iconName = statGems.GetIconName( (int)newGem.quality + 1 );
                break;
            case ( SocketType.Offensive ):
                newGem.iconName = offensiveGems.GetIconName( (int)newGem.quality + 1 );
                break;
            case ( SocketType.Defensive ):
                newGem.iconName = defensiveGems.GetIconName( (int) newGem.quality + 1 );
                break;
            case ( SocketType.Prismatic ):
                newGem.iconName = "icon_gem_prismatic";
                break;
        }

        // The affix count follows quality, from 1 for Common up to 5 for Legendary.
        int numAffixes = RollForAffixNumber( newGem.quality );
        
        for ( int j = 0; j < numAffixes; ++j )
        {
            AffixType affixType = AffixType.None;
            int rolledAmount = 0;
            
            // A normal gem draws every affix from its socket's family. A prismatic gem picks a
            // random family for each affix, and RollForAffixAmount(affixType, ...) recovers the
            // family from the affix's numeric range.
            if ( !newGem.isPrismatic )
            {
                affixType = RollForAffixType( newGem.socketType );
                rolledAmount = Mathf.RoundToInt( RollForAffixAmount( newGem.socketType, affixType, newGem.quality, newGem.itemLevel ) );
            }
            else
            {
                //prismatic
                affixType = RollForAffixType();
                rolledAmount = Mathf.RoundToInt( RollForAffixAmount( affixType, newGem.quality, newGem.itemLevel ) );
            }
            
            newGem.AddAffix( affixType, rolledAmount );
        }
        
        // The name is built last because GenerateName reads the gem's affixes and socket type.
        newGem.name = GenerateName( newGem, newGem.itemLevel );
        
        return newGem;
    }

    /// <summary>
    /// Index 0 is Stat, 1 Offensive and 2 Defensive, following the SocketType order.
    /// </summary>
    private static SocketType RollForSocketType()
    {
        float[] fuzzyInput = new float[3];
        fuzzyInput[0] = 0.38f; // stat
        fuzzyInput[1] = 0.32f; // offensive
        fuzzyInput[2] = 0.32f; // defensive
        return (SocketType) FuzzyLogic.ChooseState( fuzzyInput.Length, fuzzyInput, true );
    }
    #endregion



    #region AFFIX HELPERS
    /// <summary>
    /// Builds the range an affix could have rolled at this level and quality, then passes the
    /// rolled amount and that range to FuzzyLogic.IsItMax. The quality scale here is 1, 1.2, 1.35,
    /// 1.5 or 2 from Common to Legendary. An affix without a case leaves min and max at 0.
    /// </summary>
    public static float GetNormalizedAffixValue( AffixType affix, float rolledAmount, int itemLevel, ItemQuality itemQuality )
    {
        float min = 0;
        float max = 0;
        float ilvl = itemLevel;
        float qualityScale = 1f;
        switch (itemQuality)
        {
            case ItemQuality.Magic:
                qualityScale = 1.2f;
                break;
            case ItemQuality.Rare:
                qualityScale = 1.35f;
                break;
            case ItemQuality.Epic:
                qualityScale = 1.5f;
                break;
            case ItemQuality.Legendary:
                qualityScale = 2;
                break;
        }

        switch ( affix )
        {
            case( AffixType.Strength ):
            case( AffixType.Dexterity ):
            case( AffixType.Intelligence ):
                // At item level 1, 1 to the power 1.12 is 1, so a Magic Strength range is (1 + 1)
                // * 1.2 = 2.4 up to (6 + 1) * 1.2 = 8.4.
                min = (1 + Mathf.Pow( ilvl, 1.12f ) ) * qualityScale;
                max = (6 + Mathf.Pow( ilvl, 1.12f ) ) * qualityScale;
                break;
            case( AffixType.Vitality ):
                min = (1 + Mathf.Pow( ilvl, 1.12f ) ) * qualityScale;
                max = (3 + Mathf.Pow( ilvl, 1.12f ) ) * qualityScale;
                break;
            case AffixType.HasteRating:
                min = (1 + Mathf.Pow(ilvl, 1.45f)) * qualityScale * 2f;
                max = (10 + Mathf.Pow(ilvl, 1.47f)) * qualityScale * 2f;
            break;
            case AffixType.Life_Steal:
                min = 1f;
                max = 3f;
                break;
            case AffixType.Energy:
                min = 1;
                max = 5;
                break;
            case AffixType.CritRating:
                min = (1 + Mathf.Pow(ilvl, 1.25f)) * qualityScale * 2f ;
                max = (10 + Mathf.Pow(ilvl, 1.27f)) * qualityScale * 2f ;
                break;
            case AffixType.CritDamage:
                min = (0 + Mathf.Pow(ilvl, 0.87f)) * qualityScale;
                max = (1 + Mathf.Pow(ilvl, 0.88f)) * qualityScale;
                break;
            case AffixType.Energy_On_Hit:
                min = 0;
                max = 1;
                break;
            case AffixType.Increased_Dmg_Vs_Elites:
                min = 1 * qualityScale;
                max = 5 * qualityScale;
                break;
            case AffixType.Slow:
            case AffixType.Stun:
                min = 0;
                max = ( 1 + 0.25f * itemLevel ) * qualityScale;
                break;
            case AffixType.Armor_Penetration_Rating:
                min = (1 + Mathf.Pow(ilvl, 1.45f)) * qualityScale*2f;
                max = ( 10 + Mathf.Pow(ilvl, 1.47f) )*qualityScale*2f;
                break;
            case AffixType.Minimum_Damage:
            case AffixType.Maximum_Damage:
                min = (1 + Mathf.Pow( ilvl, 1.3f ) ) * qualityScale;
                max = (10 + Mathf.Pow( ilvl, 1.35f ) ) * qualityScale;
                break;
            case AffixType.Physical_Damage:
            case AffixType.Magic_Damage:
                min = (0 + Mathf.Pow( ilvl, 0.87f ) ) * qualityScale;
                max = (1 + Mathf.Pow( ilvl, 0.88f ) ) * qualityScale;
                break;
            case AffixType.Armor:
                min = (1 + Mathf.Pow( ilvl, 1.38f ) ) * qualityScale;
                max = (10 + Mathf.Pow( ilvl, 1.42f ) ) * qualityScale;
                break;
            case AffixType.Dodge_Rating:
                min = (1 + Mathf.Pow(ilvl, 1.21f)) * qualityScale * 2f;
                max = (10 + Mathf.Pow(ilvl, 1.22f)) * qualityScale * 2f;
                break;
            case AffixType.Damage_Reflection:
                min = (0 + Mathf.Pow( ilvl, 0.87f ) ) * qualityScale;
                max = (1 + Mathf.Pow( ilvl, 0.88f ) ) * qualityScale;
                break;
            case AffixType.HP:
                min = (9 + Mathf.Pow(ilvl, 1.28f)) * qualityScale * 2f;
                max = (19 + Mathf.Pow(ilvl, 1.42f)) * qualityScale * 2f;
            break;
            case AffixType.Increased_Potion_Effectiveness:
                min = (0 + Mathf.Pow( ilvl, 0.87f ) ) * qualityScale;
                max = (1 + Mathf.Pow( ilvl, 0.88f ) ) * qualityScale;
                break;
            case AffixType.Reduced_Duration_Of_Mvmt_Impairs:
                min = 1;
                max = 3;
                break;
            
            case AffixType.Increased_Armor_Vs_Elites:
            case AffixType.Increased_Dmg_Reduction_Vs_Physical:
            case AffixType.Increased_Dmg_Reduction_Vs_Magic:
                min = 1 * qualityScale;
                max = 5 * qualityScale;
                break;
            case AffixType.Gold_Bonus:
            case AffixType.XP_Bonus:
                min = (0 + Mathf.Pow( ilvl, 0.87f ) ) * qualityScale;
                max = (1 + Mathf.Pow( ilvl, 0.88f ) ) * qualityScale;
                break;
        }
        // The final false argument to IsItMax is passed unchanged in every normalisation helper
        // here.
        return FuzzyLogic.IsItMax(rolledAmount, min, max, false);
    }

    /// <summary>
    /// Compares an attacks-per-second value with 1.6 to 2 for one-handed weapons and 0.9 to 1.3 for
    /// two-handed weapons.
    /// </summary>
    public static float GetNormalizedWeaponSpeedValue( float weaponSpeed, bool twoHanded )
    {
        float min;
        float max;
        if ( !twoHanded )
        {
            min = 1.6f; // Attacks Per Second
            max = 2f; // Attacks Per Second
        }
        else
        {
            min = 0.9f; // Attacks Per Second
            max = 1.3f; // Attacks Per Second
        }

        return FuzzyLogic.IsItMax( weaponSpeed, min, max, false );
    }

    /// <summary>
    /// Rates the rolled minimum and maximum damage separately, each against a quality- and
    /// level-scaled range that is doubled by 2.1 for two-handers and divided by attack speed. It
    /// then rates the sum of the two ratings against 0 to 2.
    /// </summary>
    public static float GetNormalizedWeaponDamage( float rolledMin, float rolledMax, float attackSpeed, int itemLevel, ItemQuality itemQuality, bool twoHanded )
    {
        float qualityScale = 1f;
        switch ( itemQuality )
        {
            case ItemQuality.Magic:
                qualityScale = 1.25f;
                break;
            case ItemQuality.Rare:
                qualityScale = 1.5f;
                break;
            case ItemQuality.Epic:
                qualityScale = 1.75f;
                break;
            case ItemQuality.Legendary:
                qualityScale = 2.35f;
                break;
        }

        float ilvl = itemLevel;
        float min = (31 + Mathf.Pow( ilvl, 1.55f ) ) * qualityScale;
        float max = (39 + Mathf.Pow( ilvl, 1.565f ) ) * qualityScale;
        if ( twoHanded )
        {
            min *= 2.1f;
            max *= 2.1f;
        }

        // Dividing by attack speed matches RollWeaponDmg, which divides its rolls the same way.
        // For example, at level 1, Common, one-handed and 2 attacks per second, the minimum-damage
        // range becomes 16 to 20.
        min /= attackSpeed;
        max /= attackSpeed;

        float minRating = FuzzyLogic.IsItMax( rolledMin, min, max, false );
        min = (43 + Mathf.Pow( ilvl, 1.577f ) ) * qualityScale;
        max = (53 + Mathf.Pow( ilvl, 1.6f ) ) * qualityScale;
        if ( twoHanded )
        {
            min *= 2.1f;
            max *= 2.1f;
        }
        min /= attackSpeed;
        max /= attackSpeed;
        float maxRating = FuzzyLogic.IsItMax( rolledMax, min, max, false );

        // Each rating goes into the sum as it is, and the sum is compared with a 0 to 2 range.
        return FuzzyLogic.IsItMax(minRating + maxRating, 0, 2, false);
    }

    /// <summary>
    /// Uses the same formula as the shield branch of RollForEquipmentArmorAmount. Common scales by
    /// 0.8 here, and Magic by 1.
    /// </summary>
    public static float GetNormalizedShieldArmorValue( float rolledAmount, int itemLevel, ItemQuality itemQuality )
    {
        float qualityScale = 0.8f;
        switch ( itemQuality )
        {
            case ItemQuality.Magic:
                qualityScale = 1f;
                break;
            case ItemQuality.Rare:
                qualityScale = 1.2f;
                break;
            case ItemQuality.Epic:
                qualityScale = 1.4f;
                break;
            case ItemQuality.Legendary:
                qualityScale = 2f;
                break;
        }
        float ilvl = itemLevel;
        float min = (99 + Mathf.Pow( ilvl, 1.7108f ) ) * qualityScale * 1.25f;
        float max = (114 + Mathf.Pow( ilvl, 1.7199f ) ) * qualityScale * 1.25f;

        return FuzzyLogic.IsItMax( rolledAmount, min, max, false );
    }

    /// <summary>
    /// With onlyQualityRange the range is the same per-quality block-chance band that
    /// RollNewHeldItem rolls from, for example 10 to 20 for Rare. Otherwise the full 2 to 35 span
    /// across all qualities is used.
    /// </summary>
    public static float GetNormalizedShieldBlockValue( float rolledAmount, ItemQuality itemQuality, bool onlyQualityRange = true )
    {
        float min = 0f;
        float max = 0f;

        if ( onlyQualityRange )
        {
            switch( itemQuality )
            {
                case ( ItemQuality.Common ):
                {
                    min = 2f;
                    max = 10f;
                    break;
                 }
                case ( ItemQuality.Magic ):
                {
                    min = 5f;
                    max = 15f;
                    break;
                 }
                case ( ItemQuality.Rare ):
                {
                    min = 10f;
                    max = 20f;
                    break;
                 }
                case ( ItemQuality.Epic ):
                {
                    min = 15f;
                    max = 25f;
                    break;
                 }
                case ( ItemQuality.Legendary ):
                {
                    min = 30f;
                    max = 35f;
                    break;
                 }
            }
        }
        else
        {
            min = 2;
            max = 35;
        }

        return FuzzyLogic.IsItMax( rolledAmount, min, max, false );
    }

    // Internal Support Functions
    private static int RollForAffixNumber( ItemQuality qualityOfItem )
    {
        // ItemQuality starts at -1 for Common, so adding 2 gives Common 1, Magic 2, Rare 3, Epic 4
        // and Legendary 5 affixes.
        return (int) qualityOfItem + 2;
    }
    #endregion

    #region AFFIX TYPE GENERATION
    /// <summary>
    /// Used for prismatic gems and for rings and amulets. Random.Range(0, 3) gives 0, 1 or 2 with
    /// equal chance, which picks the stat, offensive or defensive family.
    /// </summary>
    private static AffixType RollForAffixType()
    {
        int typeChoice = UnityEngine.Random.Range( 0, 3 ); //stats are from 0-3, offense starts 40, defense 80
        switch ( typeChoice )
        {
            case ( 0 ):
                return RollForStatAffixType();
            case ( 1 ):
                return RollForOffensiveAffixType();
            case ( 2 ):
                return RollForDefensiveAffixType();
        }
        return RollForDefensiveAffixType();
    }

    /// <summary>
    /// Maps a socket to its affix family. Prismatic and None return AffixType.None.
    /// </summary>
    private static AffixType RollForAffixType( SocketType socketType )
    {
        switch ( socketType )
        {
            case ( SocketType.Stat ):
                return RollForStatAffixType();
            case ( SocketType.Offensive ):
                return RollForOffensiveAffixType();
            case ( SocketType.Defensive ):
                return RollForDefensiveAffixType();
        }
        return AffixType.None;
    }

    #region SPECIFIC AFFIX GENERATION
    /// <summary>
    /// The index is cast directly to AffixType, so 0 to 3 give Strength, Dexterity, Intelligence
    /// and Vitality, with Vitality weighted highest at 0.34.
    /// </summary>
    private static AffixType RollForStatAffixType()
    {
        float[] fuzzyInput = new float[4];
        fuzzyInput[0] = 0.22f; // Strength
        fuzzyInput[1] = 0.22f; // Dexterity
        fuzzyInput[2] = 0.22f; // Intelligence
        fuzzyInput[3] = 0.34f; // Vitality
        return (AffixType) FuzzyLogic.ChooseState( fuzzyInput.Length, fuzzyInput, true );
    }

    /// <summary>
    /// Indices 0 to 15 cover Damage (40) through Magic_Damage (55). Damage and Flee have weight 0,
    /// so they never come from this roll.
    /// </summary>
    private static AffixType RollForOffensiveAffixType()
    {
        float[] fuzzyInput = new float[16];
        fuzzyInput[0] = 0; //Dmg
        fuzzyInput[1] = 0.15f; //HasteRating
        fuzzyInput[2] = 0.06f; //LifeSteal
        fuzzyInput[3] = 0.08f; //Energy
        fuzzyInput[4] = 0.15f; //CritRating
        fuzzyInput[5] = 0.15f; //CritDamage
        fuzzyInput[6] = 0.1f; //Energy on Hit
        fuzzyInput[7] = 0.09f; //Slow
        fuzzyInput[8] = 0.08f; //IncreasedDmgVsElites
        fuzzyInput[9] = 0.08f; //Stun
        fuzzyInput[10] = 0.0f; //Flee
        fuzzyInput[11] = 0.12f; //Armor_Penetration_Rating
        fuzzyInput[12] = 0.15f; //Minimum_Damage
        fuzzyInput[13] = 0.15f; //Maximum_Damage
        fuzzyInput[14] = 0.08f; //Physical_Damage
        fuzzyInput[15] = 0.08f; //Magic_Damage
        // The state index is added to Damage's value of 40. For example, index 4 gives 44, which
        // is CritRating.
        return (AffixType) ( (int) AffixType.Damage + FuzzyLogic.ChooseState( fuzzyInput.Length, fuzzyInput, true ) );
    }

    /// <summary>
    /// Indices 0 to 11 are added to Armor (80), giving Armor through XP_Bonus (91). HP_Regen,
    /// Gold_Bonus and XP_Bonus have weight 0.
    /// </summary>
    private static AffixType RollForDefensiveAffixType()
    {
        float[] fuzzyInput = new float[12];
        fuzzyInput[0] = 0.14f; // Armor
        fuzzyInput[1] = 0.1f; // Dodge Rating
        fuzzyInput[2] = 0.08f; //Damage Reflection
        fuzzyInput[3] = 0.14f; // HP
        fuzzyInput[4] = 0f; // HP Regen
        fuzzyInput[5] = 0.1f; // Increased Potion Effectiveness
        fuzzyInput[6] = 0.1f; // Reduced Duration of Movement Impairs
        fuzzyInput[7] = 0.08f; // Increased Armor Vs Elites
        fuzzyInput[8] = 0.1f; //Increased_Dmg_Reduction_Vs_Physical
        fuzzyInput[9] = 0.1f; // Increased_Dmg_Reduction_Vs_Magic
        fuzzyInput[10] = 0f; // Gold Bonus
        fuzzyInput[11] = 0f; // XP Bonus
        return (AffixType) ( (int) AffixType.Armor + FuzzyLogic.ChooseState( fuzzyInput.Length, fuzzyInput, true ) );
    }
    #endregion
    #endregion

    #region AFFIX AMOUNT GENERATION
    /// <summary>
    /// Recovers the socket family from the affix's numeric block: 0 to 3 are stats, 40 to 55
    /// offensive and 80 up to 93 defensive. Any other value, including None and the block from 120
    /// up, gives 0.
    /// </summary>
    private static float RollForAffixAmount( AffixType affixType, ItemQuality quality, int itemLevel )
    {
        int affixTypeInt = (int) affixType;

        if ( ( affixTypeInt > (int) AffixType.None ) && ( affixTypeInt <= (int) AffixType.Vitality ) )
        {
            return RollForAffixAmount( SocketType.Stat, affixType, quality, itemLevel );
        }
        else if ( ( affixTypeInt >= (int) AffixType.Damage ) && ( affixTypeInt <= (int) AffixType.Magic_Damage ) )
        {
            return RollForAffixAmount( SocketType.Offensive, affixType, quality, itemLevel  );
        }
        else if ( ( affixTypeInt >= (int) AffixType.Armor && ( affixTypeInt <= 93 ) ) )
        {
            return RollForAffixAmount( SocketType.Defensive, affixType, quality, itemLevel );
        }
        
        return 0;
    }

    /// <summary>
    /// Quality multiplies the ranges by 1, 1.1, 1.2, 1.3 or 1.5 from Common to Legendary before the
    /// per-family roll.
    /// </summary>
    private static float RollForAffixAmount( SocketType socketType, AffixType affix, ItemQuality quality, int itemLevel )
    {
        float qualityModifier = 1f;
        switch ( quality )
        {
            case ItemQuality.Magic:
                qualityModifier = 1.1f;
                break;
            case ItemQuality.Rare:
                qualityModifier = 1.2f;
                break;
            case ItemQuality.Epic:
                qualityModifier = 1.3f;
                break;
            case ItemQuality.Legendary:
                qualityModifier = 1.5f;
                break;
        }

        switch ( socketType )
        {
            case ( SocketType.Stat ):
                return RollForStatAffixAmount( affix, qualityModifier, itemLevel );
            case ( SocketType.Offensive ):
                return RollForOffensiveAffixAmount( affix, qualityModifier, itemLevel ); ;
            case ( SocketType.Defensive ):
                return RollForDefensiveAffixAmount( affix, qualityModifier, itemLevel );
            // A prismatic socket routes back to the type-based overload. That overload passes only
            // Stat, Offensive or Defensive, so the call does not loop.
            case ( SocketType.Prismatic ):
                return RollForAffixAmount( affix, quality, itemLevel );
        }
        return 0;
    }

    #region SPECIFIC AFFIX LOGIC
    // Stat Affixes
    private static float RollForStatAffixAmount( AffixType affix, float qualityMod, int itemLevel )
    {
        // Stat affixes are rounded to whole numbers here, before the callers round the result
        // again.
        float min = 0;
        float max = 0;
        float ilvl = itemLevel;
        switch ( affix )
        {
            case( AffixType.Strength ):
            case( AffixType.Dexterity ):
            case( AffixType.Intelligence ):
				min = (1 + Mathf.Pow( ilvl, 1.12f ) ) * qualityMod;
				max = (6 + Mathf.Pow( ilvl, 1.12f ) ) * qualityMod;
                break;
            case( AffixType.Vitality ):
				min = (1 + Mathf.Pow( ilvl, 1.12f ) ) * qualityMod;
				max = (3 + Mathf.Pow( ilvl, 1.12f ) ) * qualityMod;
                break;
            default:
                return 0;
        }
        // At item level 1 and Common quality, Strength rolls between 2 and 7 and rounds to the
        // nearest integer.
        return Mathf.RoundToInt( UnityEngine.Random.Range( min, max ) );
    }

    // Offensive Affixes
    private static float RollForOffensiveAffixAmount( AffixType affix, float qualityMod, int itemLevel )
    {
        // Most offensive affixes roll between a level-based min and max. Life steal, energy,
        // energy on hit, elite damage, slow, stun and flee instead return a fixed value or a small
        // fixed range directly.
        float min = 0;
        float max = 0;
        float ilvl = itemLevel;
        switch ( affix )
        {
            case AffixType.Damage:
            case AffixType.Minimum_Damage:
            case AffixType.Maximum_Damage:
                min = (1 + Mathf.Pow(ilvl, 1.3f)) * qualityMod;
                max = (10 + Mathf.Pow(ilvl, 1.35f)) * qualityMod;
                break;
            case AffixType.CritRating:
                min = (1 + Mathf.Pow(ilvl, 1.25f)) * qualityMod * 2f ;
                max = (10 + Mathf.Pow(ilvl, 1.27f)) * qualityMod * 2f ;
                break;
            case AffixType.HasteRating:
                min = (1 + Mathf.Pow(ilvl, 1.45f)) * qualityMod*2f;
                max = ( 10 + Mathf.Pow(ilvl, 1.47f) )*qualityMod*2f;
                break;
            case AffixType.Life_Steal:
                // This float range is about 1 to 3. The callers round it with Mathf.RoundToInt, so
                // the stored value ends up as a whole number.
                return UnityEngine.Random.Range( 1f, 3f );

            case AffixType.Energy:
                return 5;

            case AffixType.CritDamage:
                min = (0 + Mathf.Pow( ilvl, 0.87f ) ) * qualityMod;
                max = (1 + Mathf.Pow( ilvl, 0.88f ) ) * qualityMod;
                break;

            case AffixType.Energy_On_Hit:
                return 1;

            case AffixType.Increased_Dmg_Vs_Elites:
				return UnityEngine.Random.Range( 1f, 5f ) * qualityMod;

            case AffixType.Slow:
            case AffixType.Stun:
            case AffixType.Flee:
                return UnityEngine.Random.Range( 1f, 5f );

            case AffixType.Armor_Penetration_Rating:
                min = (1 + Mathf.Pow(ilvl, 1.45f)) * qualityMod*2f;
                max = ( 10 + Mathf.Pow(ilvl, 1.47f) )*qualityMod*2f;
                break;
                
            case AffixType.Physical_Damage:
            case AffixType.Magic_Damage:
                min = (0 + Mathf.Pow( ilvl, 0.87f ) ) * qualityMod;
                max = (1 + Mathf.Pow( ilvl, 0.88f ) ) * qualityMod;
                break;
            default:
                return 0;
        }
        // Random.Range with float arguments can return any value between min and max, and the
        // callers round it to an int.
        return UnityEngine.Random.Range( min, max );

    }

	/// <summary>
	/// The level parameter is the item level passed in by RollForAffixAmount, even though it is
	/// named for the spawner.
	/// </summary>
	private static float RollForDefensiveAffixAmount( AffixType affix, float qualityMod, int lootSpawnerLevel )
    {
        float min = 0;
        float max = 0;
        float ilvl = lootSpawnerLevel;
        switch ( affix )
        {
            case AffixType.Armor:
                min = (1 + Mathf.Pow( ilvl, 1.38f ) ) * qualityMod;
                max = (10 + Mathf.Pow( ilvl, 1.42f ) ) * qualityMod;
                break;
	        case AffixType.Dodge_Rating:
				min = (1 + Mathf.Pow(ilvl, 1.21f)) * qualityMod*2f;
				max = (10 + Mathf.Pow(ilvl, 1.22f)) * qualityMod*2f;
                break;
            case AffixType.Damage_Reflection:
                min = (0 + Mathf.Pow( ilvl, 0.87f ) ) * qualityMod;
                max = (1 + Mathf.Pow( ilvl, 0.88f ) ) * qualityMod;
                break;
            case AffixType.HP:
                min = (9 + Mathf.Pow(ilvl, 1.28f)) * qualityMod * 2f;
                max = (19 + Mathf.Pow(ilvl, 1.42f)) * qualityMod* 2f;
                break;
            case AffixType.HP_Regen:
                return 0.5f;
            case AffixType.Increased_Potion_Effectiveness:
                min = (0 + Mathf.Pow( ilvl, 0.87f ) ) * qualityMod;
                max = (1 + Mathf.Pow( ilvl, 0.88f ) ) * qualityMod;
                break;
            case AffixType.Reduced_Duration_Of_Mvmt_Impairs:
                // Movement-impair reduction is drawn from 1 to 3 and passed through
                // SoldaTia.RoundToNearestHalf. The callers then apply Mathf.RoundToInt to the
                // result.
                return SoldaTia.RoundToNearestHalf(UnityEngine.Random.Range( 1f, 3f));
            case AffixType.Increased_Armor_Vs_Elites:
            case AffixType.Increased_Dmg_Reduction_Vs_Physical:
            case AffixType.Increased_Dmg_Reduction_Vs_Magic:
                return SoldaTia.RoundToNearestHalf(UnityEngine.Random.Range(1f, 5f) * qualityMod);
            case AffixType.Gold_Bonus:
            case AffixType.XP_Bonus:
                min = (0 + Mathf.Pow( ilvl, 0.87f ) ) * qualityMod;
                max = (1 + Mathf.Pow( ilvl, 0.88f ) ) * qualityMod;
                break;
            default:
                return 0;
        }
        // Armor, dodge, reflection, HP, potion, gold and XP affixes all end here with an unrounded
        // value in their range.
        return UnityEngine.Random.Range( min, max );
    }
    #endregion
    #endregion
    #endregion

    #region ARMOR GENERATION
    // There is no straight up 'add stuff to an armor item' system, so creating an item and
    // adding afixes separately does not make sense. So just do it internally

    private static InvEquipmentItem RollNewArmorItem( LootSpawner spawner, int lootSpawnerLevel )
    {
        // The slot is rolled first, because the slot-based quality table gives amulets and rings
        // from chests or breakables their only chance to become legendary.
        ItemSlot slot = RollForArmorSlot();
        
        return RollNewArmorItem( lootSpawnerLevel, RollForQuality( spawner, slot ), slot );
    }

    /// <summary>
    /// Used by consume. The level is near the player's level, and quality comes from the consume
    /// band, floored at the best quality that was consumed.
    /// </summary>
    private static InvEquipmentItem RollNewArmorItem_Consume( int consumeValue, ItemQuality highestQuality )
    {
        int level = Mathf.Clamp( NGUITools.RandomRange( ActorManager.Player.Stats.CurrentLevel - 2, ActorManager.Player.Stats.CurrentLevel + 2 ), Constants.GetEnemyMinLevel(), Constants.GetEnemyMaxLevel() );
        
        ItemSlot slot = RollForArmorSlot();

        return RollNewArmorItem( level, RollForQuality( consumeValue, true, highestQuality ), slot );
    }

    /// <summary>
    /// Public entry point for a chosen level and quality. The slot is rolled from the armour slot
    /// table.
    /// </summary>
    public static InvEquipmentItem RollNewArmorItem( int itemLevel, ItemQuality quality )
    {
        ItemSlot slot = RollForArmorSlot();
        return RollNewArmorItem( itemLevel, quality, slot );
    }

    /// <summary>
    /// Builds an armour, ring or amulet item. The tier is forced to 7 for Legendary and rolled
    /// otherwise. Icons and meshes are chosen by slot, then affixes, and finally the name.
    /// </summary>
    public static InvEquipmentItem RollNewArmorItem( int itemLevel, ItemQuality quality, ItemSlot slot )
    {
		int tier = 0;
        if(quality == ItemQuality.Legendary){
            tier = 7;
        }else{
			tier = RollForArmorTier();
        }
        InvEquipmentItem newEquipment = new InvEquipmentItem( slot, itemLevel, quality, tier );

        // Amulets and rings take icons from the ItemContainer tables instead of the tier
        // containers, indexed 0 to 2 by Random.Range(0, 3).
        if ( newEquipment.Slot == ItemSlot.Neck )
        {
            int index = UnityEngine.Random.Range( 0, 3 );

            //Mesh
            if ( newEquipment.quality >= ItemQuality.Magic && !Constants.IsTownMap() && !Constants.IsBossMap() ) // Always render special loot sack for attractiveness
            {
                newEquipment.lootDropMeshRef = TreasureChest_DropMesh_Ref;
            }
            else
            {
                newEquipment.lootDropMeshRef = amulets.GetLootDropMeshRef( index );
            }
            
            //Icon
            newEquipment.iconName = amulets.GetIconName( index );
        }
        else if ( newEquipment.Slot == ItemSlot.Ring )
        {
            int index = UnityEngine.Random.Range( 0, 3 );
            
            //Mesh
            if ( newEquipment.quality >= ItemQuality.Magic && !Constants.IsTownMap() && !Constants.IsBossMap() ) // Always render special loot sack for attractiveness
            {
                newEquipment.lootDropMeshRef = TreasureChest_DropMesh_Ref;
            }
            else
            {
                newEquipment.lootDropMeshRef = rings.GetLootDropMeshRef( index );
            }
            
            //Icon
            newEquipment.iconName = rings.GetIconName( index );
        }
        else //equipment
        {
            // Armour slots get their icon from the tier container that matches item.tier. The
            // lootDropMeshRef is not set in this branch.
            RollForArmorIconName( newEquipment );
        }

        ///////// END MESH / ICON ASSIGNMENT

        switch ( newEquipment.Slot ) //slot specific affixes
        {
            // Each armour slot, and OffHand, gets a single Armor affix scaled by quality, slot and
            // level.
            case ItemSlot.OffHand:
            case ItemSlot.Helm:
            case ItemSlot.Chest:
            case ItemSlot.Gloves:
            case ItemSlot.Legs:
            case ItemSlot.Boots:
                int armor = RollForEquipmentArmorAmount( newEquipment.quality, newEquipment.Slot, newEquipment.itemLevel );
                newEquipment.AddAffix( AffixType.Armor, armor );
                break;

            case ItemSlot.Ring: //no armor on rings or amulets
            case ItemSlot.Neck:
                // Rings and amulets get random-family affixes, one to five by quality. For
                // example, a Rare ring gets 3 affixes.
                int numAffixes = RollForAffixNumber( newEquipment.quality );

                for ( int j = 0; j < numAffixes; ++j )
                {
                    AffixType affixType = RollForAffixType();
					int rolledAmount = Mathf.RoundToInt( RollForAffixAmount( affixType, newEquipment.quality, newEquipment.itemLevel ) );
                    newEquipment.AddAffix( affixType, rolledAmount );
                }

                break;
        }

        ///////////// END AFFIX ASSIGNMENT (Name assignments come last)

        newEquipment.name = GenerateName( newEquipment, newEquipment.itemLevel );

        return newEquipment;
    }
    #endregion

    #region HELD WEAPON GENERATION
    // There is no straight up 'add stuff to an held item' system, so creating an item and
    // adding afixes separately does not make sense. So just do it internally
    public static InvHeldEquipmentItem RollNewHeldItem( LootSpawner spawner, int lootSpawnerLevel )
    {
        // Rolls quality from the spawner's held-item table and then picks any held type.
        return RollNewHeldItem( lootSpawnerLevel, RollForQuality( spawner, ItemType.HeldItem ), RollForHeldItemType_Any() );
    }

    private static InvHeldEquipmentItem RollNewHeldItem_Consume( int consumeValue, ItemQuality highestQuality )
    {
        int level = Mathf.Clamp( NGUITools.RandomRange( ActorManager.Player.Stats.CurrentLevel - 2, ActorManager.Player.Stats.CurrentLevel + 2 ), Constants.GetEnemyMinLevel(), Constants.GetEnemyMaxLevel() );
        
        return RollNewHeldItem( level, RollForQuality( consumeValue, true, highestQuality ), RollForHeldItemType_Any() );
    }

    public static InvHeldEquipmentItem RollNewHeldItem( int itemLevel, ItemQuality quality )
    {
        return RollNewHeldItem( itemLevel, quality, RollForHeldItemType_Any() );
    }

    /// <summary>
    /// A tier of -1 means "roll one": Legendary gets tier 5 and other qualities roll from the map's
    /// weapon tier table. A NONE held type is replaced by a random type. Legendary items use the
    /// subclass that carries a LegendaryAffix.
    /// </summary>
    public static InvHeldEquipmentItem RollNewHeldItem( int itemLevel, ItemQuality quality, InvHeldEquipmentItem.HeldItemType heldItemType, int tier = -1 )
    {
        if ( tier == -1 )
        {
            if(quality==ItemQuality.Legendary)
            {
                tier = 5;
            }
            else
            {
                tier = RollForWeaponTier();
            }
        }

        InvHeldEquipmentItem newHeldItem = null;
        if ( heldItemType == InvHeldEquipmentItem.HeldItemType.NONE )
        {
            heldItemType = RollForHeldItemType_Any();
        }

        if(quality == ItemQuality.Legendary)
        {
            newHeldItem = new InvHeldEquipmentItem_Legendary( RollForLegendaryAffix(), heldItemType, itemLevel, quality , tier);
        }
        else
        {
            newHeldItem = new InvHeldEquipmentItem( heldItemType, itemLevel, quality, tier );
        }

        // The mesh, icon and attachment are assigned before the affixes are added, and
        // RollWeaponDmg reads the item's own attackSpeed.
        RollForWeaponMeshAndIcon( newHeldItem );

        ItemAffix newAffix = new ItemAffix();
        // A shield's first affix is armour. The Block_Chance affix is added on its own through
        // AddAffix, and its range depends on quality, for example 10 to 20 for Rare.
        if ( newHeldItem.heldType == InvHeldEquipmentItem.HeldItemType.SHIELD )
        {
            newAffix.affixType = AffixType.Armor;
            newAffix.rolledAmount = RollForEquipmentArmorAmount( newHeldItem.quality, newHeldItem.Slot, newHeldItem.itemLevel );

            float min = 0f;
            float max = 0f;
            switch( newHeldItem.quality )
            {
                case ( ItemQuality.Common ):
                {
                    min = 2f;
                    max = 10f;
                    break;
                 }
                case ( ItemQuality.Magic ):
                {
                    min = 5f;
                    max = 15f;
                    break;
                 }
                case ( ItemQuality.Rare ):
                {
                    min = 10f;
                    max = 20f;
                    break;
                 }
                case ( ItemQuality.Epic ):
                {
                    min = 15f;
                    max = 25f;
                    break;
                 }
                case ( ItemQuality.Legendary ):
                {
                    min = 30f;
                    max = 35f;
                    break;
                 }
            }

            newHeldItem.AddAffix( AffixType.Block_Chance, Mathf.RoundToInt( UnityEngine.Random.Range( min, max ) ) );
        }
        else
        {
            // Other held items get a single Damage affix whose min and max are shown together
            // because printMinMax is set.
            newAffix.affixType = AffixType.Damage;
            newAffix.printMinMax = true;

            // The Vector2 carries the rounded min in x and max in y. Both are truncated to int
            // when they are stored.
            Vector2 dmg = RollWeaponDmg( newHeldItem.quality, newHeldItem.itemLevel, newHeldItem.attackSpeed, newHeldItem.RequiresTwoHands());
            newAffix.minAmount = (int) dmg.x;
            newAffix.maxAmount = (int) dmg.y;
        }

        if ( newAffix != null )
        {
            newHeldItem.affixes.Add( newAffix );
        }

        newHeldItem.name = GenerateName( newHeldItem, newHeldItem.itemLevel );
        
        return newHeldItem;
    }

    /// <summary>
    /// Six equal weights, cast directly to HeldItemType, so each of the first six held types is
    /// equally likely.
    /// </summary>
    public static InvHeldEquipmentItem.HeldItemType RollForHeldItemType_Any()
    {
        float[] fuzzyInput = new float[6];
        for(int i=0;i<fuzzyInput.Length;i++)
        {
            fuzzyInput[i]=1f;
        }
        return (InvHeldEquipmentItem.HeldItemType) FuzzyLogic.ChooseState( fuzzyInput.Length, fuzzyInput, true );
    }

    /// <summary>
    /// Same as RollForHeldItemType_Any except that index 1 is excluded, because its weight is 0.
    /// </summary>
    public static InvHeldEquipmentItem.HeldItemType RollForHeldItemType_MainHand()
    {
        float[] fuzzyInput = new float[6];
        fuzzyInput[0] = 1f;
        fuzzyInput[1] = 0f;
        fuzzyInput[2] = 1f;
        fuzzyInput[3] = 1f;
        fuzzyInput[4] = 1f;
        fuzzyInput[5] = 1f;
        return (InvHeldEquipmentItem.HeldItemType) FuzzyLogic.ChooseState( fuzzyInput.Length, fuzzyInput, true );
    }

    /// <summary>
    /// Only indices 0, 1 and 5 can be chosen, each with equal weight.
    /// </summary>
    public static InvHeldEquipmentItem.HeldItemType RollForHeldItemType_OffHand()
    {
        float[] fuzzyInput = new float[6];
        fuzzyInput[0] = 1f;
        fuzzyInput[1] = 1f;
        fuzzyInput[2] = 0f;
        fuzzyInput[3] = 0f;
        fuzzyInput[4] = 0f;
        fuzzyInput[5] = 1f;
        return (InvHeldEquipmentItem.HeldItemType) FuzzyLogic.ChooseState( fuzzyInput.Length, fuzzyInput, true );
    }
    #endregion
    #region ROLLING ITEM GEN DATA
    /// <summary>
    /// Adding 3 to state 0 to 6 gives ItemSlot 3 to 9: states 0 to 4 are Helm through Boots, state
    /// 5 is Ring (8) and state 6 is Neck (9).
    /// </summary>
    private static ItemSlot RollForArmorSlot()
    {
        float[] fuzzyInput = new float[7];
        fuzzyInput[0] = 0.12f; // helm
        fuzzyInput[1] = 0.12f; // chest
        fuzzyInput[2] = 0.12f; // gloves
        fuzzyInput[3] = 0.12f; // legs
        fuzzyInput[4] = 0.120f; // boots
        fuzzyInput[5] = 0.125f; // neck
        fuzzyInput[6] = 0.125f; // rings
        return (ItemSlot) ( FuzzyLogic.ChooseState( fuzzyInput.Length, fuzzyInput, true ) + 3 ); // This is hacky -- just bumping it up 3, the offset between item slot and fuzzy state guide
    }

    /// <summary>
    /// Returns a tier from 0 to 6 weighted by map type. Jungle maps stay in tiers 0 to 2, and maps
    /// that match no check get equal weights on all seven tiers.
    /// </summary>
    private static int RollForArmorTier()
    {
        float[] fuzzyInput = new float[7];
        if(Constants.IsJungleMap())
        {
            fuzzyInput[0] = 0.6f;
            fuzzyInput[1] = 0.3f;
            fuzzyInput[2] = 0.1f;
            fuzzyInput[3] = 0f;
            fuzzyInput[4] = 0f;
            fuzzyInput[5] = 0f;
            fuzzyInput[6] = 0f;
        }
        else if(Constants.IsDesertMap())
        {
            fuzzyInput[0] = 0.05f;
            fuzzyInput[1] = 0.3f;
            fuzzyInput[2] = 0.35f;
            fuzzyInput[3] = 0.2f;
            fuzzyInput[4] = 0f;
            fuzzyInput[5] = 0.1f;
            fuzzyInput[6] = 0.05f;
        }
        else if(Constants.IsCaveMap())
        {
            fuzzyInput[0] = 0.01f;
            fuzzyInput[1] = 0.04f;
            fuzzyInput[2] = 0.2f;
            fuzzyInput[3] = 0.3f;
            fuzzyInput[4] = 0.2f;
            fuzzyInput[5] = 0.25f;
            fuzzyInput[6] = 0.2f;
        }
		else if(Constants.IsDimensionalRiftMap())
        {
			fuzzyInput[0] = 0.01f;
            fuzzyInput[1] = 0.04f;
            fuzzyInput[2] = 0.2f;
			fuzzyInput[3] = 0.25f;
			fuzzyInput[4] = 0.3f;
			fuzzyInput[5] = 0.2f;
			fuzzyInput[6] = 0.2f;
        }
        else
        {
            fuzzyInput[0] = 0.15f;
            fuzzyInput[1] = 0.15f;
            fuzzyInput[2] = 0.15f;
            fuzzyInput[3] = 0.15f;
            fuzzyInput[4] = 0.15f;
            fuzzyInput[5] = 0.15f;
            fuzzyInput[6] = 0.15f;
        }


        return FuzzyLogic.ChooseState( fuzzyInput.Length, fuzzyInput, true );
    }

    /// <summary>
    /// Returns a weapon tier from 0 to 4 by map type. Legendary items bypass this roll with tier 5.
    /// Jungle and maps that match no check share the same low-tier weights.
    /// </summary>
    private static int RollForWeaponTier()
    {
        float[] fuzzyInput = new float[5];
        if(Constants.IsJungleMap())
        {
            fuzzyInput[0] = 0.6f;
            fuzzyInput[1] = 0.3f;
            fuzzyInput[2] = 0.1f;
            fuzzyInput[3] = 0f;
            fuzzyInput[4] = 0f;
        }
        else if(Constants.IsDesertMap())
        {
            fuzzyInput[0] = 0.05f;
            fuzzyInput[1] = 0.3f;
            fuzzyInput[2] = 0.35f;
            fuzzyInput[3] = 0.2f;
            fuzzyInput[4] = 0f;
        }
        else if(Constants.IsCaveMap())
        {
            fuzzyInput[0] = 0.01f;
            fuzzyInput[1] = 0.04f;
            fuzzyInput[2] = 0.2f;
            fuzzyInput[3] = 0.3f;
            fuzzyInput[4] = 0.2f;
        }
		else if(Constants.IsDimensionalRiftMap())
        {
			fuzzyInput[0] = 0.01f;
            fuzzyInput[1] = 0.04f;
            fuzzyInput[2] = 0.2f;
			fuzzyInput[3] = 0.25f;
			fuzzyInput[4] = 0.3f;
        }
        else
        {
            fuzzyInput[0] = 0.6f;
            fuzzyInput[1] = 0.3f;
            fuzzyInput[2] = 0.1f;
            fuzzyInput[3] = 0f;
            fuzzyInput[4] = 0f;
        }

        return FuzzyLogic.ChooseState( fuzzyInput.Length, fuzzyInput, true );
    }

    /// <summary>
    /// Only the five armour slots get an icon here, chosen by tier 0 to 7. Any other slot or tier
    /// leaves iconName unchanged.
    /// </summary>
    private static void RollForArmorIconName( InvEquipmentItem item )
    {
        switch ( item.Slot )
        {
            case ( ItemSlot.Helm ):
            case ( ItemSlot.Chest ):
            case ( ItemSlot.Gloves ):
            case ( ItemSlot.Legs ):
            case ( ItemSlot.Boots ):
                switch ( item.tier )
                {
                    case( 0 ):
                        item.iconName = t1GearRef.GetIconName( item.Slot );
                        break;
                    case( 1 ):
                        item.iconName = t2GearRef.GetIconName( item.Slot );
                        break;
                    case( 2 ):
                        item.iconName = t3GearRef.GetIconName( item.Slot );
                        break;
                    case( 3 ):
                        item.iconName = t4GearRef.GetIconName( item.Slot );
                        break;
                    case( 4 ):
                        item.iconName = t5GearRef.GetIconName( item.Slot );
                        break;
                    case( 5 ):
                        item.iconName = t6GearRef.GetIconName( item.Slot );
                        break;
                    case( 6 ):
                        item.iconName = t7GearRef.GetIconName( item.Slot );
                        break;
                    case( 7 ):
                        item.iconName = t8GearRef.GetIconName( item.Slot );
                        break;
                }
                break; // End regular armor items
        }
    }

    private static void RollForWeaponMeshAndIcon( InvHeldEquipmentItem item )
    {
        // The tier is clamped to 0 to 5 to match the six tiers in every WeaponContainer, so tiers
        // out of range still resolve to an existing asset.
        int chosenWeaponIdx = Mathf.Clamp( item.tier, 0, 5 );

        switch ( item.heldType )
        {
            // In every held-type case, the attachment and icon come from the matching container.
            // The drop mesh is the treasure-chest mesh for Magic quality or better outside town
            // and boss maps, and the weapon's own tier mesh otherwise.
            case( InvHeldEquipmentItem.HeldItemType.ONE_HAND_SWORD ):
            {
                item.attachment = oneHandSwords.GetAttachment( chosenWeaponIdx );
                item.iconName = oneHandSwords.GetIconName( chosenWeaponIdx );
                if ( item.quality >= ItemQuality.Magic && !Constants.IsTownMap() && !Constants.IsBossMap()) // Always render special loot sack for attractiveness
                {
                    item.lootDropMeshRef = TreasureChest_DropMesh_Ref;
                }
                else
                {
                    item.lootDropMeshRef = oneHandSwords.GetLootDropMeshRef( chosenWeaponIdx );
                }
                break;
            }
            case( InvHeldEquipmentItem.HeldItemType.TWO_HAND_SWORD ):
            {
                item.attachment = twoHandSwords.GetAttachment( chosenWeaponIdx );
                item.iconName = twoHandSwords.GetIconName( chosenWeaponIdx );
                if ( item.quality >= ItemQuality.Magic && !Constants.IsTownMap() && !Constants.IsBossMap()) // Always render special loot sack for attractiveness
                {
                    item.lootDropMeshRef = TreasureChest_DropMesh_Ref;
                }
                else
                {
                    item.lootDropMeshRef = twoHandSwords.GetLootDropMeshRef( chosenWeaponIdx );
                }
                break;
            }
            case( InvHeldEquipmentItem.HeldItemType.TWO_HAND_MACE ):
            {
                item.attachment = twoHandMaces.GetAttachment( chosenWeaponIdx );
                item.iconName = twoHandMaces.GetIconName( chosenWeaponIdx );
                if ( item.quality >= ItemQuality.Magic && !Constants.IsTownMap() && !Constants.IsBossMap()) // Always render special loot sack for attractiveness
                {
                    item.lootDropMeshRef = TreasureChest_DropMesh_Ref;
                }
                else
                {
                    item.lootDropMeshRef = twoHandMaces.GetLootDropMeshRef( chosenWeaponIdx );
                }
                break;
            }
            case( InvHeldEquipmentItem.HeldItemType.STAFF ):
            {
                item.attachment = staves.GetAttachment( chosenWeaponIdx );
                item.iconName = staves.GetIconName( chosenWeaponIdx );
                if ( item.quality >= ItemQuality.Magic && !Constants.IsTownMap() && !Constants.IsBossMap()) // Always render special loot sack for attractiveness
                {
                    item.lootDropMeshRef = TreasureChest_DropMesh_Ref;
                }
                else
                {
                    item.lootDropMeshRef = staves.GetLootDropMeshRef( chosenWeaponIdx );
                }
                break;
            }
            case( InvHeldEquipmentItem.HeldItemType.WAND ):
            {
                item.attachment = wands.GetAttachment( chosenWeaponIdx );
                item.iconName = wands.GetIconName( chosenWeaponIdx );
                if ( item.quality >= ItemQuality.Magic && !Constants.IsTownMap() && !Constants.IsBossMap()) // Always render special loot sack for attractiveness
                {
                    item.lootDropMeshRef = TreasureChest_DropMesh_Ref;
                }
                else
                {
                    item.lootDropMeshRef = wands.GetLootDropMeshRef( chosenWeaponIdx );
                }
                break;
            }
            case( InvHeldEquipmentItem.HeldItemType.SHIELD ):
            {
                item.attachment = shields.GetAttachment( chosenWeaponIdx );
                item.iconName = shields.GetIconName( chosenWeaponIdx );
                if ( item.quality >= ItemQuality.Magic && !Constants.IsTownMap() && !Constants.IsBossMap()) // Always render special loot sack for attractiveness
                {
                    item.lootDropMeshRef = TreasureChest_DropMesh_Ref;
                }
                else
                {
                    item.lootDropMeshRef = shields.GetLootDropMeshRef( chosenWeaponIdx );
                }
                break;
            }
        }
    }
    #endregion
    #region ARMOR / WEAPON STAT ROLLING
    /// <summary>
    /// Armour scales by slot formula times a quality scale of 0.8, 1, 1.2, 1.4 or 2. Slots without
    /// a case, such as Ring or MainHand, leave min and max at 0 and return 0.
    /// </summary>
    private static int RollForEquipmentArmorAmount( ItemQuality quality, ItemSlot slot, int itemLevel )
    {
        float ilvl = itemLevel;
        float min = 0;
        float max = 0;
        float qualityScale = 0.8f; //common
        switch ( quality )
        {
            case ItemQuality.Magic:
                qualityScale = 1;
                break;
            case ItemQuality.Rare:
                qualityScale = 1.2f;
                break;
            case ItemQuality.Epic:
                qualityScale = 1.4f;
                break;
            case ItemQuality.Legendary:
                qualityScale = 2f;
                break;
        }

        // Chest and legs have the largest base values, and gloves the smallest. Helm and boots
        // share one formula.
        switch ( slot )
        {
            case( ItemSlot.Helm ):
				min = (49 + Mathf.Pow( ilvl, 1.81f ) ) * qualityScale;
				max = (54 + Mathf.Pow( ilvl, 1.826f ) ) * qualityScale;
				break;
            case( ItemSlot.Chest ):
				min = (99 + Mathf.Pow( ilvl, 1.88f ) ) * qualityScale;
				max = (114 + Mathf.Pow( ilvl, 1.89f ) ) * qualityScale;
				break;
            case( ItemSlot.Gloves ):
				min = (24 + Mathf.Pow( ilvl, 1.78f ) ) * qualityScale;
				max = (26 + Mathf.Pow( ilvl, 1.8f ) ) * qualityScale;
				break;
            case( ItemSlot.Legs ):
				min = (74 + Mathf.Pow( ilvl, 1.82f ) ) * qualityScale;
				max = (114 + Mathf.Pow( ilvl, 1.83f ) ) * qualityScale;
				break;
            case( ItemSlot.Boots ):
				min = (49 + Mathf.Pow( ilvl, 1.81f ) ) * qualityScale;
				max = (54 + Mathf.Pow( ilvl, 1.826f ) ) * qualityScale;
				break;
            case( ItemSlot.HeldItem ): // To accomidate shields
                min = (99 + Mathf.Pow( ilvl, 1.7108f ) ) * qualityScale * 1.25f;
                max = (114 + Mathf.Pow( ilvl, 1.7199f ) ) * qualityScale * 1.25f;
                break;
        }
        
        // At level 1 and Common quality, a Helm rolls between (49 + 1) * 0.8 = 40 and (54 + 1) *
        // 0.8 = 44 before rounding.
        return Mathf.RoundToInt( UnityEngine.Random.Range( min, max ) );
    }

    /// <summary>
    /// Weapon damage is built in two stages. Two bounds are rolled for the minimum and two for the
    /// maximum, each scaled by quality, multiplied by 2.1 for two-handers and divided by attack
    /// speed. A final value is then drawn between each pair.
    /// </summary>
    private static Vector2 RollWeaponDmg( ItemQuality quality, int lootSpawnerLevel, float attackSpeed, bool twoHanded )
    {
        float ilvl = lootSpawnerLevel;
        float min = 0;
        float max = 0;
        float minMin = 0;
        float minMax = 0;
        float maxMin = 0;
        float maxMax = 0;

        float qualityScale = 1f;
        switch ( quality )
        {
            case ItemQuality.Magic:
                qualityScale = 1.25f;
                break;
            case ItemQuality.Rare:
                qualityScale = 1.5f;
                break;
            case ItemQuality.Epic:
                qualityScale = 1.75f;
                break;
            case ItemQuality.Legendary:
                qualityScale = 2.35f;
                break;
        }
        min = (31 + Mathf.Pow( ilvl, 1.55f ) ) * qualityScale;
        max = (33 + Mathf.Pow( ilvl, 1.555f ) ) * qualityScale;
        if ( twoHanded )
        {
            min *= 2.1f;
            max *= 2.1f;
        }
        // This is the lower bound for the minimum damage. At level 1, Common and one-handed it
        // falls between 32 and 34.
        minMin = UnityEngine.Random.Range( min, max ); //should be the raw minimum before percentages and all that jazz

        min = (36 + Mathf.Pow( ilvl, 1.558f ) ) * qualityScale;
        max = (39 + Mathf.Pow( ilvl, 1.565f ) ) * qualityScale;
        if ( twoHanded )
        {
            min *= 2.1f;
            max *= 2.1f;
        }
        minMax = UnityEngine.Random.Range( min, max ); //raw max before percentages, etc

        // Dividing by attack speed means faster weapons get lower damage per hit. At 2 attacks per
        // second the example bounds become about 16 to 17 and 18.5 to 20.
        minMin /= attackSpeed;
        minMax /= attackSpeed;

        // The final minimum is drawn between its two rolled bounds and rounded. With the example
        // numbers it lands near 16 to 20.
        float finalMin = Mathf.RoundToInt( UnityEngine.Random.Range( minMin, minMax ) );


        min = (43 + Mathf.Pow( ilvl, 1.577f ) ) * qualityScale;
        max = (46 + Mathf.Pow( ilvl, 1.58f ) ) * qualityScale;
        if ( twoHanded )
        {
            min *= 2.1f;
            max *= 2.1f;
        }
        maxMin = UnityEngine.Random.Range( min, max );


        min = (49 + Mathf.Pow( ilvl, 1.587f ) ) * qualityScale;
        max = (53 + Mathf.Pow( ilvl, 1.6f ) ) * qualityScale;
        if ( twoHanded )
        {
            min *= 2.1f;
            max *= 2.1f;
        }
        maxMax = UnityEngine.Random.Range( min, max );

        maxMin /= attackSpeed;
        maxMax /= attackSpeed;

        // The maximum is built the same way from higher base constants, so at equal level and
        // quality it sits above the minimum.
        float finalMax = Mathf.RoundToInt( UnityEngine.Random.Range( maxMin, maxMax ) );

        return new Vector2( finalMin, finalMax );
    }

    /// <summary>
    /// Fifteen equal weights, with the index shifted by one, so every named legendary affix is
    /// equally likely and NONE never results.
    /// </summary>
    private static LegendaryAffix RollForLegendaryAffix()
    {
        float[] fuzzyInput = new float[15];
        for ( int i = 0; i < fuzzyInput.Length; i++ )
        {
            fuzzyInput[i] = 1f;
        }
        return (LegendaryAffix) ( FuzzyLogic.ChooseState( fuzzyInput.Length, fuzzyInput, true ) + 1 ); // skip NONE
    }
    #endregion

	#region GLYPHS
	private static Glyph RollForGlyph()
	{
		// This helper includes its upper bound, giving 0 to 8, which matches the nine
		// Glyph values after None.
		return (Glyph)NGUITools.RandomRange( 0, 8 );
	}
	#endregion

    # region NAME GENERATION
    /// <summary>
    /// The localisation key is the slot name plus the tier number, for example "helm3". Slots
    /// without a case return string.Empty.
    /// </summary>
    public static string GetItemSlotName( ItemSlot slot, int tier )
    {
        switch ( slot )
        {
            case( ItemSlot.Helm ):
                return Localization.instance.Get( "helm" + tier );
            case( ItemSlot.Chest ):
                return Localization.instance.Get( "chest" + tier );
            case( ItemSlot.Gloves ):
                return Localization.instance.Get( "gloves" + tier );
            case( ItemSlot.Legs ):
                return Localization.instance.Get( "legs" + tier );
            case( ItemSlot.Boots ):
                return Localization.instance.Get( "boots" + tier );
            default:
                return string.Empty; 
        }
    }

    /// <summary>
    /// Builds a display name from localisation keys according to the item's runtime class. Other
    /// classes, such as glyphs, get null.
    /// </summary>
    public static string GenerateName( InvAffixItem item, int lootSpawnerLevel )
    {
        // The legendary subclass is checked first, so a legendary weapon is named only by its
        // affix key and takes no quality prefix.
        if ( item is InvHeldEquipmentItem )
        {
            if ( item is InvHeldEquipmentItem_Legendary )
            {
                return Localization.instance.Get( "legendaryAffix" + (int)((InvHeldEquipmentItem_Legendary)item).legendaryAffix );
            }

            // Rolled weapons are named as quality prefix, tier and type. Starting gear uses fixed
            // shield or weapon keys instead.
            if ( !((InvHeldEquipmentItem)item).isStartingGear )
            {
                return GetEquipmentPrefix( item.quality ) + " " + GetWeaponName( ((InvHeldEquipmentItem)item).heldType, ((InvHeldEquipmentItem)item).tier );
            }
            
            if(((InvHeldEquipmentItem)item).heldType == InvHeldEquipmentItem.HeldItemType.SHIELD)
            {
                return Localization.instance.Get( "startingGearShield" );
            }

            return Localization.instance.Get( "startingGearWeapon" );
        }
        else if ( item is InvEquipmentItem )
        {
            // Rings and amulets use only a quality prefix and a fixed noun, with no tier. Other
            // armour adds the tier name unless it is starting gear.
            ItemSlot itemSlot = ((InvEquipmentItem)item).Slot;
            if ( itemSlot == ItemSlot.Ring )
            {
                return GetEquipmentPrefix( item.quality ) + " " + Localization.instance.Get( "ring" );
            }

            if ( itemSlot == ItemSlot.Neck )
            {
                return GetEquipmentPrefix( item.quality ) + " " + Localization.instance.Get( "amulet" );
            }

            if ( !((InvEquipmentItem)item).isStartingGear )
            {
                return GetEquipmentPrefix( item.quality ) + " " + GetArmorName( itemSlot, ((InvEquipmentItem)item).tier );
            }
            
            return Localization.instance.Get( "startingGearPrefix" ) + " " + GetItemSlotName( ((InvEquipmentItem)item).Slot, ((InvEquipmentItem)item).tier );
        }
        else if ( item is InvGem )
        {
            // Gem names are built from up to three parts: a prefix, the socket type and a suffix.
            // With one affix the prefix comes from quality, and with two or more it comes from the
            // first affix, while the suffix comes from the first or second affix.
            string _gemAffix = null;
            string _gemSuffix = null;
            string _gemTypeString = null;

            _gemTypeString = Localization.instance.Get( "gemType" + (int)((InvGem)item).socketType );

            ItemAffix[] affixes = item.affixes.ToArray();
            // A gem with no affixes returns at once with a quality prefix and the type, and has no
            // suffix.
            if ( affixes.Length < 1 ) // if there is no name?
            {
                _gemAffix = GenerateGemPrefix_Quality( item.quality );
                return _gemAffix + " " + _gemTypeString;
            }
            else if ( affixes.Length == 1 )
            {
                _gemAffix = GenerateGemPrefix_Quality( item.quality );
                _gemSuffix = GenerateGemSuffix( affixes[ 0 ].affixType );
            }
            else
            {
                _gemAffix = GenerateGemPrefix_Affix( affixes[ 0 ].affixType );
                _gemSuffix = GenerateGemSuffix( affixes[ 1 ].affixType );
            }

            if ( ((InvGem)item).isPrismatic )
            {
                return Localization.instance.Get( "prismaticLabel" ) + " " + _gemAffix + " " + _gemTypeString + " " + _gemSuffix;
            }
            else
            {
                return _gemAffix + " " + _gemTypeString + " " + _gemSuffix;
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Qualities without a case, such as None, fall back to the enum name instead of a localised
    /// string.
    /// </summary>
    private static string GenerateGemPrefix_Quality( ItemQuality quality )
    {
        switch ( quality )
        {
            case ( ItemQuality.Common ):
                return Localization.instance.Get( "gemPrefix_quality_common" );
            case ( ItemQuality.Magic ):
                return Localization.instance.Get( "gemPrefix_quality_magic" );
            case ( ItemQuality.Rare ):
                return Localization.instance.Get( "gemPrefix_quality_rare" );
            case ( ItemQuality.Epic ):
                return Localization.instance.Get( "gemPrefix_quality_epic" );
            case ( ItemQuality.Legendary ):
                return Localization.instance.Get( "gemPrefix_quality_legendary" );
            default:
                return quality.ToString();
        }
    }

    /// <summary>
    /// The key embeds the affix's integer value, for example "gemPrefix_affix44" for CritRating.
    /// </summary>
    private static string GenerateGemPrefix_Affix( AffixType affixToBaseOn )
    {
        return Localization.instance.Get( "gemPrefix_affix" + (int) affixToBaseOn );
    }

    private static string GenerateGemSuffix( AffixType affixToBaseOn )
    {
        return Localization.instance.Get( "gemSuffix" + (int) affixToBaseOn );
    }

    /// <summary>
    /// Same fallback as the gem prefix: an unknown quality returns its enum name.
    /// </summary>
    public static string GetEquipmentPrefix( ItemQuality quality )
    {
        switch ( quality )
        {
            case ( ItemQuality.Common ):
                return Localization.instance.Get( "equipPrefix_common" );
            case ( ItemQuality.Magic ):
                return Localization.instance.Get( "equipPrefix_magic" );
            case ( ItemQuality.Rare ):
                return Localization.instance.Get( "equipPrefix_rare" );
            case ( ItemQuality.Epic ):
                return Localization.instance.Get( "equipPrefix_epic" );
            case ( ItemQuality.Legendary ):
                return Localization.instance.Get( "equipPrefix_legendary" );
            default:
                return quality.ToString();
        }
    }

	/// <summary>
	/// Combines a tier word that depends on difficulty with the slot name. A difficulty without a
	/// case leaves the tier word empty, so the result starts with a space.
	/// </summary>
	public static string GetArmorName( ItemSlot slot, int itemTier )
    {
        string tierPart = string.Empty;
		string slotPart = GetItemSlotName( slot, itemTier );
        switch ( Constants.gameDifficulty )
        {
            case( Constants.Difficulty.NORMAL ):
                tierPart = Localization.instance.Get( "equip" + itemTier + "_normal" );
                break;
            case( Constants.Difficulty.HARD ):
                tierPart = Localization.instance.Get( "equip" + itemTier + "_hard" );
                break;
            case( Constants.Difficulty.VERY_HARD ):
                tierPart = Localization.instance.Get( "equip" + itemTier + "_veryHard" );
                break;
        }
        return tierPart + " " + slotPart;
    }

    public static string GetArmorDescription( int itemTier )
    {
        return Localization.instance.Get( "armorDesc" + itemTier );
    }

	/// <summary>
	/// Builds the tier word the same way as GetArmorName. The type word comes from a key made of
	/// the type and the tier, for example "staff2".
	/// </summary>
	public static string GetWeaponName( InvHeldEquipmentItem.HeldItemType heldType, int itemTier )
    {
        string tierPart = string.Empty;
        string typePart = string.Empty;
        switch ( Constants.gameDifficulty )
        {
            case( Constants.Difficulty.NORMAL ):
                tierPart = Localization.instance.Get( "equip" + itemTier + "_normal" );
                break;
            case( Constants.Difficulty.HARD ):
                tierPart = Localization.instance.Get( "equip" + itemTier + "_hard" );
                break;
            case( Constants.Difficulty.VERY_HARD ):
                tierPart = Localization.instance.Get( "equip" + itemTier + "_veryHard" );
                break;
        }

        switch ( heldType )
        {
            case( InvHeldEquipmentItem.HeldItemType.ONE_HAND_SWORD ):
                typePart = Localization.instance.Get( "oneHandSword" + itemTier );
                break;
            case( InvHeldEquipmentItem.HeldItemType.SHIELD ):
                typePart = Localization.instance.Get( "shield" + itemTier );
                break;
            case( InvHeldEquipmentItem.HeldItemType.STAFF ):
                typePart = Localization.instance.Get( "staff" + itemTier );
                break;
            case( InvHeldEquipmentItem.HeldItemType.TWO_HAND_MACE ):
                typePart = Localization.instance.Get( "mace" + itemTier );
                break;
            case( InvHeldEquipmentItem.HeldItemType.TWO_HAND_SWORD ):
                typePart = Localization.instance.Get( "twoHandSword" + itemTier );
                break;
            case( InvHeldEquipmentItem.HeldItemType.WAND ):
                typePart = Localization.instance.Get( "wand" + itemTier );
                break;
        }

        return tierPart + " " + typePart;
    }

    public static string GetWeaponDescription( int itemTier )
    {
        return Localization.instance.Get( "weaponDesc" + itemTier );
    }
    #endregion
    #region STARTING GEAR
    /// <summary>
    /// Builds the fixed starting kit: five Common level-1 armour pieces with set armour values in
    /// array slots 0 to 4, and a level-1 Common two-handed sword at tier 0 in slot 5. All six are
    /// marked as starting gear and not new.
    /// </summary>
    public static InvEquipmentItem[] GenerateStartingGear()
    {
        InvEquipmentItem[] gear = new InvEquipmentItem[6];
        // Because i + 3 runs from 3 to 7, the loop creates exactly Helm, Chest, Gloves, Legs and
        // Boots.
        for ( int i = 0; i < 5; ++i ) //armored gear assignment
        {
            gear[ i ] = new InvEquipmentItem( (ItemSlot)( i + 3 ), 1, ItemQuality.Common, 0 );

            int armor = 0;
            switch ( gear[ i ].Slot )
            {
                case ( ItemSlot.Helm ):
                    armor = 25;
                    break;
                case ( ItemSlot.Chest ):
                    armor = 70;
                    break;
                case ( ItemSlot.Gloves ):
                    armor = 15;
                    break;
                case ( ItemSlot.Legs ):
                    armor = 40;
                    break;
                case ( ItemSlot.Boots ):
                    armor = 25;
                    break;
                default:
                    armor = 10;
                    break;
            }

            gear[ i ].AddAffix( AffixType.Armor, armor );
            gear[ i ].isNew = false;

            RollForArmorIconName( gear[ i ] );

            gear[ i ].name = Localization.instance.Get( "startingGearPrefix" ) + " " + GetItemSlotName( gear[ i ].Slot, 0 );
            gear[ i ].isStartingGear = true;
        }


        // The tier is passed explicitly as 0, so the tier roll is skipped. The name set by
        // RollNewHeldItem is then replaced.
        InvHeldEquipmentItem weapon = RollNewHeldItem( 1, ItemQuality.Common, InvHeldEquipmentItem.HeldItemType.TWO_HAND_SWORD, 0 );
        weapon.name = "Jane's Sword";
        weapon.isNew = false;
        weapon.isStartingGear = true;
        gear[ 5 ] = weapon;

        return gear;
    }
    #endregion



    /// <summary>
    /// Scores every eligible drop near the player. If at least two qualify, it rolls one new item
    /// from the total, locks the source drops, spawns the result at the player and starts
    /// ConsumeRoutine. Otherwise it shows a failure message.
    /// </summary>
    private void ConsumeLoot_Internal()
    {
        if ( _droppedLootDictionary.Count > 0 )
        {
            int consumeCount = 0;
            int consumeValue = 0;
            ItemQuality highestQuality = ItemQuality.Common;

            List<DroppedLootContainer > consumeList = new List< DroppedLootContainer >();

            // Consume all loot that is rendered and within tick distance
            foreach ( KeyValuePair< int, DroppedLootContainer > lootDrop in _droppedLootDictionary )
            {
                // Eligible drops must be in range, currently rendered with a live drop object, not
                // already in a consume, not the result of an earlier consume, and not flagged
                // needFree.
                if ( Vector3.Distance( ActorManager.Player.transform.position, lootDrop.Value.position ) <= Constants.LOOT_VISIBLE_RANGE
                    && lootDrop.Value.beingRendered && !lootDrop.Value.controlledByConsume && !lootDrop.Value.isResultOfConsume
                    && lootDrop.Value.drop != null && !lootDrop.Value.drop.needFree )
                {
                    consumeCount++;
                    consumeList.Add( lootDrop.Value );
                    // Scores are Common 1, Magic 3, Rare 9, Epic 30 and Legendary 100. For
                    // example, Common, Magic and two Rare drops sum to 22, with Rare as the
                    // highest quality.
                    switch ( lootDrop.Value.item.quality )
                    {
                        case ( ItemQuality.Common ):
                            consumeValue += 1;
                            break;
                        case ( ItemQuality.Magic ):
                            consumeValue += 3;
                            if ( highestQuality < ItemQuality.Magic )
                            {
                                highestQuality = ItemQuality.Magic;
                            }
                            break;
                        case ( ItemQuality.Rare ):
                            consumeValue += 9;
                            if ( highestQuality < ItemQuality.Rare )
                            {
                                highestQuality = ItemQuality.Rare;
                            }
                            break;
                        case ( ItemQuality.Epic ):
                            consumeValue += 30;
                            if ( highestQuality < ItemQuality.Epic )
                            {
                                highestQuality = ItemQuality.Epic;
                            }
                            break;
                        case ( ItemQuality.Legendary ):
                            consumeValue += 100;
                            if ( highestQuality < ItemQuality.Legendary )
                            {
                                highestQuality = ItemQuality.Legendary;
                            }
                            break;
                    }
                }
            }

            // A single eligible drop is not enough: at least two must be merged, otherwise the
            // failure message is shown.
            if ( consumeCount > 1 && consumeValue > 0 )
            {
                AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/alll_action_sfx_consume"), 1.0f, 1.0f, 0.0f);
                // The new item's level is near the player's level, and its quality comes from the
                // consume band of the summed value, floored at the highest quality that was
                // consumed.
                InvBaseItem newItem = GetConsumeItem( consumeValue, highestQuality );
                if ( newItem != null )
                {
                    // Lock items passed to consume routine
                    for ( int i = 0; i < consumeList.Count; ++i )
                    {
                        // Locking stops Tick from ticking these drops or returning them to the
                        // pool while ConsumeRoutine animates and removes them.
                        consumeList[ i ].controlledByConsume = true;
                    }

                    // Add telemetry data
                    Dictionary<string,string> eventParams = new Dictionary<string, string>();
                    // The telemetry event records the input value, the best quality consumed and
                    // the quality that resulted.
                    eventParams.Add( "consumeValue", consumeValue.ToString());
                    eventParams.Add( "highestQuality", highestQuality.ToString());
                    eventParams.Add( "resultingQuality", newItem.quality.ToString());
                    FlurryAndroid.logEvent("consume_Used", eventParams);

                    BaseMapData.MapDataContainer mapContainer = GameManager.GetCurrentMapDataContainer();
                    if(mapContainer != null) { mapContainer.consumes++; }

                    // Make new drop object
                    DroppedLootContainer dropContainer = CreateLootDropFromItem( newItem, ActorManager.Player.transform.position );
                    dropContainer.controlledByConsume = true;
                    dropContainer.isResultOfConsume = true;
                    // Set new one at Jane's hips, move consumed loot towards the hips - when they arrive, dolly zoom, make the new one pop up and move it up to 'equip'
                    ManagedCoroutine.Create( ConsumeRoutine( consumeList.ToArray(), dropContainer, consumeValue ) );

                    if(onConsumeUsedEvent != null){
						onConsumeUsedEvent();
                    }
                }
            }
            else
            {
                ShowConsumeFailMessage();
            }
        }
        else
        {
            ShowConsumeFailMessage();
        }
    }

    /// <summary>
    /// The message pauses the game, so it is shown only when the scene index is at or past the town
    /// scene, the game is not busy and no generic menu is open. OnConsumeInformativeClosed resumes
    /// play.
    /// </summary>
    private void ShowConsumeFailMessage()
    {
        // Only show if can actually pause
        if ( Application.loadedLevel >= Constants.TOWN_SCENE && !GameManager.IsBusy && !InterfaceManager.genericMenuIsOpen )
        {
            GameManager.PauseGame();
            string message = Localization.instance.Get( "informative18" );
            InterfaceManager.GetInstance().ShowInformativeMenu( message, OnConsumeInformativeClosed, string.Empty, 1f );
        }
    }

    private void OnConsumeInformativeClosed()
    {
        GameManager.ResumeGame();
    }

    /// <summary>
    /// The weight index is cast to ItemType, so 0 is Armor, 1 Gem, 2 Glyph (weight 0) and 3
    /// HeldItem. The switch builds an armour, gem or held item from the consume value.
    /// </summary>
    private InvBaseItem GetConsumeItem( int consumeValue, ItemQuality highestQuality )
    {
        float[] fuzzyInput = new float[4];
        fuzzyInput[0] = 0.37f; // armor
        fuzzyInput[1] = 0.26f; // held item
        fuzzyInput[2] = 0f; // gem
        fuzzyInput[3] = 0.37f; // glyph;

        ItemType itemTypeToMake = (ItemType) FuzzyLogic.ChooseState( fuzzyInput.Length, fuzzyInput, true );
        switch ( itemTypeToMake )
        {
            case( ItemType.Armor ):
                return RollNewArmorItem_Consume( consumeValue, highestQuality );
            case( ItemType.Gem ):
                return RollNewGem_Consume( consumeValue, highestQuality );
            case( ItemType.HeldItem ):
                return RollNewHeldItem_Consume( consumeValue, highestQuality );
        }
        return null;
    }

    /// <summary>
    /// Animates a consume in stages. It lifts the new drop, sends trail particles from each
    /// consumed drop to the player's chest over 0.4 s and removes the consumed drops. It then
    /// lowers the new drop over 0.5 s while filling the meter, unlocks it, and finally hides the
    /// text and meter.
    /// </summary>
    private IEnumerator ConsumeRoutine ( DroppedLootContainer[] consumed, DroppedLootContainer awarded, int consumeValue )
    {
        // Make sure booty can not roll/whatever - I don't know why I used the nav mesh agent for that
        if ( awarded.drop.GetComponent< NavMeshAgent >() )
        {
            awarded.drop.GetComponent< NavMeshAgent >().enabled = false;
        }

        // Lift the loot drop object off of the ground
        awarded.drop.transform.position = new Vector3( awarded.position.x, awarded.position.y + 50f, awarded.position.z );

        // Show hud meter, set to 0
        InterfaceManager.GetInstance().HUD.ShowConsumeMeter(false);
        InterfaceManager.GetInstance().HUD.SetConsumeSliderValue(0);

        List< SoldaTia.MoveContainer > _particles = new List< SoldaTia.MoveContainer >();

        // Each consumed drop gets a burst particle and a trail particle. Its id is queued through
        // RemoveLootDrop, which also returns its drop object to the pool.
        for ( int i = 0; i < consumed.Length; ++i )
        {
            // Spawn 'bling' particle
            ParticleManager.GetInstance().SpawnParticle("Particles/Consume_Item", consumed[i].position, Quaternion.identity, true, null, true);

            // Make Jane's Trail
            _particles.Add( new SoldaTia.MoveContainer
            {
                startPos = consumed[i].position,
                endPos = Vector3.zero,
                obj = ParticleManager.GetInstance().SpawnParticle("Particles/Consume_Trail", consumed[i].position, Quaternion.identity, true, null, true)
            } );
            
            // Remove them from active system
            RemoveLootDrop(consumed[i].drop.LootId);
        }

        // FuzzyLogic.IsItMin turns the remaining time into a blend factor for Vector3.Lerp. The
        // target is read from the player's chest every frame, so the trails follow a moving
        // player.
        float moveTime = 0.4f;
        while ( moveTime > 0 )
        {
            moveTime -= Time.deltaTime;
            float fuzzyTime = FuzzyLogic.IsItMin( moveTime, 0, 0.4f, true );

            for ( int i = 0; i < _particles.Count; ++i )
            {
                _particles[i].obj.transform.position = Vector3.Lerp( _particles[i].startPos, ActorManager.Player.chest.position, fuzzyTime );
            }
            yield return null;
        }

        // Remove Objects
        for ( int i = 0; i < _particles.Count; ++i )
        {
            _particles[ i ].obj.GetComponent< ReuseableParticle >().Stop();
        }
        _particles.Clear();
        _particles = null;

        // Move object to Jane's chest
        ParticleManager.GetInstance().SpawnParticle("Particles/Consume_Jane", ActorManager.Player.chest.position, Quaternion.identity, (ActorManager.Player.chest!=null), null, true);

        yield return new WaitForSeconds(0.1f);


        // Show text, fill the meter as we drop the object down
        string consumeText = Localization.instance.Get( "consume1" );

        // The text and meter fill follow the same thresholds as RollForQuality. For example, a
        // value of 22 shows "consume3" and fills to 0.5, while a value below 8 keeps "consume1"
        // and leaves the meter at 0.
        float sliderVal = 0f;

        if ( consumeValue >= CONSUME_LEGENDARY_VALUE )
        {
            consumeText = Localization.instance.Get( "consume5" );
            sliderVal = 1f;
        }
        else if ( consumeValue >= CONSUME_EPIC_VALUE )
        {
            consumeText = Localization.instance.Get( "consume4" );
            sliderVal = 0.75f;
        }
        else if ( consumeValue >= CONSUME_RARE_VALUE )
        {
            consumeText = Localization.instance.Get( "consume3" );
            sliderVal = 0.5f;
        }
        else if ( consumeValue >= CONSUME_MAGIC_VALUE )
        {
            consumeText = Localization.instance.Get( "consume2" );
            sliderVal = 0.25f;
        }

        InterfaceManager.GetInstance().HUD.ShowConsumeText(consumeText);

        moveTime = 0.5f;

        // The loop stops early if the awarded container or its drop is gone, so a drop removed
        // mid-animation is not moved.
        while ( moveTime > 0 )
        {
            if ( awarded == null || awarded.drop == null)
            {
                break;
            }

            moveTime -= Time.deltaTime;
            float fuzzyTime = FuzzyLogic.IsItMin( moveTime, 0, 0.5f, true );
            Vector3 pos = awarded.drop.transform.position;
            pos.y = SoldaTia.Ease( SoldaTia.EasingMode.EaseInQuad, awarded.position.y + 50f, -50f, fuzzyTime );

            awarded.drop.transform.position = pos;

            // The meter is filled only when there is a target above 0. FuzzyLogic.Defuzzify maps
            // the blend factor onto 0 to sliderVal.
            if ( sliderVal > 0 )
            {
                InterfaceManager.GetInstance().HUD.SetConsumeSliderValue( FuzzyLogic.Defuzzify( fuzzyTime, 0, sliderVal ) );
            }
            yield return null;
        }

        // Reset loot drop to ground
        if ( awarded.drop.GetComponent< NavMeshAgent >() ) // make sure it can roll around again - I don't know why I used the nav mesh agent for that
        {
            awarded.drop.GetComponent< NavMeshAgent >().enabled = true;
        }

        // Unlock system / Free loop object if someone else wants it
        if ( awarded != null )
        {
            // Resetting the stored position to the player's feet and clearing the lock hands the
            // drop back to Tick, which resumes saving its pose and ticking it.
            awarded.position = ActorManager.Player.transform.position;
            awarded.controlledByConsume = false;
        }

        // The text stays up for 2 seconds and the meter for another 0.4 seconds before each is
        // hidden.
        yield return new WaitForSeconds(2f);

        InterfaceManager.GetInstance().HUD.HideConsumeText();

        yield return new WaitForSeconds(0.4f);

        InterfaceManager.GetInstance().HUD.HideConsumeMeter();

        yield break;
    }

    #region REROLL

    /// <summary>
    /// Rerolls a weapon's stats while keeping its type, quality, level and tier. The attack speed
    /// is rolled first because the damage roll divides by it. The affixes are then rebuilt as in
    /// RollNewHeldItem, and the mesh, icon and name are reassigned. A null weapon is ignored.
    /// </summary>
    public static void RerollWeapon( InvHeldEquipmentItem weapon )
    {
        if(weapon!=null) {
            // Clearing the affixes before adding the new ones means the shield's armour and block
            // chance, or the weapon's damage, are never duplicated.
            weapon.RollAttackSpeed();
            weapon.affixes.Clear();

            ItemAffix newAffix = new ItemAffix();
            if ( weapon.heldType == InvHeldEquipmentItem.HeldItemType.SHIELD )
            {
                newAffix.affixType = AffixType.Armor;
                newAffix.rolledAmount = RollForEquipmentArmorAmount( weapon.quality, weapon.Slot, weapon.itemLevel );

                float min = 0f;
                float max = 0f;
                switch( weapon.quality )
                {
                    case ( ItemQuality.Common ):
                    {
                        min = 2f;
                        max = 10f;
                        break;
                     }
                    case ( ItemQuality.Magic ):
                    {
                        min = 5f;
                        max = 15f;
                        break;
                     }
                    case ( ItemQuality.Rare ):
                    {
                        min = 10f;
                        max = 20f;
                        break;
                     }
                    case ( ItemQuality.Epic ):
                    {
                        min = 15f;
                        max = 25f;
                        break;
                     }
                    case ( ItemQuality.Legendary ):
                    {
                        min = 30f;
                        max = 35f;
                        break;
                     }
                }

                weapon.AddAffix( AffixType.Block_Chance, Mathf.RoundToInt( UnityEngine.Random.Range( min, max ) ) );
            }
            else
            {
                newAffix.affixType = AffixType.Damage;
                newAffix.printMinMax = true;

                Vector2 dmg = RollWeaponDmg( weapon.quality, weapon.itemLevel, weapon.attackSpeed, weapon.RequiresTwoHands());
                newAffix.minAmount = (int) dmg.x;
                newAffix.maxAmount = (int) dmg.y;
            }

            if ( newAffix != null )
            {
                weapon.affixes.Add( newAffix );
            }

            RollForWeaponMeshAndIcon( weapon );
            weapon.name = GenerateName( weapon, weapon.itemLevel );
        }
    }

    /// <summary>
    /// Rerolls every affix on a gem while keeping its socket, quality, prismatic flag and level.
    /// The affix count follows quality again, and the name is rebuilt from the new affixes.
    /// </summary>
    public static void RerollGem( InvGem gem )
    {
        gem.affixes.Clear();
        int numAffixes = RollForAffixNumber( gem.quality );

        for ( int j = 0; j < numAffixes; ++j )
        {
            AffixType affixType = AffixType.None;
            int rolledAmount = 0;

            if ( !gem.isPrismatic )
            {
                affixType = RollForAffixType( gem.socketType );
                rolledAmount = Mathf.RoundToInt( RollForAffixAmount( gem.socketType, affixType, gem.quality, gem.itemLevel ) );
            }
            else
            {
                //prismatic
                affixType = RollForAffixType();
                rolledAmount = Mathf.RoundToInt( RollForAffixAmount( affixType, gem.quality, gem.itemLevel ) );
            }

            gem.AddAffix( affixType, rolledAmount );
        }

        gem.name = GenerateName( gem, gem.itemLevel );
    }
    #endregion
	/// <summary>
	/// Writes an item's main fields to the console. The equipment branch prints only its first
	/// affix, so the item must have at least one affix.
	/// </summary>
	private static void PrintItem( InvBaseItem item )
    {
        // For debugging drop/naming system changes. PrintItem( item ) to see what dropped in console
        Debug.Log("-------------------------------------------------------------------------------");
        if ( item is InvEquipmentItem )
        {
            Debug.Log( "Name: " + item.name );
            Debug.Log( "Slot: " + ((InvEquipmentItem)item).Slot );
            Debug.Log( "Quality: " + item.quality );
            Debug.Log( ((InvEquipmentItem)item).affixes[ 0 ].affixType.ToString() + ": " + ((InvEquipmentItem)item).affixes[ 0 ].rolledAmount );
        }
        else if ( item is InvGem )
        {
            Debug.Log( "Name: " + item.name );
            Debug.Log( "Socket Type: " + ((InvGem)item).socketType );
            Debug.Log( "Quality: " + item.quality );
            Debug.Log( "# of Affixes: " + ((InvGem)item).affixes.Count );
            Debug.Log( "Affixes: " );
            for ( int j = 0; j < ((InvGem)item).affixes.Count; ++j )
            {
                Debug.Log( "Affix Type: " + ((InvGem)item).affixes[ j ].affixType + "       Amount: " + ((InvGem)item).affixes[ j ].rolledAmount );
            }
        }
        else if ( item is InvGlyph )
        {
            Debug.Log( "Name: " + item.name );
            Debug.Log( "Glyph: " + ((InvGlyph)item).glyph.ToString() );
        }
        Debug.Log("-------------------------------------------------------------------------------");
    }

    #region MISC CONTAINERS
    /// <summary>
    /// World state for one loot pile. The item, position and rotation persist while drop holds a
    /// pooled object only when the pile is in range. The flags tell Tick and the consume code who
    /// owns the pile right now.
    /// </summary>
    public class DroppedLootContainer
    {
        public BaseDrop drop;
        public InvBaseItem item;
        public Vector3 position;
        public Quaternion rotation;
        public bool beingRendered;
        /// <summary>
        /// While this is set, Tick neither ticks the drop nor pools it, and ConsumeLoot_Internal
        /// will not pick the pile. ConsumeRoutine clears it for the awarded drop when its animation
        /// ends.
        /// </summary>
        public bool controlledByConsume;
        public bool isResultOfConsume;
    }

    /// <summary>
    /// World state for one gold pile. It follows the same render-and-pool rules as loot but has no
    /// consume flags.
    /// </summary>
    public class DroppedGoldContainer
    {
        public BaseDrop drop;
        public uint amount;
        public Vector3 position;
        public Quaternion rotation;
        public bool beingRendered;
    }
    #endregion





}
