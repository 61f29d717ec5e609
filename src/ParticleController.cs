/*
 * Shows and hides the particle effects under a parent object by a chosen condition: at start, on
 * trigger enter or exit, or on becoming visible to a camera. Start caches either modern
 * ParticleSystems or legacy ParticleEmitters, hides everything, and shows it at once only for
 * AlwaysOn. Event handlers start a delayed show or hide through one managed coroutine, and each
 * new request replaces it. A show can hide itself again after displayDuration, and hiding can fade
 * by stopping emission before deactivating. The events do nothing while the game is paused.
 */
using UnityEngine;
using System.Collections;

public class ParticleController : MonoBehaviour
{
    public enum DisplayCondition
    {
        AlwaysOn,
        OnTriggerEnter,
        OnBecameVisible,
        OnTriggerExit
    }
    
    /// <summary>
    /// Start uses this GameObject when the field is left empty.
    /// </summary>
    public GameObject particleParent;
    /// <summary>
    /// Chooses which of the two cached arrays is filled and used; the other stays null.
    /// </summary>
    public bool useLegacyParticles;

    public DisplayCondition displayCondition = DisplayCondition.AlwaysOn;
    /// <summary>
    /// When set, the hide side of each condition is ignored, so a shown effect stays on until a
    /// display duration ends it.
    /// </summary>
    public bool ignoreHideCondition;
    /// <summary>
    /// Zero or less keeps a shown effect on until a hide condition fires.
    /// </summary>
    public float displayDuration;
    public float showDelay;
    public float hideDelay;
    public float particleFadeOutTime;
    
    /// <summary>
    /// At most one pending display routine exists, because ActivateDisplayRoutine kills the old one
    /// before it creates the new one.
    /// </summary>
    private ManagedCoroutine _displayRoutine;
    ParticleSystem[] _particles;
    ParticleEmitter[] _particlesLegacy;
    /// <summary>
    /// Set when ShowParticles actually runs, not when a show is requested, so it stays false during
    /// showDelay.
    /// </summary>
    bool _beingDisplayed = false;
    
    void Start ()
    {
        if (!particleParent)
        {
            particleParent = gameObject;
        }
        
        // GetComponentsInChildren without includeInactive skips inactive objects, so the parent is
        // activated first. Children that are themselves inactive are still missed.
        particleParent.SetActive(true);

        if (useLegacyParticles)
        {
            ParticleEmitter[] particleArray = particleParent.GetComponentsInChildren<ParticleEmitter>();
            _particlesLegacy = new ParticleEmitter[particleArray.Length];

            for(int i=0;i<particleArray.Length;i++)
            {
                _particlesLegacy[i] = particleArray[i];
            }
        }
        else
        {
            ParticleSystem[] particleArray = particleParent.GetComponentsInChildren<ParticleSystem>();
            _particles = new ParticleSystem[particleArray.Length];

            for(int i=0;i<particleArray.Length;i++)
            {
                _particles[i] = particleArray[i];
            }
        }

        // Everything starts hidden and cleared; AlwaysOn shows it at once, otherwise only the
        // events below show it.
        HideParticles(true, true);

        if (displayCondition == DisplayCondition.AlwaysOn)
        {
            ShowParticles();
        }
    }

