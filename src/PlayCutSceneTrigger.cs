using UnityEngine;

public class PlayCutSceneTrigger : MonoBehaviour {
	
	public string cutSceneId;
	public QuestManager.QuestObjective requiresQuest = QuestManager.QuestObjective.NOTHING;
	
	void OnTriggerEnter (Collider other) {
		if (requiresQuest == QuestManager.QuestObjective.NOTHING || QuestManager.currentQuestObjective == requiresQuest) {
			CutSceneManager.GetInstance().PlayCutScene(cutSceneId, null);
		}
		// The trigger is destroyed on the first collider entry even when the quest does not match,
		// so it fires at most once.
		MonoBehaviour.Destroy(gameObject);
	}
}
