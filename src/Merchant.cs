/*
 * A merchant NPC whose role depends on the objective. At TALK_TO_MERCHANT it carries a quest icon,
 * and a click completes that objective. After that objective, a click enters Interact and opens
 * the merchant vendor menu until its close callback returns the actor to Idle. Tick recomputes the
 * vendor icon every frame without calling base.Tick. OnQuestBegin sets the icon, and spawns the
 * quest icon, when an objective starts. Objectives are compared by their integer enum order.
 */
using UnityEngine;
using System;

public class Merchant : InteractableActor {
	
	public Transform zoomTargetTransform;
	
	protected override void InitializeAnimations() {
		ANIM_MOVEMENT = "Walk";
		ANIM_IDLE = "Idle2";
	}
	
	public override void Tick(float deltaTime) {
		_stateMachine.Tick(deltaTime);
				
		// The icon is hidden during a cut scene, before APPROACH_TOWN, and during
		// TALK_TO_MERCHANT, the objective for which OnQuestBegin spawns the quest icon.
		if (CutSceneManager.HasActiveCutScene || (int)QuestManager.currentQuestObjective < (int)QuestManager.QuestObjective.APPROACH_TOWN || QuestManager.currentQuestObjective == QuestManager.QuestObjective.TALK_TO_MERCHANT) {
			DisableIcon();
		} else {
			EnableIcon();
		}				
	}
	
	protected override void OnQuestBegin (QuestManager.QuestObjective objective)
	{
		base.OnQuestBegin (objective);
		if (gameObject.activeSelf) {
			if ((int)objective > (int)QuestManager.QuestObjective.TALK_TO_MERCHANT) {
				EnableIcon();
			}
			else {
				DisableIcon();
				if (objective == QuestManager.QuestObjective.TALK_TO_MERCHANT) {
					SpawnQuestIcon();
				}
			}									
		}	
	}
	
	protected override void OnClick() {
		if (!CutSceneManager.HasActiveCutScene) {
			if ((int)QuestManager.currentQuestObjective > (int)QuestManager.QuestObjective.TALK_TO_MERCHANT) {
				if (!IsInState("Interact")) {
					GoToState("Interact");
				}
			}
			
			else if (QuestManager.currentQuestObjective == QuestManager.QuestObjective.TALK_TO_MERCHANT) {
				DestroyQuestIcon();
				QuestManager.CompleteMainObjective(QuestManager.currentQuestObjective);
			}
		}
	}
	
	public override void InteractBeginState(string prevStateName) {
		// The zoom target is placed 2 units up and 2.5 units toward the camera's left before the
		// camera blends to it.
		zoomTargetTransform.position = base.transform.position + base.transform.up*2f + -Camera.main.transform.right*2.5f;
		CameraManager.GetInstance().SetTarget(zoomTargetTransform, 0.2f);
		CameraManager.GetInstance().SetZoomDistance(0.05f, 0.2f);
		CameraManager.GetInstance().SetTargetRotation(Quaternion.Euler(45, 0, 0), 0.2f);
		InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.Vendor_Merchant, null, VendorWindowClosed);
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