    void ShowParticles()
    {
        // If the parent has been destroyed, the controller removes itself instead of touching
        // stale references.
        if(particleParent == null)
        {
            Destroy(this);
            return;
        }

        _beingDisplayed = true;

        if (!useLegacyParticles)
        {
            if (_particles != null && _particles.Length > 0)
            {
                for(int i=0;i<_particles.Length;i++)
                {
                    if(_particles[i])
                    {
                        _particles[i].gameObject.SetActive(true);
                        // Rewinds each system so every show plays from the start.
                        _particles[i].time = 0;
                        _particles[i].enableEmission = true;

                        if (!_particles[i].isPlaying)
                        {
                            _particles[i].Play();
                        }
                    }
                }
            }
        }
        else
        {
            if (_particlesLegacy != null)
            {
                for(int i=0;i<_particlesLegacy.Length;i++)
                {
                    // Legacy emitters are handled only while inactive, so an emitter that is
                    // already showing is left as it is.
                    if(_particlesLegacy[i] && !_particlesLegacy[i].gameObject.activeSelf)
                    {
                        _particlesLegacy[i].gameObject.SetActive(true);
                        _particlesLegacy[i].emit = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// disableEmission stops new particles but lets existing ones live on. deactivateGameObject
    /// also turns the objects off and, for ParticleSystems, clears their particles. The fade path
    /// calls this twice, first with only the first flag and later with only the second.
    /// </summary>
    void HideParticles(bool disableEmission, bool deactivateGameObject)
    {
        if(particleParent == null)
        {
            Destroy(this);
            return;
        }

        _beingDisplayed = false;

        if (!useLegacyParticles)
        {
            if (_particles != null)
            {
                for(int i=0;i<_particles.Length;i++)
                {
                    if(_particles[i])
                    {
                        if (disableEmission)
                        {
                            _particles[i].enableEmission = false;
                        }

                        if (deactivateGameObject)
                        {
                            _particles[i].gameObject.SetActive(false);
                            _particles[i].Clear();
                        }
                    }
                }
            }
        }
        else
        {
            if (_particlesLegacy != null)
            {
                for(int i=0;i<_particlesLegacy.Length;i++)
                {
                    // Legacy emitters are touched only while active, so the second fade call still
                    // finds the ones the first call left on.
                    if(_particlesLegacy[i] && _particlesLegacy[i].gameObject.activeSelf)
                    {
                        if (disableEmission)
                        {
                            _particlesLegacy[i].emit = false;
                        }

                        if (deactivateGameObject)
                        {
                            _particlesLegacy[i].gameObject.SetActive(false);
                        }
                    }
                }
            }
        }
    }

    void ActivateDisplayRoutine(bool show)
    {
        if (_displayRoutine != null)
        {
            _displayRoutine.Kill();
            _displayRoutine = null;
        }

        _displayRoutine = ManagedCoroutine.Create(DisplayRoutine(show));
    }

    IEnumerator DisplayRoutine(bool show)
    {
        // Example: with showDelay 1, displayDuration 3 and particleFadeOutTime 2, particles appear
        // at 1 s, stop emitting at 4 s and are deactivated at 6 s.
        float curDelay = show ? showDelay : hideDelay;
        yield return new WaitForSeconds(curDelay);

        if (show)
        {
            ShowParticles();

            if (displayDuration > 0)
            {
                yield return new WaitForSeconds(displayDuration);

                if (particleFadeOutTime > 0)
                {
                    HideParticles(true, false);
                    yield return new WaitForSeconds(particleFadeOutTime);
                    HideParticles(false, true);
                }
                else
                {
                    HideParticles(true, true);
                }
            }
        }
        else
        {
            if (particleFadeOutTime > 0)
            {
                HideParticles(true, false);
                yield return new WaitForSeconds(particleFadeOutTime);
                HideParticles(false, true);
            }
            else
            {
                HideParticles(true, true);
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Acts only while hidden. Because _beingDisplayed stays false during showDelay, every
        // further enter in that window restarts the show delay.
        if (!_beingDisplayed && !GameManager.isPaused)
        {
            if (displayCondition == DisplayCondition.OnTriggerEnter)
            {
                ActivateDisplayRoutine(true);
            }
            else if (displayCondition == DisplayCondition.OnTriggerExit && !ignoreHideCondition)
            {
                // For the exit condition, an enter while hidden starts a hide, which also replaces
                // any show still waiting on its delay.
                ActivateDisplayRoutine(false);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Exit hides only a shown effect and shows only a hidden one.
        if (!GameManager.isPaused)
        {
            if (_beingDisplayed && displayCondition == DisplayCondition.OnTriggerEnter && !ignoreHideCondition)
            {
                ActivateDisplayRoutine(false);
            }
            else if (!_beingDisplayed && displayCondition == DisplayCondition.OnTriggerExit)
            {
                ActivateDisplayRoutine(true);
            }
        }
    }

    void OnBecameVisible()
    {
        if (!GameManager.isPaused)
        {
            if (displayCondition == DisplayCondition.OnBecameVisible)
            {
                ActivateDisplayRoutine(true);
            }
        }
    }

    void OnBecameInvisible()
    {
        // Hiding on becoming invisible is also skipped while GameManager.IsBusy is true.
        if (!GameManager.IsBusy && !GameManager.isPaused)
        {
            if (displayCondition == DisplayCondition.OnBecameVisible)
            {
                if (!ignoreHideCondition)
                {
                    ActivateDisplayRoutine(false);
                }
            }
        }
    }
}
