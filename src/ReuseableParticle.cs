/*
 * Runs a pooled particle effect. A Play overload places the effect, then Play turns on all child
 * ParticleSystems, can push child rigidbodies with an explosion force, and, for effects that do
 * not loop, schedules Stop after the active time plus an optional fade. Stop parks the object
 * under the ParticleManager's transform at the dead-zone position, clears the systems, resets the
 * rigidbodies and sets isFree. Looping effects keep running until something else calls Stop.
 */
using UnityEngine;
using System.Collections;

public class ReuseableParticle : MonoBehaviour
{  
    /// <summary>
    /// The default of -1 lets the systems' longest duration decide for effects that are not in
    /// world space.
    /// </summary>
    public float minActiveDuration = -1f;
    public float fadeTime = 0f;
    public float explosiveForce = 200f;
    public float explosiveRadius = 2f;
    public float explosionUpwardsModifier = -4f;
    public bool usesWorldSpace;
    public bool looping;
    public bool addPhysicsExplosion;
    public Transform explosionEpicenter;

    /// <summary>
    /// Play clears isFree and Stop sets it.
    /// </summary>
    [HideInInspector]
    public bool isFree;
    [HideInInspector]
    public float lastUsed;

    ParticleSystem[] _systems;
    ParticleEmitter[] _emitters;

    /// <summary>
    /// The largest duration among the child systems found in Awake; it stays 0 when there are none.
    /// </summary>
    float _longestDuration;
    float _currentDuration;
    float _currentFadeTime;
    
    void Awake()
    {
        _systems = gameObject.GetComponentsInChildren<ParticleSystem>();

        // Systems on inactive children are not included, because GetComponentsInChildren skips
        // inactive objects here.
        if (_systems != null && _systems.Length > 0)
        {
            for(int i=0;i<_systems.Length;i++)
            {
                if (_systems[i].duration >= _longestDuration)
                {
                    _longestDuration = _systems[i].duration;
                }
            }
        }
        else
        {
            _longestDuration = 0;
        }

        // When no epicenter is set, explosions start from this transform's position.
        if (addPhysicsExplosion && !explosionEpicenter)
        {
            explosionEpicenter = transform;
        }
    }

    public void Play(Transform parent, Vector3 localOffset)
    {
        transform.parent = parent;
        // The parent is set before the local offset, so the offset is measured in the parent's
        // space; the world rotation is reset to identity.
        transform.localPosition = localOffset;
        transform.rotation = Quaternion.identity;

        Play();
    }

    public void Play(Vector3 position, Quaternion rotation)
    {
        Play(position, rotation, null);
    }

    public void Play(Vector3 position, Quaternion rotation, Transform parent)
    {
        transform.position = position;
        transform.rotation = rotation;
        // Position and rotation are set in world space first, and setting the parent afterwards
        // keeps that world pose.
        transform.parent = parent;

        Play();
    }
    
    private void Play()
    {
        isFree = false;
        // Example: with systems lasting 1.5 s and minActiveDuration 2, a local-space effect stays
        // active for 2 s; with minActiveDuration -1 it stays 1.5 s. World-space effects use
        // minActiveDuration alone.
        _currentDuration = usesWorldSpace ? minActiveDuration : Mathf.Max(_longestDuration, minActiveDuration);
        gameObject.SetActive(true);
        
        if (_systems != null && _systems.Length > 0)
        {
            for(int i=0;i<_systems.Length;i++)
            {
                _systems[i].enableEmission = true;
                _systems[i].Play();
            }
        }

        if (addPhysicsExplosion)
        {
            Rigidbody[] rB = GetComponentsInChildren<Rigidbody>();

            if (rB.Length > 0)
            {
                for (int i = 0; i < rB.Length; i++)
                {
                    rB[i].AddExplosionForce(explosiveForce, explosionEpicenter.position, explosiveRadius, explosionUpwardsModifier); 
                }
            }
        }
        
        if (!looping)
        {
            ManagedCoroutine.Create(PlayRoutine());
        }
    }

    public void Stop()
    {
        // Moving the object under the manager means it is no longer destroyed along with the
        // parent it was following.
        transform.parent = ParticleManager.GetInstance().transform;
        transform.position = Constants.Instance.deadZone.position;

        if (_systems != null && _systems.Length > 0)
        {
            for(int i=0;i<_systems.Length;i++)
            {
                _systems[i].Stop();
                _systems[i].Clear();
                _systems[i].enableEmission = false;
            }
        }

        if (addPhysicsExplosion)
        {
            Rigidbody[] rB = GetComponentsInChildren<Rigidbody>();

            if (rB.Length > 0)
            {
                for (int i = 0; i < rB.Length; i++)
                {
                    rB[i].velocity = Vector3.zero;
                    // Child bodies go back to their local origin, so the next explosion starts
                    // from the same layout.
                    rB[i].transform.localPosition = Vector3.zero;
                    rB[i].transform.localRotation = Quaternion.identity;
                }
            }
        }

        isFree = true;
        gameObject.SetActive(false);
    }

    public void Simulate(float deltaTime, bool withChildren, bool restart)
    {
        if (_systems != null && _systems.Length > 0)
        {
            for(int i=0;i<_systems.Length;i++)
            {
                _systems[i].Simulate(deltaTime, withChildren, restart);
            }
        }
    }

    /// <summary>
    /// Only stops emission, so particles already emitted live out their lifetime during fadeTime.
    /// </summary>
    public void StartFade()
    {
        if (_systems != null && _systems.Length > 0)
        {
            for(int i=0;i<_systems.Length;i++)
            {
                _systems[i].enableEmission = false;
            }
        }
    }

    IEnumerator PlayRoutine()
    {
        yield return new WaitForSeconds(_currentDuration);

        if (fadeTime > 0.0f)
        {
            StartFade();
            yield return new WaitForSeconds(fadeTime);
        }

        Stop();
    }
}
