/*
 * Two helper components: one reports the player entering its trigger to the Enemy above it in the
 * hierarchy, the other spawns an enemy at its own position through ActorFactory.
 */
using UnityEngine;

public class AggroMessenger : MonoBehaviour {

    private Enemy _owner;

    void Awake() {
        _owner = NGUITools.FindInParents<Enemy>(gameObject);
        // Without an Enemy among its parents, the component removes itself.
        if (!_owner) {
            Destroy(this);
        }
    }

    void OnTriggerEnter(Collider other) {
        if (other.GetComponent<PlayerActor>() != null && _owner) {
            // SendMessage calls OnAggroEnter on each script of the owner's GameObject, passing the
            // player.
            _owner.SendMessage("OnAggroEnter", other.GetComponent<PlayerActor>());
        }
    }
}
public class ArenaSpawnMessenger : MonoBehaviour {

    public Enemy Spawn(int level, Enemy.EnemyType enemyType, Enemy.EnemyDifficulty difficulty, Constants.EnemyStyle enemyStyle) {
        return ActorFactory.SpawnEnemy(level, enemyType, difficulty, transform.position, enemyStyle);
    }
}
