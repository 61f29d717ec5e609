using UnityEngine;

public class FreezeRotation : MonoBehaviour 
{
    private Quaternion _defaultRot;

	// Use this for initialization
	void Start () 
    {
        // Keeps the world rotation from Start, so the object never turns with its parent.
        _defaultRot = transform.rotation;
	}
	
	// Update is called once per frame
	void Update () 
    {
        // Reapplied every frame, which overwrites any rotation made earlier in the frame.
        transform.rotation = _defaultRot;
	}
}
