/*
 * Models a held weapon or shield as an inventory item, storing its held kind and a randomly rolled
 * attack speed, and deriving sell price, equipped mesh, loot-drop mesh reference and sockets from
 * that kind plus quality, item level and tier. The public constructor hands the HeldItem slot to
 * the base class and then rolls attack speed, whose range depends on RequiresTwoHands.
 * Serialization appends heldType and attackSpeed after the base data and reads them back by key,
 * then rebuilds the name from the restored fields. The equipped attachment and the loot-drop mesh
 * reference are looked up on first read and cached in backing fields that the setters can
 * overwrite.
 */
using UnityEngine;
using System.Runtime.Serialization;
using System.Collections.Generic;

/// <summary>
/// An inventory item of most of the main weapons (swords, maces, and staves).
/// </summary>
[System.Serializable]
public class InvHeldEquipmentItem : InvEquipmentItem, ISerializable
{
    
    public enum HeldItemType
    {
        /// <summary>
        /// NONE at -1 keeps the real kinds numbered from 0; heldType is saved as its int value, so
        /// reordering or inserting members changes how existing saved data decodes.
        /// </summary>
        NONE = -1,
        ONE_HAND_SWORD,
        SHIELD,
        TWO_HAND_MACE,
        TWO_HAND_SWORD,
        STAFF,
        WAND
    }

    public HeldItemType heldType;     //the type of held item. Does NOT include legendary item.

    /// <summary>
    /// Rolled by RollAttackSpeed: 1.6 to 2.0 for one-handed kinds, 0.9 to 1.3 for two-handed ones.
    /// </summary>
    public float attackSpeed; //The attack speed factor of the held item. Decreases cooldown of attacker
    
    
    /// <summary>
    /// Default constructor, REQUIRED FOR DESERIALIZATION
    /// </summary>
    protected InvHeldEquipmentItem()
    {
    }

    /// <summary>
    /// Construct an item of the given type, item level, and quality
    /// </summary>
    /// <param name="heldType"></param>
    /// <param name="iLvl"></param>
    /// <param name="quality"></param>
    public InvHeldEquipmentItem(InvHeldEquipmentItem.HeldItemType heldType, int iLvl, LootManager.ItemQuality quality, int tier)
        : base(LootManager.ItemSlot.HeldItem, iLvl, quality, tier)
    {
        // heldType has to be set before RollAttackSpeed, because the roll reads it through
        // RequiresTwoHands.
        this.heldType = heldType;
        RollAttackSpeed();
    }

    /// <summary>
    /// Restores fields through the SetObjectData override chain instead of the rolling constructor,
    /// so the saved attack speed comes back instead of a new roll.
    /// </summary>
    public InvHeldEquipmentItem(SerializationInfo info, StreamingContext context)
    {
        SetObjectData(info, context);
    }

    /// <summary>
    /// Forwards to the protected overridable GetObjectData so subclasses can add their own values
    /// by overriding it.
    /// </summary>
    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
    {
        GetObjectData(info);
    }

    public override uint SellPrice
    {
        get
        {
            // Example: a Rare one-handed sword at item level 10 gives 10^1.875 ≈ 74.99, then (21 +
            // 74.99) × 1.1 ≈ 105.59, and the uint cast truncates that to 105. Common and any
            // quality not listed keep a factor of 1.
            float qualityFactor = 1f;

            if (quality == LootManager.ItemQuality.Magic)
                qualityFactor = 1.05f;
            else if (quality == LootManager.ItemQuality.Rare)
                qualityFactor = 1.1f;
            else if (quality == LootManager.ItemQuality.Epic)
                qualityFactor = 1.15f;
            else if (quality == LootManager.ItemQuality.Legendary)
                qualityFactor = 1.3f;

            // Shields are checked first. Two-handed kinds use base 24 and exponent 1.9, and every
            // other kind, including NONE, uses base 21 and exponent 1.875.
            if (this.heldType == HeldItemType.SHIELD)
                return (uint)((21f + Mathf.Pow(itemLevel, 1.85f)) * qualityFactor);
            else if (RequiresTwoHands())
                return (uint)((24f + Mathf.Pow(itemLevel, 1.9f)) * qualityFactor);
            else
                return (uint)((21f + Mathf.Pow(itemLevel, 1.875f)) * qualityFactor);
        }
    }

