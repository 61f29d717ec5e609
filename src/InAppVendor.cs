/*
 * A vendor NPC that opens the in-app vendor menu through the Interact state. Its icon and its
 * click use different objective thresholds. The icon shows outside cut scenes from APPROACH_TOWN
 * on, but a click opens the menu only for objectives after TALK_TO_MERCHANT.
 */
using UnityEngine;
using System;

public class InAppVendor : InteractableActor {
	
	public Transform zoomTargetTransform;
	
	protected override void InitializeAnimations() {
		ANIM_MOVEMENT = "Walk";
		ANIM_IDLE = "Idle2";
	}
	
	public override void Tick(float deltaTime) {
		_stateMachine.Tick(deltaTime);
		
		if (CutSceneManager.HasActiveCutScene || QuestManager.currentQuestObjective < QuestManager.QuestObjective.APPROACH_TOWN) {
			// Checking _hidingIcon first means SetActive is only called when the icon's state
			// actually changes.
			if (_hidingIcon == false) {
				DisableIcon();
			}			
		}
		else if (_hidingIcon) {
			EnableIcon();
		}
	}
	
	protected override void OnQuestBegin (QuestManager.QuestObjective objective)
	{
		base.OnQuestBegin (objective);
		if (gameObject.activeSelf) {
			// Tick re-evaluates every frame with the APPROACH_TOWN threshold. So, outside a cut
			// scene, an icon hidden here for an objective at or after APPROACH_TOWN comes back on
			// the next Tick.
			if (objective > QuestManager.QuestObjective.TALK_TO_MERCHANT) {
				EnableIcon();
			}
			else {
				DisableIcon();
			}									
		}	
	}

	
	protected override void OnClick() {
		if (!CutSceneManager.HasActiveCutScene && QuestManager.currentQuestObjective > QuestManager.QuestObjective.TALK_TO_MERCHANT && !IsInState("Interact")) {
			GoToState("Interact");
		}
	}
	
	public override void InteractBeginState(string prevStateName) {
		zoomTargetTransform.position = base.transform.position + base.transform.up*2f + -Camera.main.transform.right*2.5f;
		CameraManager.GetInstance().SetTarget(zoomTargetTransform, 0.2f);
		CameraManager.GetInstance().SetZoomDistance(0.05f, 0.2f);
		CameraManager.GetInstance().SetTargetRotation(Quaternion.Euler(45, 0, 0), 0.2f);
		InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.Vendor_InApp, null, VendorWindowClosed);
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
