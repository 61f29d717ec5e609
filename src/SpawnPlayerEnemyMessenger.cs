/*
 * Spawns a player-style enemy from the given data at this object's position and rotation, and
 * returns it.
 */
using UnityEngine;

public class SpawnPlayerEnemyMessenger : MonoBehaviour {

	public PlayerEnemy Spawn(PlayerEnemy.PlayerEnemyDataContainer playerData) {
		return ActorFactory.SpawnPlayerEnemy(playerData,this.transform.position,this.transform.rotation);
	}
}
