/*
 * An arena NPC that can be clicked to enter the Interact state. That state swings the camera to a
 * point beside it and opens the Arena menu. Closing the menu returns it to Idle. While
 * interacting, it turns toward the main camera on each tick.
 */
using UnityEngine;
using System;

public class ArenaMaster : InteractableActor {
	
	public Transform zoomTargetTransform;
	
	public override void Initialize() {
		base.Initialize();
	}
	
	protected override void InitializeAnimations() {
		ANIM_MOVEMENT = "Walk";
		ANIM_IDLE = "Idle2";
	}
	
	protected override void OnClick() {
		if (!IsInState("Interact")) {
			GoToState("Interact");
		}
	}
	
	public override void InteractBeginState(string prevStateName) {
		// The zoom target sits 2 units along the actor's up and 2.5 units toward the camera's
		// left, and the camera then blends to it.
		zoomTargetTransform.position = base.transform.position + base.transform.up*2 + -Camera.main.transform.right*2.5f;
		CameraManager.GetInstance().SetTarget(zoomTargetTransform, 0.2f);
		CameraManager.GetInstance().SetZoomDistance(0.05f, 0.2f);
		CameraManager.GetInstance().SetTargetRotation(Quaternion.Euler(45, 0, 0), 0.2f);
		InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.Arena, null, ArenaWindowClosed);
	}
	
	public override void InteractTick(float deltaTime) {
		Quaternion rotation = Quaternion.LookRotation(Vector3.Normalize(Camera.main.transform.position - transform.position));
		rotation.x = transform.rotation.x;
		rotation.z = transform.rotation.z;
		transform.rotation = rotation;
	}
	
	public override void InteractEndState(string nextStateName) {}
	
	public void ArenaWindowClosed() {
		GoToState("Idle");
	}
}
