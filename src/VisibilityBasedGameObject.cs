using UnityEngine;

/// <summary>
/// Optimization script that activates this game object's children when it enters the camera's view and deactivates them when it exits
/// </summary>
public class VisibilityBasedGameObject : MonoBehaviour {
	
	/// <summary>
	/// Needs a Renderer on this object, which sends these messages.
	/// </summary>
	void OnBecameVisible () {
		SetChildrenActive(true);
	}
	
	void OnBecameInvisible () {
		SetChildrenActive(false);	
	}
	
	private void SetChildrenActive (bool active) {
		foreach (Transform child in this.transform) {
			child.gameObject.SetActive(active);
		}
	}
}
