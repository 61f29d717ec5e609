/*
 * Plays a cut scene when a collider enters or leaves this trigger, chosen by whenToTrigger, but
 * only if a cut scene is set and the required objective is current. Any collider counts, and the
 * scene can play again on each qualifying entry or exit.
 */
using UnityEngine;

public class QuestBlocker : MonoBehaviour {

	public enum TriggerCondition{
		ON_ENTER_TRIGGER,
		ON_EXIT_TRIGGER
	};
	public TriggerCondition whenToTrigger;

	public CutScene cutSceneToPlay;

	public QuestManager.QuestObjective requiresQuest;

	/// <summary>
	/// Plays the cut scene (if present), only if the quest distance correct
	/// </summary>
	private void PlayCutScene() {
		if ( cutSceneToPlay != null && QuestManager.currentQuestObjective == requiresQuest ) {
			CutSceneManager.GetInstance().PlayCutScene( cutSceneToPlay.id );
		}
	}

	private void OnTriggerEnter( Collider other ) {
		if ( whenToTrigger == TriggerCondition.ON_ENTER_TRIGGER ) {
			PlayCutScene();
		}
	}

	private void OnTriggerExit( Collider other ) {
		if ( whenToTrigger == TriggerCondition.ON_EXIT_TRIGGER ) {
			PlayCutScene();
		}
	}
}
