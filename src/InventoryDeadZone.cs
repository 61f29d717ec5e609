/*
 * Sends OnDrop back to the dropped object itself, and clears any tooltip on press.
 */
using UnityEngine;

public class InventoryDeadZone:MonoBehaviour {

	void OnDrop(GameObject go) {
		if(go &&
			go != this.gameObject) {
			go.SendMessage("OnDrop", go, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnPress(bool isDown) {
		if(isDown){
			UITooltip.ShowText(null);
		}
	}
}
