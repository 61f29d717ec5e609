// Replaces NGUI's IgnoreTimeScale for this project (NGUI itself is not here): a base behaviour that
// measures real time between its own updates, so subclasses keep moving while Time.timeScale is 0.
using UnityEngine;

public class IgnoreTimeScale : MonoBehaviour
{
	float _lastRealTime = -1f;
	float _realTimeDelta;
	float _realTime;

	/// <summary>Real seconds between the last two calls of UpdateRealTimeDelta.</summary>
	public float realTimeDelta { get { return _realTimeDelta; } }

	/// <summary>Real seconds this behaviour has counted, the sum of its realTimeDelta steps.</summary>
	public float realTime { get { return _realTime; } }

	/// <summary>Measures the real time since the previous call (0 on the first call), keeps it in
	/// realTimeDelta and adds it to realTime.</summary>
	protected float UpdateRealTimeDelta()
	{
		float now = Time.realtimeSinceStartup;
		_realTimeDelta = _lastRealTime < 0f ? 0f : Mathf.Max(0f, now - _lastRealTime);
		_lastRealTime = now;
		_realTime += _realTimeDelta;
		return _realTimeDelta;
	}
}
