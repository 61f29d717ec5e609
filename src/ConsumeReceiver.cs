/*
 * On click, asks the loot manager singleton to consume loot.
 */
using UnityEngine;

public class ConsumeReceiver : MonoBehaviour {
	
	void OnClick() {
		LootManager.GetInstance().ConsumeLoot();
	}
	
}
