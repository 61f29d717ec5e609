using UnityEngine;
using System.Runtime.Serialization;

/// <summary>
/// A gem, socketed into equipment for its affixes. It fits a socket of its own type; a prismatic
/// gem (always Legendary) fits any socket.
/// </summary>
[System.Serializable]
public class InvGem : InvAffixItem
{
    public LootManager.SocketType socketType = LootManager.SocketType.None;
    public bool isPrismatic;

    private InvEquipmentItem.Socket _socket;

    public InvGem()
    {
    }

    public InvGem(SerializationInfo info, StreamingContext context)
    {
        SetObjectData(info, context);
    }

    /// <summary>
    /// The socket holding this gem, or null while it is in storage. Kept by
    /// InvEquipmentItem.Socket.socketedGem; not saved.
    /// </summary>
    public InvEquipmentItem.Socket socket
    {
        get { return _socket; }
        internal set { _socket = value; }
    }

    /// <summary>
    /// Cached on first read: Magic or better outside town and boss maps drops as a treasure chest,
    /// otherwise as the gem mesh of its type and quality.
    /// </summary>
    public override string lootDropMeshRef
    {
        get
        {
            if (_lootDropMeshRef == null)
            {
                if ((int)quality >= 0 && !Constants.IsTownMap() && !Constants.IsBossMap())
                {
                    _lootDropMeshRef = LootManager.TreasureChest_DropMesh_Ref;
                }
                else
                {
                    LootManager.ItemContainer gems = LootManager.statGems;
                    if (socketType == LootManager.SocketType.Offensive)
                        gems = LootManager.offensiveGems;
                    else if (socketType == LootManager.SocketType.Defensive)
                        gems = LootManager.defensiveGems;
                    // Indexed like the icon (quality + 1), kept within the container.
                    _lootDropMeshRef = gems.GetLootDropMeshRef(Mathf.Clamp((int)quality + 1, 0, gems.GetLength() - 1));
                }
            }
            return _lootDropMeshRef;
        }
        set { _lootDropMeshRef = value; }
    }

    protected override void GetObjectData(SerializationInfo info)
    {
        base.GetObjectData(info);
        info.AddValue("socketType", (int)socketType);
        info.AddValue("isPrismatic", isPrismatic);
    }

    protected override void SetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.SetObjectData(info, context);
        socketType = (LootManager.SocketType)info.GetInt32("socketType");
        isPrismatic = info.GetBoolean("isPrismatic");
    }
}
