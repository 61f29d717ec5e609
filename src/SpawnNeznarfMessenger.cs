using UnityEngine;

public class SpawnNeznarfMessenger : MonoBehaviour {

	void Start () {
		// Skips the fight once data is collected for map 16. It spawns only when no enemies are
		// active and the quest has reached ENTER_DIMENSIONAL_RIFT.
		if(DimensionalRiftData.Instance == null || !DimensionalRiftData.Instance.MapDataContainerHasCollectedData(Constants.DR_01)) {
			if(ActorManager.GetInstance().GetActiveEnemyCount() < 1 && QuestManager.currentQuestObjective >= QuestManager.QuestObjective.ENTER_DIMENSIONAL_RIFT) {
				// Random.Range with ints excludes the upper bound, so the maximum enemy level is
				// never chosen here.
				int level = Random.Range(Constants.GetEnemyMinLevel(),Constants.GetEnemyMaxLevel());
				Enemy enemy = ActorFactory.SpawnEnemy(level,Enemy.EnemyType.FinalBoss,Enemy.EnemyDifficulty.Boss,transform.position,Constants.EnemyStyle.NONE);
				// The boss takes the spawner's facing. The spawner itself stays when no spawn
				// happens.
				if(enemy)
					enemy.SetRotation(transform.rotation,false);
			}
		}
		else
			Destroy(this.gameObject);
	}
}
