/*
 * Relays a click to the widget set by Initialize, so it can equip its attached item.
 */
using UnityEngine;

public class EquipItemReceiver : MonoBehaviour {
	InventoryEquipmentWidget _parentWidget;

	public void Initialize(InventoryEquipmentWidget parent) {
		_parentWidget = parent;
	}

	void OnClick() {
		if(_parentWidget) {
			_parentWidget.EquipAttached();
		}
	}
}
