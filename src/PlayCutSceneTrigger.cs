using UnityEngine;

public class PlayCutSceneTrigger : MonoBehaviour {
	
	public string cutSceneId;
	public QuestManager.QuestObjective requiresQuest = QuestManager.QuestObjective.NOTHING;
	
	void OnTriggerEnter (Collider other) {
		if (requiresQuest == QuestManager.QuestObjective.NOTHING || QuestManager.currentQuestObjective == requiresQuest) {
			CutSceneManager.GetInstance().PlayCutScene(cutSceneId, null);
			// The trigger is destroyed once it has played, so it fires at most once.
			MonoBehaviour.Destroy(gameObject);
		}
	}
}
