/*
 * Pools reusable sound containers (a GameObject carrying an AudioSource and a SoundEffect) and
 * uses them to play one-shot and looping sound effects, music and ambient clips, either attached
 * to a transform or at a world position. GetInstance creates the persistent singleton, and
 * Initialize must run before any play call, because both the per-clip throttle dictionary and the
 * pool are created there. Play calls pop a container from the end of a static list, and containers
 * come back through AddSoundEffectToPool. Volumes live in static fields that raise change events.
 * Pause and resume scan the whole scene for SoundEffect components and select them by SoundType.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AI;

/// <summary>
/// All pool, throttle and volume state is static, so it is shared across instances. The single
/// instance mainly serves as the parent transform for idle containers.
/// </summary>
public class AudioManager : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// Upper bound of the ambientVolume range and the starting ambient volume.
    /// </summary>
    public const float AMBIENT_VOLUME = 0.33f;
    /// <summary>
    /// Multiplier applied to the requested volume by most play calls. At 1 it leaves the volume
    /// unchanged.
    /// </summary>
    public const float VOLUME_SCALE = 1f;
    #endregion
    
    #region Private Members
    /// <summary>
    /// Set only by GetInstance.
    /// </summary>
    private static AudioManager _instance;
    /// <summary>
    /// Number of containers created each time the pool runs empty.
    /// </summary>
    const int AUDIO_BLOCK_SIZE = 5;
    /// <summary>
    /// Minimum seconds between two accepted plays of the same clip name. It stays 0 on devices not
    /// listed in Initialize's switch, which means no throttling there.
    /// </summary>
    private static float _timeBetweenPlays = 0f;
    /// <summary>
    /// Idle containers; taken from and returned to the end of the list.
    /// </summary>
    static List<SoundEffect> _audioPool;
    /// <summary>
    /// Clip name mapped to the realtimeSinceStartup of its last accepted play. Entries are only
    /// removed by ClearAudioPool.
    /// </summary>
    static Dictionary<string, float> _currentlyPlayingSFX;
    #endregion
    
    #region enums
    /// <summary>
    /// Tag passed with every play; pause and resume use it to pick out music or ambient sounds.
    /// </summary>
    public enum SoundType
    {
        SFX,
        MUSIC,
        AMBIENT
    }
    #endregion
    
    #region Instance Speffic Members
    public static float cleanupInterval = 1.0f;
    static float _sfxVolume = 1.0f;
    static float _musicVolume = 1.0f;
    /// <summary>
    /// Starts at the ambient cap rather than 1.
    /// </summary>
    static float _ambientVolume = AMBIENT_VOLUME;
    #endregion

    #region Static Public Members
    /// <summary>
    /// The stored value is read through FuzzyLogic.IsItMax and written through FuzzyLogic.Defuzzify
    /// over 0..1. The setter also copies the result into NGUITools.soundVolume so UI sounds follow,
    /// then raises onSfxVolumeChanged.
    /// </summary>
    public static float sfxVolume
    {
        get
        {
            return FuzzyLogic.IsItMax(AudioManager._sfxVolume, 0f, 1f, true);
        }
        set
        {
            AudioManager._sfxVolume = FuzzyLogic.Defuzzify(value, 0f, 1f);
            NGUITools.soundVolume = FuzzyLogic.Defuzzify(value, 0f, 1f);
            if (AudioManager.onSfxVolumeChanged != null)
            { 
                AudioManager.onSfxVolumeChanged();
            }
        }
    }

    /// <summary>
    /// Same scheme as sfxVolume, without the NGUI update.
    /// </summary>
    public static float musicVolume
    {
        get
        {
            return FuzzyLogic.IsItMax(AudioManager._musicVolume, 0f, 1f, true);
        }
        set
        {
            AudioManager._musicVolume = FuzzyLogic.Defuzzify(value, 0f, 1f);
            if (AudioManager.onMusicVolumeChanged != null)
            {
                AudioManager.onMusicVolumeChanged();
            }
        }
    }

    /// <summary>
    /// Uses the range 0..AMBIENT_VOLUME instead of 0..1, so the ambient level cannot be set above
    /// the cap through this property.
    /// </summary>
    public static float ambientVolume
    {
        get
        {
            return FuzzyLogic.IsItMax(AudioManager._ambientVolume, 0f, AudioManager.AMBIENT_VOLUME, true);
        }
        set
        {
            AudioManager._ambientVolume = FuzzyLogic.Defuzzify(value, 0f, AudioManager.AMBIENT_VOLUME);
            if (AudioManager.onAmbientVolumeChanged != null)
            {
                AudioManager.onAmbientVolumeChanged();
            }
        }
    }
    #endregion
    #region Static Constructor/Destructor
    /// <summary>
    /// Creates the manager on first call and marks it DontDestroyOnLoad. Because idle containers
    /// are parented to it, the pool survives scene loads too. It does not look for an existing
    /// AudioManager in the scene.
    /// </summary>
    public static AudioManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new GameObject("AudioManager").AddComponent<AudioManager>();
            DontDestroyOnLoad(_instance.gameObject);
        } 
        return _instance;
    }
    #endregion

    #region Initialize
    /// <summary>
    /// Safe to call repeatedly: the dictionary and pool are created only once, but the listener
    /// move below runs on every call. Outside the main menu and loading scenes it requires
    /// ActorManager.Player to exist.
    /// </summary>
    public void Initialize()
    {
        if (_currentlyPlayingSFX == null)
        {
            _currentlyPlayingSFX = new Dictionary<string, float>();
            // Only the listed devices get a throttle interval; any other device keeps the previous
            // value, 0 at start.
            switch (GameManager.Device)
            {
                case GameManager.DeviceType.iPad:
                case GameManager.DeviceType.iPhone_Retina:
                case GameManager.DeviceType.iPhone:
                    _timeBetweenPlays = 0.2f;
                    break;

                case GameManager.DeviceType.iPad_Retina:
                case GameManager.DeviceType.iPhone_Retina_Wide:
                    _timeBetweenPlays = 0.05f;
                    break;

            }
        }

        if (_audioPool == null)
        {
            _audioPool = new List<SoundEffect>();
            // Starts the pool with one block of five containers.
            SpawnNewAudioBlock();
        }

        // Destroy the camera's audio listener, if we have one and this isn't the main menu or loading scene
        if (!Constants.IsMainMenuScene() && !Constants.IsLoadingScene() &&
            Constants.Instance.mainCam != null && 
            Constants.Instance.mainCam.GetComponent<AudioListener>() != null)
        {
            Destroy(Constants.Instance.mainCam.GetComponent<AudioListener>());
        } 

        // Add the audio listener to the player, if this isn't the main menu scene
        if (!Constants.IsMainMenuScene() && !Constants.IsLoadingScene() && !ActorManager.Player.gameObject.GetComponent<AudioListener>())
        {
            ActorManager.Player.gameObject.AddComponent<AudioListener>();
        }
    }
    #endregion
    
    /// <summary>
    /// These events are reset to null by ClearAudioPool, so subscribers must subscribe again after
    /// it runs.
    /// </summary>
    public static event System.Action onSfxVolumeChanged;
    
    public static event System.Action onAmbientVolumeChanged;
    
    public static event System.Action onMusicVolumeChanged;
    
    /// <summary>
    /// Carries the clip name; each subscriber decides whether the name matches what it is playing.
    /// </summary>
    public static event System.Action<string> onStopLoopingSound;
    
    /// <summary>
    /// Only broadcasts; null or empty names are ignored, and nothing is stopped unless a subscriber
    /// reacts.
    /// </summary>
    public void StopSound_Looping(string clipName)
    {
        if (!string.IsNullOrEmpty(clipName))
        {
            if (onStopLoopingSound != null) 
                onStopLoopingSound(clipName);
        }
    }
    /// <summary>
    /// Returns null if Initialize has not created the pool. An empty pool is refilled with five new
    /// containers first, so after initialization a container is always returned. The caller owns it
    /// until it is handed back through AddSoundEffectToPool.
    /// </summary>
    SoundEffect GetSoundContainer()
    {
        if (_audioPool == null) return null;
        if (_audioPool.Count < 1) SpawnNewAudioBlock();
        
        SoundEffect se = _audioPool[_audioPool.Count - 1];
        _audioPool.RemoveAt(_audioPool.Count - 1);
        return se;
    }

    /// <summary>
    /// Renames the container, parents it under the manager at local origin, and makes it available
    /// again. Null is ignored. The pool must already exist.
    /// </summary>
    public void AddSoundEffectToPool(SoundEffect se)
    {
        if (se != null)
        {
            se.gameObject.name = "Empty Sound Effect";
            se.transform.parent = this.transform;
            se.transform.localPosition = Vector3.zero;
            _audioPool.Add(se);
        }
    }

    /// <summary>
    /// New containers go through AddSoundEffectToPool so they are named and parented exactly like
    /// returned ones.
    /// </summary>
    void SpawnNewAudioBlock()
    {
        for (int i = 0; i < AUDIO_BLOCK_SIZE; i++)
        {
            GameObject newAudioContainer = new GameObject();
            newAudioContainer.AddComponent<AudioSource>();
            AddSoundEffectToPool(newAudioContainer.AddComponent<SoundEffect>());
        }
    }

    /// <summary>
    /// The list is emptied but kept non-null, so Initialize will not refill it; the next
    /// GetSoundContainer creates a fresh block instead. Every SoundEffect in the scene is
    /// destroyed, pooled ones included. Clearing the dictionary also resets every clip's throttle.
    /// </summary>
    public void ClearAudioPool()
    {
        if (_audioPool != null && _audioPool.Count > 0) _audioPool.Clear();
        if (_currentlyPlayingSFX != null && _currentlyPlayingSFX.Count > 0) _currentlyPlayingSFX.Clear();
        onSfxVolumeChanged = null;
        onAmbientVolumeChanged = null;
        onMusicVolumeChanged = null;
        onStopLoopingSound = null;
        SoundEffect[] soundEffectsInScene = (SoundEffect[])FindObjectsOfType(typeof(SoundEffect));
        if (soundEffectsInScene != null && soundEffectsInScene.Length > 0)
        {
            for (int i = 0; i < soundEffectsInScene.Length; i++)
            {
                if (soundEffectsInScene[i] != null) Destroy(soundEffectsInScene[i].gameObject);
            }
            soundEffectsInScene = null;
        }
    }
    
#region Sound Player Methods

    #region One Shots

        public SoundEffect PlaySound(Transform parent, AudioClip clip, float volume = 1.0f, float pitch = 1.0f, float delay = 0f)
        {
            // CanPlaySound is checked last so a call rejected for audio, clip or parent reasons
            // does not record a play time.
            if (Constants.ENABLE_AUDIO && clip != null && parent != null && CanPlaySound(clip.name))
            {
                SoundEffect newSE = GetSoundContainer();

                if (newSE != null)
                {
                    // A non-zero delay starts a coroutine. The container is returned at once but
                    // does not play until the delay ends.
                    if (delay != 0)
                    {
                        ManagedCoroutine.Create(PlaySound_Routine(newSE, parent, clip, volume, pitch, delay));
                    }
                    else
                    {
                        newSE.Play(SoundType.SFX, clip, parent, AudioManager.VOLUME_SCALE * volume, pitch);
                    }
                }
                // Null here means the pool was not initialized; a throttled or rejected call also
                // returns null.
                return newSE;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The container is re-checked after the wait because it may have been destroyed in the
        /// meantime, for example by ClearAudioPool.
        /// </summary>
        IEnumerator PlaySound_Routine(SoundEffect se, Transform parent, AudioClip clip, float volume = 1.0f, float pitch = 1.0f, float delay = 0f)
        {
            yield return new WaitForSeconds(delay);

            if (se != null)
            {
                se.Play(SoundType.SFX, clip, parent, AudioManager.VOLUME_SCALE * volume, pitch);
            }
        }

        /// <summary>
        /// Same throttled path as the transform overload, but plays at a fixed point and returns
        /// nothing.
        /// </summary>
        public void PlaySound(Vector3 position, AudioClip clip, float volume = 1.0f, float pitch = 1.0f)
        {
            if (Constants.ENABLE_AUDIO && clip != null && CanPlaySound(clip.name))
            {
                SoundEffect newSE = GetSoundContainer();
                if (newSE != null) newSE.Play(SoundType.SFX, clip, position, AudioManager.VOLUME_SCALE * volume, pitch);
            }
        }

        /// <summary>
        /// Accepts a play when the clip was never seen or its last accepted play is at least
        /// _timeBetweenPlays old, and records the current time in either case. With an interval of
        /// 0.2: a first play at 10.0 is stored and accepted; a call at 10.1 has 0.1 elapsed and is
        /// refused, leaving 10.0 stored; a call at 10.25 has 0.25 elapsed and is accepted, storing
        /// 10.25. Initialize must have created the dictionary.
        /// </summary>
        public bool CanPlaySound(string clipName)
        {
            float lastPlayedTime = -1;
            if (!_currentlyPlayingSFX.TryGetValue(clipName, out lastPlayedTime)) lastPlayedTime = -1;
            
            // realtimeSinceStartup is never negative, so any stored entry takes this branch, and
            // -1 marks a clip not seen before.
            if (lastPlayedTime >= 0)
            {
                lastPlayedTime = Time.realtimeSinceStartup - lastPlayedTime;
                if (lastPlayedTime >= _timeBetweenPlays)
                {
                    _currentlyPlayingSFX[clipName] = Time.realtimeSinceStartup;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                _currentlyPlayingSFX.Add(clipName, Time.realtimeSinceStartup);
                return true;
            }
        }

    #endregion
    #region Looping

        /// <summary>
        /// Looping effects skip the per-clip throttle and pass the volume without VOLUME_SCALE.
        /// </summary>
        public void PlaySound_Looping(Transform parent, AudioClip clip, float volume = 1.0f, float pitch = 1.0f)
        {
            if (Constants.ENABLE_AUDIO && clip != null && parent != null)
            {
                SoundEffect newSE = GetSoundContainer();
                if (newSE != null) newSE.Play(SoundType.SFX, clip, parent, volume, pitch, true);
            }
        }

        public void PlaySound_Looping(Vector3 position, AudioClip clip, float volume = 1.0f, float pitch = 1.0f)
        {
            if (Constants.ENABLE_AUDIO && clip != null)
            {
                SoundEffect newSE = GetSoundContainer();
                if (newSE != null) newSE.Play(SoundType.SFX, clip, position, volume, pitch, true);
            }
        }

    #endregion
    #region Music

        /// <summary>
        /// Music starts even when audio is disabled and is paused immediately, so the container
        /// exists for a later ResumeAllMusic.
        /// </summary>
        public void PlayMusic(AudioClip clip, float volume = 1.0f, float pitch = 1.0f)
        {
            if (clip != null)
            {
                SoundEffect newSE = GetSoundContainer(); 
                if (newSE != null) 
                {
                    newSE.Play(SoundType.MUSIC, clip, AudioManager.VOLUME_SCALE * volume, pitch, true);
                    if (!Constants.ENABLE_AUDIO) newSE.Pause();
                }
            }
        }

        /// <summary>
        /// Pauses only music that is currently playing. Each call scans the whole scene with
        /// FindObjectsOfType.
        /// </summary>
        public void PauseAllMusic()
        {
            SoundEffect[] soundEffectsInScene = (SoundEffect[])FindObjectsOfType(typeof(SoundEffect));
            if (soundEffectsInScene != null && soundEffectsInScene.Length > 0)
            {
                for (int i = 0; i < soundEffectsInScene.Length; i++)
                {
                    if (soundEffectsInScene[i] != null && soundEffectsInScene[i].IsPlaying && soundEffectsInScene[i].SoundType == SoundType.MUSIC)
                        soundEffectsInScene[i].Pause();
                }
            }
        }
        /// <summary>
        /// Resumes every music-tagged SoundEffect whether or not it was paused. When audio is
        /// disabled it does nothing.
        /// </summary>
        public void ResumeAllMusic()
        {
            if (Constants.ENABLE_AUDIO)
            {
                SoundEffect[] soundEffectsInScene = (SoundEffect[])FindObjectsOfType(typeof(SoundEffect));
                if (soundEffectsInScene != null && soundEffectsInScene.Length > 0)
                {
                    for (int i = 0; i < soundEffectsInScene.Length; i++)
                    {
                        if (soundEffectsInScene[i] != null && soundEffectsInScene[i].SoundType == SoundType.MUSIC)
                            soundEffectsInScene[i].Resume();
                    }
                }
            }
        }

    #endregion
    #region Looping Ambient

        /// <summary>
        /// Convenience overload with volume and pitch at 1.
        /// </summary>
        public void PlayAmbient_Looping(Transform parent, AudioClip clip)
        {
            this.PlayAmbient_Looping(parent, clip, 1.0f, 1.0f);
        }

        public void PlayAmbient_Looping(Transform parent, AudioClip clip, float volume)
        {
            this.PlayAmbient_Looping(parent, clip, volume, 1.0f);
        }

        /// <summary>
        /// As with music, the loop is started and then paused when audio is disabled.
        /// </summary>
        public void PlayAmbient_Looping(Transform parent, AudioClip clip, float volume, float pitch)
        {
            if (clip != null && parent != null)
            {
                SoundEffect newSE = GetSoundContainer(); 
                if (newSE != null) 
                {
                    newSE.Play(SoundType.AMBIENT, clip, parent, AudioManager.VOLUME_SCALE * volume, pitch, true);
                    if (!Constants.ENABLE_AUDIO) newSE.Pause();
                }
            }
        }

        public void PlayAmbient_Looping(Vector3 position, AudioClip clip)
        {
            this.PlayAmbient_Looping(position, clip, 1.0f, 1.0f);
        }

        public void PlayAmbient_Looping(Vector3 position, AudioClip clip, float volume)
        {
            this.PlayAmbient_Looping(position, clip, volume, 1.0f);
        }

        public void PlayAmbient_Looping(Vector3 position, AudioClip clip, float volume, float pitch)
        {
            if (clip != null)
            {
                SoundEffect newSE = GetSoundContainer(); 
                if (newSE != null) 
                {
                    newSE.Play(SoundType.AMBIENT, clip, position, AudioManager.VOLUME_SCALE * volume, pitch, true);
                    if (!Constants.ENABLE_AUDIO) newSE.Pause();
                }
            }
        }

        /// <summary>
        /// Affects only ambient sounds that are both looping and currently playing; one-shot
        /// ambient sounds keep playing.
        /// </summary>
        public void PauseLoopingAmbient()
        {
            SoundEffect[] soundEffectsInScene = (SoundEffect[])FindObjectsOfType(typeof(SoundEffect));
            if (soundEffectsInScene != null && soundEffectsInScene.Length > 0)
            {
                for (int i = 0; i < soundEffectsInScene.Length; i++)
                {
                    if (soundEffectsInScene[i] != null && soundEffectsInScene[i].IsPlaying && soundEffectsInScene[i].SoundType == SoundType.AMBIENT && soundEffectsInScene[i].IsLooping)
                        soundEffectsInScene[i].Pause();
                }
            }
        }
        /// <summary>
        /// Resumes looping ambient sounds only while audio is enabled.
        /// </summary>
        public void ResumeLoopingAmbient()
        {
            if (Constants.ENABLE_AUDIO)
            {
                SoundEffect[] soundEffectsInScene = (SoundEffect[])FindObjectsOfType(typeof(SoundEffect));
                if (soundEffectsInScene != null && soundEffectsInScene.Length > 0)
                {
                    for (int i = 0; i < soundEffectsInScene.Length; i++)
                    {
                        if (soundEffectsInScene[i] != null && soundEffectsInScene[i].SoundType == SoundType.AMBIENT && soundEffectsInScene[i].IsLooping)
                            soundEffectsInScene[i].Resume();
                    }
                }
            }
        }

    #endregion
    #region One Shot Ambient

        public void PlayAmbient(Transform parent, AudioClip clip)
        {
            this.PlayAmbient(parent, clip, 1.0f, 1.0f);
        }

        public void PlayAmbient(Transform parent, AudioClip clip, float volume)
        {
            this.PlayAmbient(parent, clip, volume, 1.0f);
        }

        /// <summary>
        /// One-shot ambient sounds are skipped entirely when audio is disabled and are not
        /// throttled per clip.
        /// </summary>
        public void PlayAmbient(Transform parent, AudioClip clip, float volume, float pitch)
        {
            if (Constants.ENABLE_AUDIO && clip != null && parent != null)
            {
                SoundEffect newSE = GetSoundContainer(); 
                if (newSE != null) newSE.Play(SoundType.AMBIENT, clip, parent, AudioManager.VOLUME_SCALE * volume, pitch);
            }
        }

        public void PlayAmbient(Vector3 position, AudioClip clip)
        {
            this.PlayAmbient(position, clip, 1.0f, 1.0f);
        }

        public void PlayAmbient(Vector3 position, AudioClip clip, float volume)
        {
            this.PlayAmbient(position, clip, volume, 1.0f);
        }

        public void PlayAmbient(Vector3 position, AudioClip clip, float volume, float pitch)
        {
            if (Constants.ENABLE_AUDIO && clip != null)
            {
                SoundEffect newSE = GetSoundContainer(); 
                if (newSE != null) newSE.Play(SoundType.AMBIENT, clip, position, AudioManager.VOLUME_SCALE * volume, pitch);
            }
        }

    #endregion


#endregion
}
