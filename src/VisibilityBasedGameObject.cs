using UnityEngine;

/// <summary>
/// Optimization script that activates this game object when it enters the camera's view and deactivates it when it exits
/// </summary>
public class VisibilityBasedGameObject : MonoBehaviour {
	
	/// <summary>
	/// Needs a Renderer on this object, which sends these messages.
	/// </summary>
	void OnBecameVisible () {
		this.gameObject.SetActive(true);
	}
	
	void OnBecameInvisible () {
		this.gameObject.SetActive(false);	
	}
}