    /// <summary>
    /// Retrieve the mesh attachment for this item.
    /// Uses dictionary lookup in LootManager based on heldType
    /// </summary>
    public override UnityEngine.Object attachment
    {
        get
        {
            // Uses Unity's object truthiness, so an unset or destroyed object triggers the lookup
            // again. For NONE no case matches, the field stays as it was, and the lookup is
            // retried on the next read.
            if (!_attachment)
            {
                
                switch (this.heldType)
                {
                    case (HeldItemType.ONE_HAND_SWORD):
                        _attachment = LootManager.oneHandSwords.GetAttachment(tier);
                        break;
                    case (HeldItemType.SHIELD):
                        _attachment = LootManager.shields.GetAttachment(tier);
                        break;
                    case (HeldItemType.STAFF):
                        _attachment = LootManager.staves.GetAttachment(tier);
                        break;
                    case (HeldItemType.TWO_HAND_MACE):
                        _attachment = LootManager.twoHandMaces.GetAttachment(tier);
                        break;
                    case (HeldItemType.TWO_HAND_SWORD):
                        _attachment = LootManager.twoHandSwords.GetAttachment(tier);
                        break;
                    case (HeldItemType.WAND):
                        _attachment = LootManager.wands.GetAttachment(tier);
                        break;
                }
            }
            return _attachment;
        }
        set { _attachment = value; }
    }

    /// <summary>
    /// Retrieve mesh reference for loot drop (usually the same object as the one that is equipped).
    /// </summary>
    public override string lootDropMeshRef
    {
        get
        {
            // Only a null field triggers the lookup, so the map checks below use whichever map is
            // current at the first read, and the result sticks for later reads.
            if (_lootDropMeshRef == null)
            {
                // Outside town and boss maps, any quality with a non-negative int value drops as
                // the generic treasure chest mesh. The per-kind mesh is used only in town or boss
                // maps, or for a quality whose int value is negative.
                if ((int)quality >= 0 && !Constants.IsTownMap() && !Constants.IsBossMap())
                {
                    _lootDropMeshRef = ("LootDrops/Meshes/TreasureChest/treasureChest_dropMesh");
                }
                else
                {
                    switch (this.heldType)
                    {
                        case (HeldItemType.ONE_HAND_SWORD):
                            _lootDropMeshRef = (LootManager.oneHandSwords.GetLootDropMeshRef(tier));
                            break;
                        case (HeldItemType.SHIELD):
                            _lootDropMeshRef = (LootManager.shields.GetLootDropMeshRef(tier));
                            break;
                        case (HeldItemType.STAFF):
                            _lootDropMeshRef = (LootManager.staves.GetLootDropMeshRef(tier));
                            break;
                        case (HeldItemType.TWO_HAND_MACE):
                            _lootDropMeshRef = (LootManager.twoHandMaces.GetLootDropMeshRef(tier));
                            break;
                        case (HeldItemType.TWO_HAND_SWORD):
                            _lootDropMeshRef = (LootManager.twoHandSwords.GetLootDropMeshRef(tier));
                            break;
                        case (HeldItemType.WAND):
                            _lootDropMeshRef = (LootManager.wands.GetLootDropMeshRef(tier));
                            break;
                    }
                }
            }
            return _lootDropMeshRef;
        }
        set { _lootDropMeshRef = value; }
    }

