/*
 * On click, completes the given main objective if it is current, then removes only this component.
 */
using UnityEngine;

public class CompleteQuest_OnClick : MonoBehaviour {

	public QuestManager.QuestObjective objectiveToComplete;

	/// <summary>
	/// Raises the click event.
	/// </summary>
	void OnClick() {
		if ( QuestManager.currentQuestObjective == objectiveToComplete )
		{
			QuestManager.CompleteMainObjective( objectiveToComplete );
			Object.Destroy(this);
		}
	}
}
