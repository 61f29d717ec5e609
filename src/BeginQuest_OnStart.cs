using UnityEngine;

/// <summary>
/// This will allow the placement of objects in a scene, requiring that 
/// objectives are hit prior to when they can activate, and when the begin quest
/// objective is reached, it will begin an objective.
/// </summary>
public class BeginQuest_OnStart : MonoBehaviour {

	public QuestManager.QuestObjective questToBegin;
	public QuestManager.QuestObjective requiresQuest;

	public bool forceForDebug;

	// Use this for initialization
	void Start () {

		// Always reset before the check, so the inspector value never forces the objective.
		forceForDebug = false;

		// Starts the objective only when the required one is exactly the current objective, not a
		// later one.
		if ( QuestManager.currentQuestObjective == requiresQuest || forceForDebug ) {
			QuestManager.BeginObjective( questToBegin );
		}
	}
}
