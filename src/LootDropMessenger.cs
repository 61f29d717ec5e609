/*
 * Forwards clicks to the receiver object as an OnPickup message that it may ignore.
 */
using UnityEngine;

public class LootDropMessenger : MonoBehaviour {

	public GameObject receiver;
	
	
	
	void OnClick() {
		this.receiver.SendMessage("OnPickup",SendMessageOptions.DontRequireReceiver);
	}
}
