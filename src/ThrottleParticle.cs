using UnityEngine;

/// <summary>
/// This will change a particle's emission rate at runtime.  It will destroy
/// itself upon completion.
/// </summary>
public class ThrottleParticle : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
		if ( particleSystems != null && particleSystems.Length > 0 ) {
			for ( int i = 0; i < particleSystems.Length; i++ ) {
				// Multiplies the rate set in the prefab, so a rate of 10 with a throttle of 0.5
				// gives 5; running twice on the same systems would compound.
				particleSystems[i].emissionRate *= ParticleManager.particleThrottleRate;
			}
		}
		// One-shot: removed after scaling so the throttle is applied once per instance.
		Destroy(this);
	}
}
