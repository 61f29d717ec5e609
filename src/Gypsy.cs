/*
 * A gypsy NPC that acts as a story contact before TALK_TO_TOWNSFOLK and as a shop from that
 * objective onward. Tick replaces the inherited icon logic and recomputes the shop icon every
 * frame. OnQuestBegin sets the icon when an objective starts and may spawn a quest icon. A click
 * either completes a gypsy talk objective or enters Interact, which opens the gypsy vendor menu
 * until its close callback returns the actor to Idle.
 */
using UnityEngine;
using System;

public class Gypsy : InteractableActor {
		
	public Transform zoomTargetTransform;
	
	protected override void InitializeAnimations() {
		ANIM_MOVEMENT = "Walk";
		ANIM_IDLE = "Idle1";
		
		AnimationComponent["Interact"].layer = 3;
	}
	
	public override void Tick(float deltaTime) {
		// The state machine is ticked directly instead of through base.Tick, so
		// InteractableActor's cut-scene icon handling is skipped here.
		_stateMachine.Tick(deltaTime);
				
		// Relies on the enum order: every objective declared before TALK_TO_TOWNSFOLK counts as too
		// early for the shop.
		if (CutSceneManager.HasActiveCutScene || IsGypsyQuest(QuestManager.currentQuestObjective) || QuestManager.currentQuestObjective < QuestManager.QuestObjective.TALK_TO_TOWNSFOLK) {
			DisableIcon();
		} else {
			EnableIcon();
		}				
	}
	
	protected override void OnQuestBegin (QuestManager.QuestObjective objective)
	{
		base.OnQuestBegin (objective);
		if (gameObject.activeSelf) {
			// From TALK_TO_TOWNSFOLK onward the shop icon shows; before that it is hidden, and a
			// quest icon appears only on a gypsy talk objective.
			if (objective >= QuestManager.QuestObjective.TALK_TO_TOWNSFOLK) {
				EnableIcon();
			}
			else {
				DisableIcon();
				if (IsGypsyQuest(objective)) {
					SpawnQuestIcon();
				}
			}									
		}	
	}
	
	private bool IsGypsyQuest(QuestManager.QuestObjective objective) {
		return objective == QuestManager.QuestObjective.TALK_TO_GYPSY_01 
			|| objective == QuestManager.QuestObjective.TALK_TO_GYPSY_02;
	}

	
	protected override void OnClick() {
		if (!CutSceneManager.HasActiveCutScene) {
			// The shop check runs first, so a gypsy objective is completed here only when it is
			// ordered before TALK_TO_TOWNSFOLK.
			if (QuestManager.currentQuestObjective >= QuestManager.QuestObjective.TALK_TO_TOWNSFOLK) {
				if (!IsInState("Interact")) {
					GoToState("Interact");
				}
			}
			
			else if (QuestManager.currentQuestObjective == QuestManager.QuestObjective.TALK_TO_GYPSY_01 
				|| QuestManager.currentQuestObjective == QuestManager.QuestObjective.TALK_TO_GYPSY_02) {
				DestroyQuestIcon();
				QuestManager.CompleteMainObjective(QuestManager.currentQuestObjective);
			}
		}
	}
	
	public override void InteractBeginState(string prevStateName) {
		AnimationComponent.CrossFade("Interact", 0.2f);
		zoomTargetTransform.position = base.transform.position + base.transform.up*2f + -Camera.main.transform.right*2.5f;
		CameraManager.GetInstance().SetTarget(zoomTargetTransform, 0.2f);
		CameraManager.GetInstance().SetZoomDistance(0.05f, 0.2f);
		CameraManager.GetInstance().SetTargetRotation(Quaternion.Euler(45, 0, 0), 0.2f);
		InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.Vendor_Gypsy, null, VendorWindowClosed);
	}
	
	public override void InteractTick(float deltaTime) {
		// This keeps the x and z quaternion components of the current rotation and takes the rest
		// from a rotation facing the main camera.
		Quaternion rotation = Quaternion.LookRotation(Vector3.Normalize(Camera.main.transform.position - transform.position));
		rotation.x = transform.rotation.x;
		rotation.z = transform.rotation.z;
		transform.rotation = rotation;
	}
	
	public override void InteractEndState(string nextStateName) {}
	
	public void VendorWindowClosed() {
		GoToState("Idle");
	}
}
