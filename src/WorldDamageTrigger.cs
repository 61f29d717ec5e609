/*
 * Forwards enter and exit to the nearest WorldDamageParent above it. A non-player collider passes
 * null, which the parent ignores.
 */
using UnityEngine;

public class WorldDamageTrigger : MonoBehaviour {
	private WorldDamageParent _parent;
	// Use this for initialization
	void Start () {
		_parent = NGUITools.FindInParents<WorldDamageParent>(gameObject);

	}

	void OnTriggerEnter(Collider other) {
		if(_parent != null) {
			_parent.OnEnter(other.gameObject.GetComponent<PlayerActor>());
		}
	}

	void OnTriggerExit(Collider other) {
		if(_parent != null) {
			_parent.OnExit(other.gameObject.GetComponent<PlayerActor>());
		}
	}
}
