using UnityEngine;

public class CompleteSubObjectiveTrigger : MonoBehaviour {

	public QuestManager.QuestObjective requiresActiveQuest;
	public string subObjective;

	/// <summary>
	/// Raises the click event.
	/// </summary>
	void OnClick() {
		// Clicks are ignored unless the required main objective is current; the component is kept
		// either way.
		if ( QuestManager.currentQuestObjective == requiresActiveQuest ) {
			CompleteSubObjective();
		}
	}

	/// <summary>
	/// Completes the sub objective
	/// </summary>
	void CompleteSubObjective() {
		QuestManager.CompleteSubObjective( requiresActiveQuest, subObjective );
	}
}
