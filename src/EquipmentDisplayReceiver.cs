/*
 * Finds an EquipmentMenu and a CurrentlyEquippedWidget among its parents at Start. A click flips
 * the displayAttachment flag of the widget's attached item and shows or hides that item in the
 * menu. Clicks do nothing if either component is missing or no item is attached.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class EquipmentDisplayReceiver : MonoBehaviour {
	EquipmentMenu _equipMenu;
	CurrentlyEquippedWidget _currentlyEquipped;

	void Start() {
		_equipMenu = NGUITools.FindInParents<EquipmentMenu>(gameObject);
		_currentlyEquipped = NGUITools.FindInParents<CurrentlyEquippedWidget>(gameObject);
	}

	void OnClick() {
		if(_equipMenu && _currentlyEquipped && _currentlyEquipped.GetAttachedItem() != null) {
			if(_currentlyEquipped.GetAttachedItem().displayAttachment == false) {
				_currentlyEquipped.GetAttachedItem().displayAttachment = true;
				_equipMenu.ShowEquippedItem(_currentlyEquipped.GetAttachedItem());
			} else {
				_currentlyEquipped.GetAttachedItem().displayAttachment = false;
				_equipMenu.HideEquippedItem();
			}
		}
	}
}
