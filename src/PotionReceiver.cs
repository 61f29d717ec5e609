/*
 * Uses the player's potion as the press goes down, not on release.
 */
using UnityEngine;

public class PotionReceiver:MonoBehaviour {

	void OnPress(bool isDown) {
		if(isDown) {
			ActorManager.Player.ActivatePotion();
		}
	}
}
