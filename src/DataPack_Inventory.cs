/*
 * Copies the storage sizes, the three currencies and the equipment and gem arrays out of
 * InvStorage, and serializes them under string keys. The key for the equipment storage size is
 * "equipStorageSize", which differs from the field name, and both methods must keep using that
 * spelling.
 */
using UnityEngine;

using System.Runtime.Serialization;
[System.Serializable]
public class DataPack_Inventory : BaseDataPack, ISerializable
{
    public int equipmentStorageSize;
    public int gemStorageSize;
    public uint royalCoins;
    public uint gold;
    public uint arenaPoints;
    public InvEquipmentItem[] equipmentStorage;
    public InvGem[] gemStorage;

    public DataPack_Inventory(InvStorage createFrom)
    {
        equipmentStorageSize = createFrom.EquipmentStorageSize;
        gemStorageSize = createFrom.GemStorageSize;
        royalCoins = createFrom.RoyalCoins;
        gold = createFrom.Gold;
        arenaPoints = createFrom.ArenaPoints;
        equipmentStorage = createFrom.GetEquipmentStorage();
        gemStorage = createFrom.GetGemStorage();
    }

    public DataPack_Inventory(SerializationInfo info, StreamingContext context)
    {
        equipmentStorageSize = info.GetInt32("equipStorageSize");
        gemStorageSize = info.GetInt32("gemStorageSize");
        gold = info.GetUInt32("gold");
        arenaPoints = info.GetUInt32("arenaPoints");
        equipmentStorage = (InvEquipmentItem[])info.GetValue("equipmentStorage", typeof(InvEquipmentItem[]));
        gemStorage = (InvGem[])info.GetValue("gemStorage", typeof(InvGem[]));
        // A stream without a royalCoins key loads with zero coins instead of throwing. None of the
        // other keys has this fallback.
        try
        {
            royalCoins = info.GetUInt32("royalCoins");
        }
        catch
        {
            royalCoins = 0;
        }
    }

    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue("equipStorageSize", equipmentStorageSize);
        info.AddValue("gemStorageSize", gemStorageSize);
        info.AddValue("royalCoins", royalCoins);
        info.AddValue("gold", gold);
        info.AddValue("arenaPoints", arenaPoints);
        info.AddValue("equipmentStorage", equipmentStorage);
        info.AddValue("gemStorage", gemStorage);
    }
}
