using UnityEngine;
using System;

[ExecuteInEditMode]
public class ScaleBetweenTransforms : MonoBehaviour {

	public enum Axis
	{
		X,
		Y,
		Z
	}

	public Transform transformA;
	public Transform transformB;
	public float multiplier = 1;
	public float offset;
	public Axis scaleAxis;
	public Axis rotateAxis;
	
	public void Tick()
	{		
		// only runs if both transforms are set
		if(transformA && transformB)
		{
			// Sets Scale to the distance between the two transforms
			Vector3 newScale = transform.localScale;
			switch(scaleAxis)
			{
				case ScaleBetweenTransforms.Axis.X: newScale.x = (Vector3.Distance(transformA.position, transformB.position)/Constants.Instance.uiRoot.transform.localScale.x)*multiplier + offset; break;
				case ScaleBetweenTransforms.Axis.Y: newScale.y = (Vector3.Distance(transformA.position, transformB.position)/Constants.Instance.uiRoot.transform.localScale.y)*multiplier + offset; break;
				case ScaleBetweenTransforms.Axis.Z: newScale.z = (Vector3.Distance(transformA.position, transformB.position)/Constants.Instance.uiRoot.transform.localScale.z)*multiplier + offset; break;
			}
			transform.localScale = newScale;

			// Sets Rotation to make the arrow point from one transform to the other
			switch(rotateAxis)
			{
				case ScaleBetweenTransforms.Axis.X:
					Vector3 unitVectorX = Vector3.up;
					Vector3 upX = Vector3.Cross(Vector3.right, unitVectorX);

					Vector3 arrowX = Vector3.Normalize(transformA.position - transformB.position);

					// Determines the sign of the angle, works for all planes
					float signX = (Vector3.Dot(arrowX, upX) > 0.0f) ? 1.0f : -1.0f;

					float degreeX = Vector3.Angle(arrowX, unitVectorX);

					transform.rotation = Quaternion.Euler(new Vector3(signX * degreeX, 0.0f, 0.0f));
					break;
				case ScaleBetweenTransforms.Axis.Y:
					Vector3 unitVectorY = Vector3.left;
					Vector3 upY = Vector3.Cross(Vector3.up, unitVectorY);

					Vector3 arrowY = Vector3.Normalize(transformA.position - transformB.position);

					// Determines the sign of the angle, works for all planes
					float signY = (Vector3.Dot(arrowY, upY) > 0.0f) ? 1.0f : -1.0f;

					float degreeY = Vector3.Angle(arrowY, unitVectorY);

					transform.rotation = Quaternion.Euler(new Vector3(0.0f, signY * degreeY, 0.0f));
					break;
				case ScaleBetweenTransforms.Axis.Z:
					Vector3 unitVectorZ = Vector3.up;
					Vector3 upZ = Vector3.Cross(Vector3.forward, unitVectorZ);

					Vector3 arrowZ = Vector3.Normalize(transformA.position - transformB.position);

					// Determines the sign of the angle, works for all planes
					float signZ = (Vector3.Dot(arrowZ, upZ) > 0.0f) ? 1.0f : -1.0f;

					float degreeZ = Vector3.Angle(arrowZ, unitVectorZ);

					transform.rotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, signZ * degreeZ));
					break;
			}

			// Sets Position to be in the middle of the other two transforms
			transform.position = Vector3.Lerp(transformA.position, transformB.position, .5f);
		}
	}
}
