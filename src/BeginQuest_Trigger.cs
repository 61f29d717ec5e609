/*
 * Starts a quest objective when something enters this trigger while the required objective is
 * current, then destroys the trigger's game object.
 */
using UnityEngine;

public class BeginQuest_Trigger : MonoBehaviour {

	public QuestManager.QuestObjective requiresActiveObjective;
	public QuestManager.QuestObjective objectiveToBegin;

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="other">Other.</param>
	void OnTriggerEnter( Collider other ) {
		if ( QuestManager.currentQuestObjective == requiresActiveObjective ) {
			QuestManager.BeginObjective( objectiveToBegin );
			// Removing the whole object keeps the trigger from firing again.
			Destroy( this.gameObject );
		}
	}
}
