/*
 * On any trigger contact, calls LevelUp until the player reaches levelUpTo (level 2 to 5 takes
 * three calls), then destroys itself.
 */
using UnityEngine;

public class ForceLevelUp : MonoBehaviour {
	public int levelUpTo = 5;

	void OnTriggerEnter(Collider other) {
		if(ActorManager.Player.Stats.CurrentLevel < levelUpTo) {
			int numLevels = levelUpTo - ActorManager.Player.Stats.CurrentLevel;
			for(int i = 0; i < numLevels; i++) {
				ActorManager.Player.LevelUp();
			}
		}
		Destroy(gameObject);
	}
}
