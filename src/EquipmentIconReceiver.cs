using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class EquipmentIconReceiver: UINavigableControl {
	public LootManager.ItemSlot slot;
	public UISprite equipmentIcon;
	public UISprite bg;

	void OnClick() {		
		InterfaceManager.GetInstance ().equipmentMenu.RefreshMenu(slot);
	}

	/// <summary>
	/// The dragged object is ignored; the item comes from the menu's selected inventory widget.
	/// </summary>
	void OnDrop(GameObject drag) {
		// The item being dragged to the equipment icon is the item we will be equipping
		if(InterfaceManager.GetInstance().equipmentMenu.GetSelectedInventoryWidget() != null) {

			// If the item we are dragging in is already in the correct slot, then we can
			// simply swap them
			if(slot == InterfaceManager.GetInstance().equipmentMenu.GetCurrentlySelectedSlot()) {
				InterfaceManager.GetInstance().equipmentMenu.GetSelectedInventoryWidget().EquipAttached();
			} else {
				// The item we are dragging here may be in a slot not normally expected
				// at this slot. If that is the case, then we may need to unequip
				InvEquipmentItem attachedItem =
					InterfaceManager.GetInstance().equipmentMenu.GetSelectedInventoryWidget().GetAttachedItem();
				bool shouldEquip = false;
				if(attachedItem != null) {
					if(attachedItem.Slot == slot) {
						shouldEquip = true;
					} else if(attachedItem.Slot == LootManager.ItemSlot.HeldItem) {
						// Items with the HeldItem slot are assumed to be InvHeldEquipmentItem; any
						// other type throws here.
						InvHeldEquipmentItem heldItem = (InvHeldEquipmentItem)attachedItem;
						if(slot == LootManager.ItemSlot.OffHand) {
							if(heldItem.heldType == InvHeldEquipmentItem.HeldItemType.SHIELD || 
								!heldItem.RequiresTwoHands()) {
								shouldEquip = true;
							}
						} else if(slot == LootManager.ItemSlot.MainHand && 
									heldItem.heldType != InvHeldEquipmentItem.HeldItemType.SHIELD) {
							shouldEquip = true;
						}
					}
				}
				if(shouldEquip) {
					InterfaceManager.GetInstance().equipmentMenu.EquipOnPlayer(attachedItem, slot);
				}
			}
		}
	}
}
