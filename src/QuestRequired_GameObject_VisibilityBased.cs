/*
 * Shows objectToControl only while the current objective lies between beginQuest and endQuest
 * inclusive and this object is visible to a camera. Quest-begin events set _canActivate and
 * visibility callbacks set _isVisible, and each path checks the other flag before activating.
 * Without an objectToControl, the component removes itself in Awake without subscribing.
 */
using UnityEngine;

/// <summary>
/// This is used in scenes where it is DISABLED by default, but will be set to
/// active when the quest begins.
/// </summary>
public class QuestRequired_GameObject_VisibilityBased : MonoBehaviour {

	public GameObject objectToControl;
	public QuestManager.QuestObjective beginQuest;
	public QuestManager.QuestObjective endQuest;
	private bool _canActivate;
	private bool _isVisible;

	private void Awake() {
		if ( objectToControl ) {
			QuestManager.onQuestBeginEvent += OnQuestBegin;
		} else {
			Destroy( this );
		}
	}

	private void Start() {
		// Runs after Awake has subscribed, applying the objective already current when the scene
		// loads.
		OnQuestBegin( QuestManager.currentQuestObjective );
	}

	private void OnDestroy() {
		QuestManager.onQuestBeginEvent -= OnQuestBegin;
	}

	private void OnQuestBegin( QuestManager.QuestObjective objective ) {
		if ( objective > endQuest ) {
			_canActivate = false;
			objectToControl.SetActive( false );
		} else if (  objective < beginQuest ) {
			_canActivate = false;
			objectToControl.SetActive( false );
		} else if ( ( objective >= beginQuest && objective <= endQuest ) ) {
			_canActivate = true;
		
			if ( _isVisible ) {
				objectToControl.SetActive( true );
			} else {
				objectToControl.SetActive( false );
			}
		}
	}

	private void OnBecameVisible() {
		_isVisible = true;
		if( _canActivate ) {
			objectToControl.SetActive( true );
		}
	}
	
	private void OnBecameInvisible() {
		_isVisible = false;
		objectToControl.SetActive( false );
	}
}
