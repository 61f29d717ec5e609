/*
 * Looks up the ParticleEmitter components under this object once, in Start.
 */
using UnityEngine;

public class ParticleScaleByTransform_Legacy : MonoBehaviour
{	
	void Start()
    {
		ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter>();

		for(int i=0;i<emitters.Length;i++)
        {
		}
	}	
}
