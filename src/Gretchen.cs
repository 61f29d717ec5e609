/*
 * A townsperson with no interact menu. Outside cut scenes, clicking her completes
 * TALK_TO_TOWNSFOLK and removes her quest icon.
 */
using UnityEngine;

public class Gretchen : InteractableActor {
	
	protected override void InitializeAnimations()
	{
		ANIM_MOVEMENT = "Walk";
		ANIM_IDLE = "Idle1";
	}
	
	protected override void OnClick() {
		if (!CutSceneManager.HasActiveCutScene && QuestManager.currentQuestObjective == QuestManager.QuestObjective.TALK_TO_TOWNSFOLK) {
			DestroyQuestIcon();
			QuestManager.CompleteMainObjective(QuestManager.currentQuestObjective);
		}
	}
	
}