    protected override void SetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.SetObjectData(info, context);
        // Keys must match those written in GetObjectData. The name is regenerated last because
        // GenerateName reads this item, and heldType and the base's itemLevel must already be
        // restored.
        this.heldType = (HeldItemType)info.GetInt32("heldType");
        attackSpeed = info.GetSingle("attackSpeed");
        name = LootManager.GenerateName(this, itemLevel);
    }

    protected override void GetObjectData(SerializationInfo info)
    {
        base.GetObjectData(info);
        info.AddValue("heldType", (int)this.heldType);
        info.AddValue("attackSpeed", attackSpeed);
    }

    /// <summary>
    /// Initialize sockets of this item. 
    /// By default, give 3. If item is legendary, give 4.
    /// </summary>
    protected override void InitializeSockets()
    {
        // For neck or ring slots, sockets become null and nothing else runs.
        if (_slot == LootManager.ItemSlot.Neck || _slot == LootManager.ItemSlot.Ring) //Neck and ring lack sockets
        {
            this.sockets = null;
            return;
        }
        
        // A quality not listed here leaves this.sockets as it was before the call.
        switch (quality)
        {
            case LootManager.ItemQuality.Common:
            case LootManager.ItemQuality.Magic:
            case LootManager.ItemQuality.Rare:
            case LootManager.ItemQuality.Epic:
                this.sockets = new Socket[3];
                break;
            case LootManager.ItemQuality.Legendary:
                this.sockets = new Socket[4];
                break;
        }

        //Socket types to assign to each new socket
        List<LootManager.SocketType> typeList = new List<LootManager.SocketType>();
        //One of each type for regular, plus one random extra for legendary
        typeList.Add(LootManager.SocketType.Defensive);
        typeList.Add(LootManager.SocketType.Offensive);
        typeList.Add(LootManager.SocketType.Stat);
        if (quality == LootManager.ItemQuality.Legendary)
        {
            // Adds a fourth entry, cast from a random int starting at 0, so a legendary item
            // always repeats one of the three socket types.
            typeList.Add((LootManager.SocketType)NGUITools.RandomRange(0, 2));
        }

        // Each socket draws a random remaining type and removes it, without replacement. This
        // relies on typeList holding at least as many entries as sockets: 3 entries for 3 sockets,
        // 4 for a legendary's 4. A regular item therefore gets Defensive, Offensive and Stat once
        // each, in random order.
        if (this.sockets != null && this.sockets.Length > 0)
        {
            for (int i = 0; i < this.sockets.Length; i++)
            {
                int rand = UnityEngine.Random.Range(0, typeList.Count);

                //first slot is socket type, and second is gem type that is available
                sockets[i] = new Socket(this, typeList[rand], null);

                typeList.RemoveAt(rand);
            }
        }
    }

    public void RollAttackSpeed()
    {
        // Unity's float Random.Range includes both ends of the range.
        if (!RequiresTwoHands())
            this.attackSpeed = UnityEngine.Random.Range(1.6f, 2.0f);
        else
            this.attackSpeed = UnityEngine.Random.Range(.9f, 1.3f);

    }

    public bool RequiresTwoHands()
    {
        // Staff counts as two-handed; shield and wand do not.
        return (this.heldType == InvHeldEquipmentItem.HeldItemType.TWO_HAND_MACE ||
            this.heldType == InvHeldEquipmentItem.HeldItemType.TWO_HAND_SWORD ||
            this.heldType == InvHeldEquipmentItem.HeldItemType.STAFF);
    }

    public override string GetPrintData()
    {
        // Enum fields print by their member names.
        string val = "Name: " + name +
            "\nHeld Type: " + heldType +
            "\nAttack Speed: " + attackSpeed +
            "\nItem Level: " + itemLevel +
            "\nQuality: " + quality;

        val += "\nAffixes:";
        if (this.affixes != null && affixes.Count > 0)
        {
            for (int i = 0; i < affixes.Count; i++)
            {
                // With printMinMax the line shows the range, such as "type: 3-7"; otherwise it
                // shows the rolled amount. Null entries print NULL, and a null or empty list
                // prints NONE.
                if (affixes[i] != null)
                    val += ("\n" + affixes[i].affixType + ": " + (affixes[i].printMinMax ? (affixes[i].minAmount + "-" + affixes[i].maxAmount) : (affixes[i].rolledAmount + "")));
                else val += "\nNULL";
            }
        }
        else val += "\nNONE";
        return val;
    }

}
