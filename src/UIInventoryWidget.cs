/// <summary>
/// An inventory entry that can be dragged onto the paper doll or an equipment slot: it hands over
/// its equipment item and can equip it. Implemented by InventoryEquipmentWidget.
/// </summary>
public interface UIInventoryWidget
{
    InvEquipmentItem GetAttachedItem();

    /// <summary>
    /// Equips the item onto the player, unequipping the currently equipped one
    /// </summary>
    void EquipAttached();
}
