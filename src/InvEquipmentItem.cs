using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization;

/// <summary>
/// An inventory item that is worn: armor, rings and amulets. Held weapons and shields derive from
/// it (InvHeldEquipmentItem). Carries gem sockets, except on rings and amulets.
/// </summary>
[System.Serializable]
public class InvEquipmentItem : InvAffixItem, IDeserializationCallback
{
    /// <summary>
    /// One gem socket of an item. A gem fits when its socket type matches, or when it is prismatic.
    /// </summary>
    [System.Serializable]
    public class Socket : ISerializable
    {
        public LootManager.SocketType socketType;

        /// <summary>
        /// The item the socket belongs to. Not saved; the item links it again after loading.
        /// </summary>
        public InvEquipmentItem item;

        private InvGem _socketedGem;

        public Socket(InvEquipmentItem item, LootManager.SocketType socketType, InvGem socketedGem)
        {
            this.item = item;
            this.socketType = socketType;
            this.socketedGem = socketedGem;
        }

        public Socket(SerializationInfo info, StreamingContext context)
        {
            socketType = (LootManager.SocketType)info.GetInt32("socketType");
            _socketedGem = (InvGem)info.GetValue("socketedGem", typeof(InvGem));
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("socketType", (int)socketType);
            info.AddValue("socketedGem", _socketedGem);
        }

        /// <summary>
        /// Setting it also points the gem back at this socket (InvGem.socket), and releases the gem
        /// it replaces.
        /// </summary>
        public InvGem socketedGem
        {
            get { return _socketedGem; }
            set
            {
                if (_socketedGem != null && _socketedGem.socket == this)
                    _socketedGem.socket = null;
                _socketedGem = value;
                if (_socketedGem != null)
                    _socketedGem.socket = this;
            }
        }
    }

    protected LootManager.ItemSlot _slot;

    /// <summary>
    /// Armor set tier (0 to 7, t1GearRef to t8GearRef) or weapon model tier (0 to 5).
    /// </summary>
    public int tier;

    /// <summary>
    /// Null on rings and amulets.
    /// </summary>
    public Socket[] sockets;

    public bool isStartingGear;
    public bool equipped;

    /// <summary>
    /// When false the item is worn but its model is not shown; the slot shows the default look.
    /// </summary>
    public bool displayAttachment = true;

    /// <summary>
    /// Default constructor, REQUIRED FOR DESERIALIZATION of the derived items
    /// </summary>
    protected InvEquipmentItem()
    {
    }

    public InvEquipmentItem(LootManager.ItemSlot slot, int iLvl, LootManager.ItemQuality quality, int tier)
    {
        _slot = slot;
        itemLevel = iLvl;
        this.quality = quality;
        this.tier = tier;
        // Slot and quality decide the sockets, so they are set first. Derived classes may
        // override this; it runs before their own constructor body.
        InitializeSockets();
    }

    public InvEquipmentItem(SerializationInfo info, StreamingContext context)
    {
        SetObjectData(info, context);
    }

    public LootManager.ItemSlot Slot
    {
        get { return _slot; }
    }

    /// <summary>
    /// Worked example at item level 10 and Rare quality: (20 + 10^1.85) * 1.1, about 99.9, which the
    /// cast to uint truncates to 99.
    /// </summary>
    public override uint SellPrice
    {
        get { return (uint)((20f + Mathf.Pow(itemLevel, 1.85f)) * GetSellQualityFactor()); }
    }

    /// <summary>
    /// The worn armor model of this slot and tier, looked up while the cached reference is empty.
    /// Rings and amulets have none.
    /// </summary>
    public override UnityEngine.Object attachment
    {
        get
        {
            if (!_attachment)
            {
                _attachment = GetArmorTierContainer(tier).GetAttachment(_slot);
            }
            return _attachment;
        }
        set { _attachment = value; }
    }

    /// <summary>
    /// Cached on first read, like the held items: Magic or better outside town and boss maps drops
    /// as a treasure chest, everything else as its own mesh.
    /// </summary>
    public override string lootDropMeshRef
    {
        get
        {
            if (_lootDropMeshRef == null)
            {
                if ((int)quality >= 0 && !Constants.IsTownMap() && !Constants.IsBossMap())
                    _lootDropMeshRef = LootManager.TreasureChest_DropMesh_Ref;
                else if (_slot == LootManager.ItemSlot.Neck)
                    _lootDropMeshRef = LootManager.amulets.GetLootDropMeshRef(0);
                else if (_slot == LootManager.ItemSlot.Ring)
                    _lootDropMeshRef = LootManager.rings.GetLootDropMeshRef(0);
                else
                    _lootDropMeshRef = GetArmorTierContainer(tier).GetLootDropMeshRef(_slot);
            }
            return _lootDropMeshRef;
        }
        set { _lootDropMeshRef = value; }
    }

