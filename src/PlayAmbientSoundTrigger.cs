/*
 * Starts an ambient clip at this object's position when a collider enters the trigger; a looping
 * clip is stopped by its name on exit, while a one-shot is left to finish.
 */
using UnityEngine;

public class PlayAmbientSoundTrigger : MonoBehaviour 
{
	public AudioClip clip;
	public bool oneShot = false;
	public float volume = 1f;
	public float pitch = 1f;
	
	void OnTriggerEnter(Collider other)
	{
		if(clip != null)
		{
			if(oneShot)
			{
				AudioManager.GetInstance().PlayAmbient(transform.position, clip, volume, pitch);
			}
			else
			{
				AudioManager.GetInstance().PlayAmbient_Looping(transform.position, clip, volume, pitch);	
			}
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if(clip != null && !oneShot)
		{
			AudioManager.GetInstance().StopSound_Looping(clip.name);
		}
	}
}
