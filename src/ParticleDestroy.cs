/*
 * Keeps a spawned effect's root object at a parent transform's position every frame. It destroys
 * that root after a set duration, or whenever this component is disabled.
 */
using UnityEngine;
using System.Collections;

public class ParticleDestroy : MonoBehaviour
{
    public Transform parentTransform;
    bool _ticking = false;
    float _timeLeft = 0f;

    /// <summary>
    /// Disabling this component or its object destroys the whole root hierarchy, and TickDuration
    /// also calls this directly when its timer ends.
    /// </summary>
    void OnDisable()
    {
        if (transform.root != null)
        {
            Destroy(transform.root.gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    
    public void Initialize(float duration, Transform parentTrans)
    {
        parentTransform = parentTrans;

        // Any nonzero duration, positive or negative, starts the timer, and a second call while
        // the timer is ticking only resets the time left. Example: a duration of -1 sets _timeLeft
        // to -1, the loop never runs, and the root is destroyed on the routine's first step.
        if (Mathf.Abs(duration) > 0.0001f)
        {
            if (!_ticking)
            {
                ManagedCoroutine.Create(TickDuration(duration));
            }
            else
            {
                _timeLeft = duration;
            }
        }
        else if(parentTransform != null)
        {
            // With a zero duration and a parent, the root follows the parent with no time limit.
            ManagedCoroutine.Create(TransformTick());
        }
    }

    public IEnumerator TickDuration(float duration)
    {
        _timeLeft = duration;
        _ticking = true;

        while (_timeLeft > 0f)
        {
            if(parentTransform != null)
            {
                transform.root.position = parentTransform.position;
            }
        
            _timeLeft -= Time.deltaTime;
            yield return null;
        }

        _ticking = false;
        OnDisable();
    }

    public IEnumerator TransformTick()
    {
        // Ends once this component is destroyed or the parent is gone.
        while(this != null && parentTransform != null)
        {
            transform.root.position = parentTransform.position;
            yield return null;
        }
    }
}
