using UnityEngine;

public class Translator : MonoBehaviour {

	/// <summary>
	/// Applies to the end of the movement despite the name.
	/// </summary>
	public enum OnScaleEnd { DO_NOTHING, DEACTIVATE_SCRIPT, DESTROY_SCRIPT, DESTROY_GAMEOBJECT, DESTROY_PARENT, SET_INACTIVE }; // What to do when the movement is complete
	
	public Vector3 startPos = Vector3.one; // The starting position
	public Vector3 endPos = Vector3.one; // The destination vector
	public float duration = 1; // The total time it should last, in seconds
	public float delay; // Allows for a delay before this movement, in seconds
	public bool local = true; // True if this should use localPosition instead of position
	public SoldaTia.EasingMode easingMode;
	public OnScaleEnd onEnd;
	public bool doNotSetPosOnStart; // If false, set the objects position to startPos in OnEnable()
	
	private float _currentDelay;
	private float _currentDuration;
	private Vector3 _currentPosition;

	/// <summary>
	/// Progress resets here, so re-enabling after DEACTIVATE_SCRIPT or SET_INACTIVE replays the
	/// move and its delay.
	/// </summary>
	void OnEnable () {
		// If we want to start at the start position, then set the position to startPos
		if(!doNotSetPosOnStart){
			if(local){
				transform.localPosition = startPos;
			}
			else{
				transform.position = startPos;
			}
		}
		if(onEnd == OnScaleEnd.SET_INACTIVE){
			gameObject.SetActive(true);
		}
		
		_currentDuration = 0;
		_currentDelay = 0;
	}
	
	void Update () {
		// if (delay seconds have passed)
		if(_currentDelay >= delay){
			// Slowly increase the total time this has been running for
			if(_currentDuration < duration){
				// Time is added before easing, so the first moving frame is already past startPos.
				_currentDuration += Time.deltaTime;
				
				float a = AI.FuzzyLogic.IsItMax(_currentDuration, 0f, duration, true);
				
				// Ease takes the start value and the change, not the end value.
				_currentPosition.x = SoldaTia.Ease(easingMode, startPos.x, endPos.x-startPos.x, a);
				_currentPosition.y = SoldaTia.Ease(easingMode, startPos.y, endPos.y-startPos.y, a);
				_currentPosition.z = SoldaTia.Ease(easingMode, startPos.z, endPos.z-startPos.z, a);
				
				if(local){
					transform.localPosition = _currentPosition;
				}
				else{
					transform.position = _currentPosition;
				}
			}
			else{
				// The object has finished moving
				switch(onEnd){
					case OnScaleEnd.DO_NOTHING:
						break;
					case OnScaleEnd.DEACTIVATE_SCRIPT:
						this.enabled = false;
						break;
					case OnScaleEnd.DESTROY_GAMEOBJECT:
						Destroy(this.gameObject);
						break;
					case OnScaleEnd.DESTROY_PARENT:
						// Requires a parent; with none, transform.parent is null and this throws.
						Destroy(transform.parent.gameObject);
						break;
					case OnScaleEnd.DESTROY_SCRIPT:
						Destroy(this);
						break;
					case OnScaleEnd.SET_INACTIVE:
						this.gameObject.SetActive(false);
						break;
				}
			}
		}
		else{
			_currentDelay += Time.deltaTime;
		}
	}
}
