/*
 * A blacksmith NPC that, when clicked, either completes one of the three blacksmith talk
 * objectives or opens the blacksmith vendor menu. Its Tick replaces the inherited icon handling
 * and recomputes the vendor icon every tick: hidden during cut scenes and while a blacksmith talk
 * objective is current, shown otherwise. Opening the vendor goes through the Interact state, which
 * ends when the menu's close callback returns the actor to Idle.
 */
using UnityEngine;
using System;

public class Blacksmith : InteractableActor {
	
	public Transform zoomTargetTransform;
	
	protected override void InitializeAnimations() {
		ANIM_MOVEMENT = "Walk";
		ANIM_IDLE = "Idle1";
		
		AnimationComponent["Interact1"].layer = 3;
	}
	
	public override void Tick(float deltaTime) {
		// This calls the state machine directly rather than base.Tick, so InteractableActor's
		// cut-scene icon logic does not run for this actor.
		_stateMachine.Tick(deltaTime);
				
		if (CutSceneManager.HasActiveCutScene || IsBlacksmithQuest(QuestManager.currentQuestObjective)) {
			DisableIcon();
		} else {
			EnableIcon();
		}				
	}
	
	protected override void OnQuestBegin (QuestManager.QuestObjective objective)
	{
		base.OnQuestBegin (objective);
		// Visibility from the base call still applies, but the icon is only touched for an active
		// object.
		if (gameObject.activeSelf) {
			if (!IsBlacksmithQuest(objective)) {
				EnableIcon();
			}
			else {
				DisableIcon();
			}									
		}	
	}
	
	private bool IsBlacksmithQuest(QuestManager.QuestObjective objective) {
		return objective == QuestManager.QuestObjective.TALK_TO_BLACKSMITH_01 
			|| objective == QuestManager.QuestObjective.TALK_TO_BLACKSMITH_02
			|| objective == QuestManager.QuestObjective.TALK_TO_BLACKSMITH_03;
	}

	
	protected override void OnClick() {
		if (!CutSceneManager.HasActiveCutScene) {
			if (QuestManager.currentQuestObjective == QuestManager.QuestObjective.TALK_TO_BLACKSMITH_01 
				|| QuestManager.currentQuestObjective == QuestManager.QuestObjective.TALK_TO_BLACKSMITH_02
				|| QuestManager.currentQuestObjective == QuestManager.QuestObjective.TALK_TO_BLACKSMITH_03) {
				DestroyQuestIcon();
				QuestManager.CompleteMainObjective(QuestManager.currentQuestObjective);
			}
			else {
				if (!IsInState("Interact")) {
					GoToState("Interact");
				}
			}
		}
	}
	
	public override void InteractBeginState(string prevStateName) {
		AnimationComponent.CrossFade("Interact1", 0.2f);
		// The zoom target is placed 2.5 units up and 2.25 units toward the camera's left, offsets
		// that differ slightly from the other vendors.
		zoomTargetTransform.position = base.transform.position + base.transform.up*2.5f + -Camera.main.transform.right*2.25f;
		CameraManager.GetInstance().SetTarget(zoomTargetTransform, 0.2f);
		CameraManager.GetInstance().SetZoomDistance(0.05f, 0.2f);
		CameraManager.GetInstance().SetTargetRotation(Quaternion.Euler(45, 0, 0), 0.2f);
		InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.Vendor_Blacksmith, null, VendorWindowClosed);
	}
	
	public override void InteractTick(float deltaTime) {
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
