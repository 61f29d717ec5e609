/*
 * Plays one clip over and over, anchored to the player, after a random wait between minInterval
 * and maxInterval each time; the loop never exits by itself.
 */
using UnityEngine;
using System.Collections;

public class PlaySoundAtInterval : MonoBehaviour 
{
	public enum ClipType
	{
		SFX,
		AMBIENT_ONE_SHOT
	};
	
	public AudioClip clip;
	public ClipType typeOfClip;
	public float volume = 1f;
	public float pitch = 1f;
	public float minInterval = 1f;
	public float maxInterval = 5f;
	
	void Start () 
	{
		if(clip == null)
		{
			// Without a clip the component removes itself, so no coroutine is ever started.
			Destroy(this);
			return;
		}
		
		ManagedCoroutine.Create(PlayRoutine());
	}
	
	IEnumerator PlayRoutine()
	{
		while(true)
		{
			yield return new WaitForSeconds(Random.Range(minInterval, maxInterval));
			
			switch(typeOfClip)
			{
				case ClipType.SFX:
					AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, clip, volume, pitch , 0);
				break;
				case ClipType.AMBIENT_ONE_SHOT:
					AudioManager.GetInstance().PlayAmbient(ActorManager.Player.transform, clip, volume, pitch);
				break;
			}
		}
	}
}
