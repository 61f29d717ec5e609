/*
 * Counts duration down in scaled time, then stops emission on all child ParticleSystems and
 * destroys the object fadeOutTime seconds later, so existing particles can run out. Example:
 * duration 2 and fadeOutTime 1 stop emission at 2 s and destroy the object at 3 s.
 */
using UnityEngine;

public class TimedParticle : MonoBehaviour
{
    public float duration;
    public float fadeOutTime;

    /// <summary>
    /// Kill sets this, so the countdown and Kill each run only once.
    /// </summary>
    bool _waitingForDestroy = false;
	
	void Update ()
    {
        if (!_waitingForDestroy)
        {
            duration -= Time.deltaTime;

            if (duration <= 0.0f)
            {
                Kill();
            }
        }
	}

    void Kill()
    {
        _waitingForDestroy = true;

        ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
        
        if (systems != null && systems.Length > 0)
        {
            for (int i = 0; i < systems.Length; i++)
            {
                systems[i].enableEmission = false;
            }
        }

        Destroy(gameObject, fadeOutTime);
    }
}
