using UnityEngine;

/// <summary>
/// This is placed ACTIVE in scenes: Awake disables it at once outside its quests, and it
/// will be set to active when the quest begins.
/// </summary>
public class QuestRequired_GameObject : MonoBehaviour {

	public QuestManager.QuestObjective beginQuest;
	public QuestManager.QuestObjective endQuest;

	private void Awake() {
		// Subscribed in Awake and evaluated at once; on an inactive object Awake does not run
		// until it is first enabled.
		QuestManager.onQuestBeginEvent += OnQuestBegin;
		OnQuestBegin( QuestManager.currentQuestObjective );
	}

	private void OnDestroy() {
		QuestManager.onQuestBeginEvent -= OnQuestBegin;
	}

	private void OnQuestBegin( QuestManager.QuestObjective objective ) {
		// Active only for objectives from beginQuest to endQuest inclusive, compared by enum
		// order.
		if ( objective > endQuest ) {
			gameObject.SetActive( false );
		} else if (  objective < beginQuest ) {
			gameObject.SetActive( false );
		} else if ( ( objective >= beginQuest && objective <= endQuest ) ) {
			gameObject.SetActive( true );
		}
	}
}
