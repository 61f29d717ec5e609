using UnityEngine;

/// <summary>
/// Empty component with empty Start and Update.
/// </summary>
public class WorldDebuffTrigger : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
