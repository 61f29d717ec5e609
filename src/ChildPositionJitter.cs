/*
 * Moves a child to a new local position from SoldaTia.RandomVector3(JitterMagnitude) at a set
 * frame interval.
 */
using UnityEngine;

public class ChildPositionJitter : MonoBehaviour 
{
	public Vector3 JitterMagnitude;
	public Transform childTransform;

	public int FramesToSkip;
	private int framesSinceLastUpdate = 0;

	public void Update ()
	{
		// With FramesToSkip set to 2 the move happens every third frame, and with 0 it happens
		// every frame.
		if (childTransform != null && framesSinceLastUpdate >= FramesToSkip) {
				childTransform.localPosition = SoldaTia.RandomVector3 (JitterMagnitude);
				framesSinceLastUpdate = 0;				
		} else {
			framesSinceLastUpdate++;
				}
	}
}
