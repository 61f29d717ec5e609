/*
 * Each Update moves this object to the target's position plus a stored offset, on the chosen axes
 * only, and leaves the other axes unchanged.
 */
using UnityEngine;

public class FollowAxis : MonoBehaviour 
{
	public Transform Target;
	public bool X = true;
	public bool Y = false;
	public bool Z = false;
	public bool Follow = true;	
	public bool UseOffset = true;
	private Vector3 initialOffset;
	private Vector3 tempPos;
	
	// Use this for initialization
	void Start()
	{
		ResetOffset();
	}

	/// <summary>
	/// Captures the current separation from Target; without a Target, or with UseOffset false, the
	/// offset is zero and the object snaps onto the target.
	/// </summary>
	public void ResetOffset()
	{
		if ( Target != null && UseOffset )
			initialOffset = transform.position - Target.position;
		else
			initialOffset = Vector3.zero;
	}
	
	public void Update()
	{
		if (Target != null && Follow)
		{
			tempPos = transform.position;
			if (X) tempPos.x = Target.position.x + initialOffset.x;
			if (Y) tempPos.y = Target.position.y + initialOffset.y;
			if (Z) tempPos.z = Target.position.z + initialOffset.z;
			transform.position = tempPos;
		}
	}
}