    /// <summary>
    /// The sockets of one type; SocketType.None gives all of them. Never null.
    /// </summary>
    public Socket[] GetSockets(LootManager.SocketType socketType)
    {
        List<Socket> found = new List<Socket>();
        if (sockets != null)
        {
            for (int i = 0; i < sockets.Length; i++)
            {
                if (sockets[i] != null && (socketType == LootManager.SocketType.None || sockets[i].socketType == socketType))
                    found.Add(sockets[i]);
            }
        }
        return found.ToArray();
    }

    /// <summary>
    /// Neck and ring get no sockets. Other slots get one socket of each type (stat, offensive,
    /// defensive); a legendary item gets a fourth of a random type.
    /// </summary>
    protected virtual void InitializeSockets()
    {
        if (_slot == LootManager.ItemSlot.Neck || _slot == LootManager.ItemSlot.Ring)
        {
            sockets = null;
            return;
        }

        List<LootManager.SocketType> typeList = new List<LootManager.SocketType>();
        typeList.Add(LootManager.SocketType.Stat);
        typeList.Add(LootManager.SocketType.Offensive);
        typeList.Add(LootManager.SocketType.Defensive);
        if (quality == LootManager.ItemQuality.Legendary)
        {
            // The integer overload excludes its upper bound: Stat, Offensive or Defensive.
            typeList.Add((LootManager.SocketType)UnityEngine.Random.Range(0, 3));
        }

        sockets = new Socket[typeList.Count];
        for (int i = 0; i < sockets.Length; i++)
        {
            sockets[i] = new Socket(this, typeList[i], null);
        }
    }

    public virtual string GetPrintData()
    {
        string val = "Name: " + name +
            "\nSlot: " + _slot +
            "\nTier: " + tier +
            "\nItem Level: " + itemLevel +
            "\nQuality: " + quality;

        val += "\nAffixes:";
        if (affixes != null && affixes.Count > 0)
        {
            for (int i = 0; i < affixes.Count; i++)
            {
                if (affixes[i] != null)
                    val += ("\n" + affixes[i].affixType + ": " + (affixes[i].printMinMax ? (affixes[i].minAmount + "-" + affixes[i].maxAmount) : (affixes[i].rolledAmount + "")));
                else val += "\nNULL";
            }
        }
        else val += "\nNONE";
        return val;
    }

    /// <summary>
    /// Tier 0 maps to t1GearRef and tier 7 to t8GearRef; any other tier falls back to the default
    /// gear, as LootManager.GetIconName_Armor does.
    /// </summary>
    public static LootManager.ArmorTierContainer GetArmorTierContainer(int tier)
    {
        switch (tier)
        {
            case 0: return LootManager.t1GearRef;
            case 1: return LootManager.t2GearRef;
            case 2: return LootManager.t3GearRef;
            case 3: return LootManager.t4GearRef;
            case 4: return LootManager.t5GearRef;
            case 5: return LootManager.t6GearRef;
            case 6: return LootManager.t7GearRef;
            case 7: return LootManager.t8GearRef;
            default: return LootManager.defaultGearRef;
        }
    }

    protected override void GetObjectData(SerializationInfo info)
    {
        base.GetObjectData(info);
        info.AddValue("slot", (int)_slot);
        info.AddValue("tier", tier);
        info.AddValue("sockets", sockets);
        info.AddValue("isStartingGear", isStartingGear);
        info.AddValue("equipped", equipped);
        info.AddValue("displayAttachment", displayAttachment);
    }

    protected override void SetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.SetObjectData(info, context);
        _slot = (LootManager.ItemSlot)info.GetInt32("slot");
        tier = info.GetInt32("tier");
        sockets = (Socket[])info.GetValue("sockets", typeof(Socket[]));
        isStartingGear = info.GetBoolean("isStartingGear");
        equipped = info.GetBoolean("equipped");
        displayAttachment = info.GetBoolean("displayAttachment");
    }

    /// <summary>
    /// Runs once the whole save has been read, when the sockets and gems are complete: links each
    /// socket to this item and each socketed gem to its socket, since those links are not saved.
    /// </summary>
    void IDeserializationCallback.OnDeserialization(object sender)
    {
        if (sockets == null)
            return;
        for (int i = 0; i < sockets.Length; i++)
        {
            if (sockets[i] != null)
            {
                sockets[i].item = this;
                if (sockets[i].socketedGem != null)
                    sockets[i].socketedGem.socket = sockets[i];
            }
        }
    }
}
