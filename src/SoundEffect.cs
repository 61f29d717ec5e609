/*
 * Wraps one AudioSource as a reusable player handed out and pooled by AudioManager. Play places
 * the object, sets up the source, subscribes AdjustVolume to its sound type's volume event and
 * starts playback. A one-shot then waits in PlayRoutine and calls Stop, while a looping sound runs
 * until a stop event names its clip. Stop removes those subscriptions, clears the clip and returns
 * the component to the pool.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class SoundEffect : MonoBehaviour 
{	
	private AudioSource _src = null;
	private AudioManager.SoundType _soundType;
	private float _baseVolume;
	private bool _paused = false;
	
	// public
	public AudioSource AudioSrc { get { if(!_src) { _src = audio; } return _src; } }
	public bool IsPlaying { get { return (AudioSrc != null) ? AudioSrc.isPlaying : false; } }
	public AudioManager.SoundType SoundType { get { return _soundType; } }
	public bool IsLooping { get { return (AudioSrc != null) ? AudioSrc.loop : false; } }

	void OnDestroy()
	{
		// Leaves the same volume event that Play joined, so a destroyed effect is not called by
		// later volume changes.
		switch(_soundType)
		{
			case AudioManager.SoundType.SFX:
			AudioManager.onSfxVolumeChanged -= AdjustVolume;
			break;
			
			case AudioManager.SoundType.AMBIENT:
			AudioManager.onAmbientVolumeChanged -= AdjustVolume;
			break;
			
			case AudioManager.SoundType.MUSIC:
			AudioManager.onMusicVolumeChanged -= AdjustVolume;
			break;
		}
		
		// The stop-event handler is removed only while loop is still set, because Stop clears loop
		// when it removes the handler itself.
		if(AudioSrc != null && AudioSrc.loop)
		{
			AudioManager.onStopLoopingSound -= StopLoopingSound;
		}
	}
	
	// public
	public void Play(AudioManager.SoundType soundType, AudioClip clip, Transform parent, float volume, float pitch, bool loop = false)
	{
		transform.parent = parent;
		transform.localPosition = Vector3.zero;
		
		Play(soundType, clip, volume, pitch, loop);
	}
	
	public void Play(AudioManager.SoundType soundType, AudioClip clip, Vector3 position, float volume, float pitch, bool loop = false)
	{
		transform.parent = null;
		transform.position = position;
		
		Play(soundType, clip, volume, pitch, loop);
	}
	
	/// <summary>
	/// The given volume is stored as a base that AdjustVolume multiplies by the category setting,
	/// so later setting changes rescale sounds already playing: a base of 0.5 at sfxVolume 0.8
	/// plays at 0.4.
	/// </summary>
	public void Play(AudioManager.SoundType soundType, AudioClip clip, float volume, float pitch, bool loop)
	{
		name = "AudioClip: " + clip.name;
	
		AudioSrc.clip = clip;
		AudioSrc.loop = loop;
		AudioSrc.dopplerLevel = 0f;
		AudioSrc.pitch = pitch;
		
		_soundType = soundType;
		_baseVolume = volume;

		switch(_soundType)
		{
			case AudioManager.SoundType.SFX:
			AudioManager.onSfxVolumeChanged += AdjustVolume;
			break;
			
			case AudioManager.SoundType.AMBIENT:
			AudioManager.onAmbientVolumeChanged += AdjustVolume;
			break;
			
			case AudioManager.SoundType.MUSIC:
			AudioManager.onMusicVolumeChanged += AdjustVolume;
			break;
		}
		
		AdjustVolume();
		
		AudioSrc.Play();
	
		// One-shots end through PlayRoutine; looping sounds end only through Stop or a matching
		// stop event.
		if(loop == false)
		{			
			StartCoroutine (PlayRoutine());
		}
		else
		{
			// If looping sound, listen on stop event
			AudioManager.onStopLoopingSound += StopLoopingSound;
		}
	}
	
	public void Stop()
	{
		_paused = false;
		// Unsubscribing and clearing loop together keep the loop flag and the stop-event
		// subscription in step.
		if(AudioSrc.loop == true)
		{
			AudioManager.onStopLoopingSound -= StopLoopingSound;
			AudioSrc.loop = false;
		}
		
		if(AudioSrc.isPlaying == true)
		{
			AudioSrc.Stop();
		}
		
		AudioSrc.clip = null;
		
		switch(_soundType)
		{
			case AudioManager.SoundType.SFX:
			AudioManager.onSfxVolumeChanged -= AdjustVolume;
			break;
			
			case AudioManager.SoundType.AMBIENT:
			AudioManager.onAmbientVolumeChanged -= AdjustVolume;
			break;
			
			case AudioManager.SoundType.MUSIC:
			AudioManager.onMusicVolumeChanged -= AdjustVolume;
			break;
		}
		
		// Once cleaned up, the component goes back to AudioManager's pool for a later Play.
		AudioManager.GetInstance().AddSoundEffectToPool(this);	
	}
	
	public void Resume()
	{
		if(AudioSrc != null && AudioSrc.clip != null && IsPlaying == false)
		{
			_paused = false;
			AudioSrc.Play();
		}
	}
	
	public void Pause()
	{
		if(IsPlaying == true)
		{
			_paused = true;
			AudioSrc.Pause();
		}
	}
	
	// private
	IEnumerator PlayRoutine()
	{
		if(AudioSrc.clip != null)
		{
			// Waits out the clip's length, then polls every 0.1 s, so a paused effect is kept
			// until playback really ends.
			yield return new WaitForSeconds(AudioSrc.clip.length);
		}
		
		while(AudioSrc.isPlaying == true || _paused == true)
		{
			yield return new WaitForSeconds(0.1f);
		}
		
		Stop();
	}
	
	private void AdjustVolume()
	{
		if(AudioSrc != null)
		{
			switch(_soundType)
			{
				case AudioManager.SoundType.SFX:
					AudioSrc.volume = _baseVolume * AudioManager.sfxVolume;
				break;
				
				case AudioManager.SoundType.AMBIENT:
					AudioSrc.volume = _baseVolume * AudioManager.ambientVolume;
				break;
				
				case AudioManager.SoundType.MUSIC:
					AudioSrc.volume = _baseVolume * AudioManager.musicVolume;
				break;
			}
		}
	}
	
	private void StopLoopingSound(string clipName)
	{
		// Matches on clip name only, so every looping effect playing a clip with that name stops
		// together.
		if(AudioSrc != null && AudioSrc.clip != null && AudioSrc.clip.name == clipName)
		{
			Stop();	
		}
	}
}
