/*
 * Forwards a drop on this object, with its widget, to the gem menu.
 */
using UnityEngine;

public class EquipmentGemWidgetReceiver:MonoBehaviour {
	public EquippedGemWidget widget;
	

	void OnDrop () {
		InterfaceManager.GetInstance().gemMenu.OnEquipmentDrop(widget);
	}
}
