/*
 * Plays one clip at scene start through AudioManager, routing it by typeOfClip as a
 * player-anchored effect, music, looping ambient or one-shot ambient.
 */
using UnityEngine;

public class PlaySoundOnStart : MonoBehaviour 
{
	public enum ClipType
	{
		SFX,
		MUSIC,
		AMBIENT,
		AMBIENT_ONE_SHOT
	};
	
	public AudioClip clip;
	public ClipType typeOfClip;
	public float volume = 1f;
	public float pitch = 1f;
	
	void Start () 
	{
		if(clip != null)
		{
			switch(typeOfClip)
			{
				case ClipType.SFX:
					AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, clip, volume, pitch , 0);
				break;
				case ClipType.MUSIC:
					AudioManager.GetInstance().PlayMusic(clip, volume, pitch);
				break;
				case ClipType.AMBIENT:
					AudioManager.GetInstance().PlayAmbient_Looping(ActorManager.Player.transform, clip, volume, pitch);
				break;
				case ClipType.AMBIENT_ONE_SHOT:
					AudioManager.GetInstance().PlayAmbient(ActorManager.Player.transform, clip, volume, pitch);
				break;
			}
		}
		
		// Destroys the whole game object whether or not a clip was set, so it lives only long
		// enough to start the sound.
		Destroy(gameObject);
	}
}
