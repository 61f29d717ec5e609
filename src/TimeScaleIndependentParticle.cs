/*
 * Each frame steps every child ParticleSystem found in Start forward by the real-time delta kept
 * by the IgnoreTimeScale base, and skips any that were destroyed.
 */
using UnityEngine;

public class TimeScaleIndependentParticle : IgnoreTimeScale
{
    ParticleSystem[] _particles;

	void Start ()
    {
        _particles = gameObject.GetComponentsInChildren<ParticleSystem>();
	}
	
	void Update ()
    {
        UpdateRealTimeDelta();

	    for (int i=0;i<_particles.Length;i++)
        {
            if (_particles[i] != null)
            {
                _particles[i].Simulate(realTimeDelta, false, false);
            }
        }
	}
}
