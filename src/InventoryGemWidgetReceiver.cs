/*
 * Starting a drag makes the linked widget the gem menu's selected widget.
 */
using UnityEngine;

public class InventoryGemWidgetReceiver:MonoBehaviour {
	public InventoryGemWidget widget;
	

	void OnDrag() {
		InterfaceManager.GetInstance().gemMenu.SetSelectedGemWidget(widget, false);
	}
}
