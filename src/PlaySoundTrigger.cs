/*
 * Plays a clip attached to this trigger when a collider enters and another when one leaves, each
 * with its own volume and pitch; a null clip skips that side.
 */
using UnityEngine;

public class PlaySoundTrigger : MonoBehaviour 
{
	public AudioClip onEnterClip;
	public AudioClip onExitClip;
	public float onEnterVolume = 1f;
	public float onEnterPitch = 1f;
	public float onExitVolume = 1f;
	public float onExitPitch = 1f;
	
	void OnTriggerEnter(Collider other)
	{
		if(onEnterClip != null)
		{
			AudioManager.GetInstance().PlaySound(transform, onEnterClip, onEnterVolume, onEnterPitch , 0);
		}		
	}
	
	void OnTriggerExit(Collider other)
	{
		if(onExitClip != null)
		{
			AudioManager.GetInstance().PlaySound(transform, onExitClip, onExitVolume, onExitPitch , 0);
		}
	}
}
