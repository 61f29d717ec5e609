/*
 * Bundles the stats, inventory, equipment and options packs into one object that is serialized
 * through ISerializable. The first constructor stores the packs it is given. The serialization
 * constructor and GetObjectData read and write each pack under the same string key, so a key
 * renamed on one side must be renamed on the other.
 */
using UnityEngine;

using System.Runtime.Serialization;
[System.Serializable]
public class DataPack_CloudSave : ISerializable
{
    public DataPack_Stats statsPack;
    public DataPack_Inventory inventoryPack;
    public DataPack_Equipment equipmentPack;
    public DataPack_Options optionsPack;

    public DataPack_CloudSave(DataPack_Stats statsDataPack, DataPack_Inventory inventoryDataPack, DataPack_Equipment equipmentDataPack, DataPack_Options optionsDataPack)
    {
        statsPack = statsDataPack;
        inventoryPack = inventoryDataPack;
        equipmentPack = equipmentDataPack;
        optionsPack = optionsDataPack;
    }

    /// <summary>
    /// The formatter calls this on load. GetValue throws a SerializationException when a key is
    /// absent, so all four keys must be present in the stream.
    /// </summary>
    public DataPack_CloudSave(SerializationInfo info, StreamingContext context)
    {
        statsPack = (DataPack_Stats)info.GetValue("statsPack", typeof(DataPack_Stats));
        inventoryPack = (DataPack_Inventory)info.GetValue("inventoryPack", typeof(DataPack_Inventory));
        equipmentPack = (DataPack_Equipment)info.GetValue("equipmentPack", typeof(DataPack_Equipment));
        optionsPack = (DataPack_Options)info.GetValue("optionsPack", typeof(DataPack_Options));
    }

    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue("statsPack", statsPack);
        info.AddValue("inventoryPack", inventoryPack);
        info.AddValue("equipmentPack", equipmentPack);
        info.AddValue("optionsPack", optionsPack);
    }
}
