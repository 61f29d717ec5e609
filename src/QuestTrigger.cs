/*
 * When a collider enters this trigger while the required objective is current, sends
 * OnQuestTrigger to every component on the object, so this script and any others with that method
 * react. Here that optionally completes the required objective, then optionally removes this
 * component or the whole game object.
 */
using UnityEngine;

public class QuestTrigger : MonoBehaviour {

	public enum QuestAction {
		DO_NOTHING,
		COMPLETE_ACTIVE_OBJECTIVE
	};

	public QuestManager.QuestObjective requiresActiveObjective;
	public QuestAction actionToPerform;

	public enum CompletedActionResponse {
		DO_NOTHING,
		DESTROY_SCRIPT,
		DESTROY_GAMEOBJECT
	};

	public CompletedActionResponse onComplete;

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="other">Other.</param>
	private void OnTriggerEnter( Collider other ) {
		if ( QuestManager.currentQuestObjective == requiresActiveObjective ) {
			this.gameObject.SendMessage( "OnQuestTrigger" );
		}
	}

	/// <summary>
	/// Raises the quest trigger event.
	/// </summary>
	private void OnQuestTrigger() {
		switch ( actionToPerform ) {
		case QuestAction.DO_NOTHING:
			break;
		case QuestAction.COMPLETE_ACTIVE_OBJECTIVE:
			QuestManager.CompleteMainObjective( requiresActiveObjective );
			break;
		}

		switch ( onComplete ) {
		case CompletedActionResponse.DO_NOTHING:
			break;
		// Removing the script stops later triggers; DO_NOTHING leaves it able to fire on every
		// entry.
		case CompletedActionResponse.DESTROY_SCRIPT:
			Destroy( this );
			break;
		case CompletedActionResponse.DESTROY_GAMEOBJECT:
			Destroy( this.gameObject );
			break;
		}
	}
}
