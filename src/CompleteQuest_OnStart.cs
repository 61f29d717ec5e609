/*
 * At startup, completes the given main objective if it is already the current objective.
 */
using UnityEngine;

public class CompleteQuest_OnStart : MonoBehaviour {

	public QuestManager.QuestObjective questToComplete;
	public bool forceForDebug;

	// Use this for initialization
	void Start () {
		forceForDebug = false;

		if ( forceForDebug ) {
			QuestManager.currentQuestObjective = questToComplete;
		}

		// Checked once only, so a later change of objective does not complete it.
		if ( QuestManager.currentQuestObjective == questToComplete ) {
			QuestManager.CompleteMainObjective( questToComplete );
		}
	}
}
