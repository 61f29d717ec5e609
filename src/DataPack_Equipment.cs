/*
 * Takes a serializable snapshot of the equipped items, plus the armor and weapon drops the player
 * has already seen. The first constructor copies InvEquipment's equipped dictionary. It then scans
 * LootManager's eight armor tier containers and six weapon containers, recording each slot/tier or
 * weapon/tier pair reported as seen. The nested containers write their enums as ints, so saved
 * data depends on those enums keeping their numeric values.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Runtime.Serialization;
[System.Serializable]
public class DataPack_Equipment : BaseDataPack, ISerializable
{
    public EquipmentDataContainer[] equipment;
    public SeenArmorContainer[] seenArmor;      // Just indices, of what was seen.
    public SeenWeaponContainer[] seenWeapons;      // Just indices, of what was seen.

    public DataPack_Equipment(InvEquipment createFrom)
    {
        // The array has exactly one element per dictionary entry, filled in the dictionary's
        // enumeration order.
        equipment = new EquipmentDataContainer[createFrom.equippedDictionary.Count];
        int equipmentCounter = 0;
        // Reused as the inner index by both the armor loop and the weapon loop below.
        int innerCounter = 0;
        foreach (var pair in createFrom.equippedDictionary)
        {
            EquipmentDataContainer container = new EquipmentDataContainer(pair.Key, pair.Value);
            equipment[equipmentCounter] = container;
            equipmentCounter++;
        }

        #region Seen Armor
        List<SeenArmorContainer> seenArmorList = new List<SeenArmorContainer>();
        equipmentCounter = 0;
        // The counter is reused as a zero-based tier index: 0 selects t1GearRef and 7 selects
        // t8GearRef. The stored tier is therefore one less than the tier name.
        for (; equipmentCounter < 8; equipmentCounter++)
        {
            // Get a reference to our tier
            LootManager.ArmorTierContainer tierContainer = null;
            switch (equipmentCounter)
            {
                case 0:
                    tierContainer = LootManager.t1GearRef;
                    break;
                case 1:
                    tierContainer = LootManager.t2GearRef;
                    break;
                case 2:
                    tierContainer = LootManager.t3GearRef;
                    break;
                case 3:
                    tierContainer = LootManager.t4GearRef;
                    break;
                case 4:
                    tierContainer = LootManager.t5GearRef;
                    break;
                case 5:
                    tierContainer = LootManager.t6GearRef;
                    break;
                case 6:
                    tierContainer = LootManager.t7GearRef;
                    break;
                case 7:
                    tierContainer = LootManager.t8GearRef;
                    break;
            }

            // We know we have 5 slot
            innerCounter = 0;
            // Five armor slots are checked, ItemSlot values 3 through 7. For example, innerCounter
            // 0 checks and stores slot value 3.
            for (; innerCounter < 5; innerCounter++)
            {
                // If we've seen it, let's save that to our array and continue
                if (tierContainer.HasSeenDrop((LootManager.ItemSlot)(innerCounter + 3)))
                {
                    seenArmorList.Add(new SeenArmorContainer((LootManager.ItemSlot)(innerCounter + 3), equipmentCounter));
                }
            }
        }
        seenArmor = seenArmorList.ToArray();
        #endregion

        #region Seen Weapons
        List<SeenWeaponContainer> seenWeaponsList = new List<SeenWeaponContainer>();
        equipmentCounter = 0;
        // The same counter is cast to HeldItemType below, so this case order ties each weapon
        // container to that enum's numeric values 0 to 5.
        for (; equipmentCounter < 6; equipmentCounter++)
        {
            LootManager.WeaponContainer weapon = null;
            switch (equipmentCounter)
            {
                case 0:
                    weapon = LootManager.oneHandSwords;
                    break;
                case 1:
                    weapon = LootManager.shields;
                    break;
                case 2:
                    weapon = LootManager.twoHandMaces;
                    break;
                case 3:
                    weapon = LootManager.twoHandSwords;
                    break;
                case 4:
                    weapon = LootManager.staves;
                    break;
                case 5:
                    weapon = LootManager.wands;
                    break;
            }

            // Tiers are scanned from the highest down to 0, so each weapon's seen entries are
            // stored in descending tier order. If GetNumTiers returns 0, the loop does not run.
            innerCounter = weapon.GetNumTiers() - 1;
            for (; innerCounter > -1; innerCounter--)
            {
                if(weapon.HasSeenDrop(innerCounter))
                    seenWeaponsList.Add(new SeenWeaponContainer((InvHeldEquipmentItem.HeldItemType)equipmentCounter, innerCounter));
            }
        }
        seenWeapons = seenWeaponsList.ToArray();
        #endregion
    }

    /// <summary>
    /// Reads the three arrays back under the same keys GetObjectData writes.
    /// </summary>
    public DataPack_Equipment(SerializationInfo info, StreamingContext context)
    {
        // Get equipment
        equipment = (EquipmentDataContainer[])info.GetValue("equipment", typeof(EquipmentDataContainer[]));
        seenArmor = (SeenArmorContainer[])info.GetValue("seenArmor", typeof(SeenArmorContainer[]));
        seenWeapons = (SeenWeaponContainer[])info.GetValue("seenWeapons", typeof(SeenWeaponContainer[]));
    }

    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue("equipment", equipment);
        info.AddValue("seenArmor", seenArmor);
        info.AddValue("seenWeapons", seenWeapons);
    }

    /// <summary>
    /// Pairs a slot with the item in it. The slot is written as an int and cast back on load.
    /// </summary>
    [System.Serializable]
    public class EquipmentDataContainer : ISerializable
    {
        public LootManager.ItemSlot slot;
        public InvEquipmentItem item;

        public EquipmentDataContainer(LootManager.ItemSlot slot, InvEquipmentItem item)
        {
            this.slot = slot;
            this.item = item;
        }

        public EquipmentDataContainer(SerializationInfo info, StreamingContext context)
        {
            // Get equipment
            item = (InvEquipmentItem)info.GetValue("item", typeof(InvEquipmentItem));
            // The stored int is cast straight back to ItemSlot, so reordering that enum would
            // change which slot a saved item loads into.
            slot = (LootManager.ItemSlot)info.GetInt32("slot");
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("item", item);
            info.AddValue("slot", (int)slot);
        }
    }

    /// <summary>
    /// Records one seen armor drop as an ItemSlot and a zero-based tier, as produced by the armor
    /// scan above.
    /// </summary>
    [System.Serializable]
    public class SeenArmorContainer : ISerializable
    {
        public LootManager.ItemSlot slot;
        public int tier;

        public SeenArmorContainer(LootManager.ItemSlot slot, int tier)
        {
            this.slot = slot;
            this.tier = tier;
        }

        public SeenArmorContainer(SerializationInfo info, StreamingContext context)
        {
            tier = info.GetInt32("tier");
            slot = (LootManager.ItemSlot)info.GetInt32("slot");
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("tier", tier);
            info.AddValue("slot", (int)slot);
        }
    }

    /// <summary>
    /// Records one seen weapon drop as its HeldItemType and tier index, as produced by the weapon
    /// scan above.
    /// </summary>
    [System.Serializable]
    public class SeenWeaponContainer : ISerializable
    {
        public InvHeldEquipmentItem.HeldItemType heldType;
        public int tier;

        public SeenWeaponContainer(InvHeldEquipmentItem.HeldItemType heldType, int tier)
        {
            this.heldType = heldType;
            this.tier = tier;
        }

        public SeenWeaponContainer(SerializationInfo info, StreamingContext context)
        {
            tier = info.GetInt32("tier");
            heldType = (InvHeldEquipmentItem.HeldItemType)info.GetInt32("heldType");
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("tier", tier);
            info.AddValue("heldType", (int)heldType);
        }
    }
}
