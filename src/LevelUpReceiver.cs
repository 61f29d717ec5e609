/*
 * On click, levels up the player actor held by ActorManager.Player.
 */
using UnityEngine;

public class LevelUpReceiver : MonoBehaviour {
	
	void OnClick() {
		ActorManager.Player.LevelUp();
	}
	
}
