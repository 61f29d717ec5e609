/*
 * Each frame, turns the object's forward axis toward the Constants main camera, keeping whichever
 * raw quaternion components are flagged from the rotation captured in Start.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour {
	
	public bool constrainX;
	public bool constrainY;
	public bool constrainZ;

	// Private Variables;
	private Quaternion _originalRot;
	private Quaternion _currentRot;

	void Start () {
		_originalRot = transform.rotation;	
	}
	
	void Update () {
		if(Constants.Instance!=null && Constants.Instance.mainCam!=null){
			_currentRot  = Quaternion.LookRotation(Vector3.Normalize(Constants.Instance.mainCam.transform.position - transform.position));
			
			// These flags copy quaternion components, not Euler angles.
			if(constrainX){
				_currentRot.x = _originalRot.x;
			}
			if(constrainY){
				_currentRot.y = _originalRot.y;
			}
			if(constrainZ){
				_currentRot.z = _originalRot.z;
			}
			transform.rotation = _currentRot;
		}
	}
}
