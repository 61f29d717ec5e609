/*
 * Rotates a spinner in fixed steps driven by real time, so it keeps turning while Time.timeScale
 * is zero.
 */
using UnityEngine;

public class LoadingPanel : MonoBehaviour
{
    private float lastTickTime;
    private float tickInterval;

	public Transform LoadingCircle;
    public float rotationPerTick = 45f;
    public float TicksPerSecond = 4f;

    void Awake()
    {
        if(TicksPerSecond != 0f)
        {
            this.tickInterval = 1f / TicksPerSecond;
        }
        else
        {
            this.tickInterval = 0f;
        }
    }
    
    void Update()
    {
		// The defaults give ticks every 0.25 seconds of 45 degrees each, 180 degrees a second; a
		// rate of zero steps on any frame where real time has advanced.
		if(Time.realtimeSinceStartup - lastTickTime > tickInterval)
        {
			LoadingCircle.Rotate(Vector3.forward * rotationPerTick);

            lastTickTime = Time.realtimeSinceStartup;
        }
    }
}
