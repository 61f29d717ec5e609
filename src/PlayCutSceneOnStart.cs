/*
 * Plays one cut scene by id when the scene starts, subject to an optional objective test, then
 * destroys its own object. With canBeEarlierQuest, any objective up to requiredObjective plays it;
 * with canBeLaterQuest, that objective or any later one does; otherwise only an exact match plays
 * it.
 */
using UnityEngine;

public class PlayCutSceneOnStart : MonoBehaviour {
	
	public string cutSceneId;
	public bool requiresQuest;
	public QuestManager.QuestObjective requiredObjective;
	public bool canBeEarlierQuest;
	public bool canBeLaterQuest;

	void Start () {
		if (requiresQuest) {
			if (canBeEarlierQuest && (int)QuestManager.currentQuestObjective <= (int)requiredObjective) {
				Play();
			}
			else if (canBeLaterQuest && (int)QuestManager.currentQuestObjective >= (int)requiredObjective) {
				Play ();
			}
			else if (QuestManager.currentQuestObjective == requiredObjective) {
				Play();
			}
		} else {
			Play();
		}
		
		
	}
	
	private void Play() {
		CutSceneManager.GetInstance().PlayCutScene(cutSceneId, null);
		MonoBehaviour.Destroy(gameObject);
	}
	
}
