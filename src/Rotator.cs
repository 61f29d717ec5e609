/*
 * Spins the object each frame at per-axis speeds in degrees per second. Awake can pick each speed
 * at random once, and timing can use real time instead of scaled time.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {

	public float xRotationSpeed;
	public float yRotationSpeed;
	public float zRotationSpeed;
	public bool isRandom;
	public bool timeScaleIndependent;

	private Vector3 _rotation;
	private float _previousTickTime;

	void Awake()
	{
		// Angles build up in this vector and are not read back from the transform, so they can
		// grow past 360 without being normalized.
		_rotation = transform.localRotation.eulerAngles;
		if(isRandom)
		{
			xRotationSpeed = Random.Range(-xRotationSpeed, xRotationSpeed);
			yRotationSpeed = Random.Range(-yRotationSpeed, yRotationSpeed);
			zRotationSpeed = Random.Range(-zRotationSpeed, zRotationSpeed);
		}
	}

	void Update ()
	{
		float deltaTime;
		if(timeScaleIndependent)
		{
			deltaTime = Time.realtimeSinceStartup - _previousTickTime;
			_previousTickTime = Time.realtimeSinceStartup;
		}
		else
		{
			deltaTime = Time.deltaTime;
		}

		_rotation.x += (xRotationSpeed*deltaTime);
		_rotation.y += (yRotationSpeed*deltaTime);
		_rotation.z += (zRotationSpeed*deltaTime);
		transform.localRotation = Quaternion.Euler(_rotation);
	}
}
