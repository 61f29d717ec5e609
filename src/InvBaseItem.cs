using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// Base of every inventory item (equipment, gems and glyphs): name, quality, level, icon and lock
/// state, as shown by drops, storage, the loot cache and the vendors.
/// Saved through ISerializable: each class in the chain writes its own keys in GetObjectData and
/// reads the same keys back in SetObjectData, calling the base first.
/// </summary>
[System.Serializable]
public abstract class InvBaseItem : ISerializable
{
    public string name;
    public LootManager.ItemQuality quality;
    public int itemLevel;
    public string iconName;

    /// <summary>
    /// Locked items are skipped by sell-all and can't be sold one at a time.
    /// </summary>
    public bool isLocked;

    /// <summary>
    /// Resource path of the mesh shown while the item lies on the ground. Not saved; equipment
    /// and gems fill it on first read, a glyph has none.
    /// </summary>
    protected string _lootDropMeshRef;

    /// <summary>
    /// Quality color, the same ones the chest titles and level-complete labels use: white for
    /// Common (and anything unlisted), light blue, yellow, light purple, orange.
    /// </summary>
    public Color color
    {
        get
        {
            switch (quality)
            {
                case LootManager.ItemQuality.Magic:
                    return ColorBank.LightBlue;
                case LootManager.ItemQuality.Rare:
                    return Color.yellow;
                case LootManager.ItemQuality.Epic:
                    return ColorBank.LightPurple;
                case LootManager.ItemQuality.Legendary:
                    return ColorBank.Orange;
                default:
                    return Color.white;
            }
        }
    }

    /// <summary>
    /// Text listed under the name by the vendors. An item without affixes has nothing to list.
    /// </summary>
    public virtual string Description
    {
        get { return string.Empty; }
    }

    /// <summary>
    /// Gold paid by the merchant. Worked example at item level 10 and Rare quality: (10 + 10^1.8)
    /// * 1.1, about 80. Equipment overrides this with its own curve.
    /// </summary>
    public virtual uint SellPrice
    {
        get { return (uint)((10f + Mathf.Pow(itemLevel, 1.8f)) * GetSellQualityFactor()); }
    }

    public virtual string lootDropMeshRef
    {
        get { return _lootDropMeshRef; }
        set { _lootDropMeshRef = value; }
    }

    /// <summary>
    /// The sell price factors of the held items: Common and unlisted 1, then 1.05, 1.1, 1.15, 1.3.
    /// </summary>
    protected float GetSellQualityFactor()
    {
        switch (quality)
        {
            case LootManager.ItemQuality.Magic:
                return 1.05f;
            case LootManager.ItemQuality.Rare:
                return 1.1f;
            case LootManager.ItemQuality.Epic:
                return 1.15f;
            case LootManager.ItemQuality.Legendary:
                return 1.3f;
            default:
                return 1f;
        }
    }

    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
    {
        GetObjectData(info);
    }

    protected virtual void GetObjectData(SerializationInfo info)
    {
        info.AddValue("name", name);
        // Enums are stored as ints, so reordering ItemQuality changes what old saves load as.
        info.AddValue("quality", (int)quality);
        info.AddValue("itemLevel", itemLevel);
        info.AddValue("iconName", iconName);
        info.AddValue("isLocked", isLocked);
    }

    protected virtual void SetObjectData(SerializationInfo info, StreamingContext context)
    {
        name = info.GetString("name");
        quality = (LootManager.ItemQuality)info.GetInt32("quality");
        itemLevel = info.GetInt32("itemLevel");
        iconName = info.GetString("iconName");
        isLocked = info.GetBoolean("isLocked");
    }
}
