/*
 * Animates a transform's local scale from startScale to endScale after a delay, easing each axis
 * with the chosen mode, then applies an end action. OnEnable resets both timers and, unless
 * doNotSetScaleOnStart is set, snaps to startScale, so re-enabling replays the whole run. Update
 * first accumulates the delay, then advances the duration timer and writes the eased scale, and
 * once the duration has passed it runs the onEnd switch.
 */
using UnityEngine;

public class Scaler : MonoBehaviour
{
    /// <summary>
    /// Describes what should happen upon the end of a scaling operation.
    /// </summary>
    public enum OnScaleEnd { DO_NOTHING = 0, DEACTIVATE_SCRIPT, DESTROY_SCRIPT, DESTROY_GAMEOBJECT, DESTROY_PARENT, SET_INACTIVE };

    public float         delay;
    public Vector3       startScale       = Vector3.one;
    public Vector3       endScale         = Vector3.one;
    public float         duration         = 1f;
    public SoldaTia.EasingMode  easingMode;
    public OnScaleEnd    onEnd = OnScaleEnd.DO_NOTHING;
    public bool          doNotSetScaleOnStart;
    private float        _currentDelay;
    private float        _currentDuration;
    private Vector3      _currentScale = new Vector3();

    /// <summary>
    /// Performed when this script is activated.
    /// </summary>
    private void OnEnable()
    {
        if (!doNotSetScaleOnStart)
        {
            this.transform.localScale = startScale;
        }
        if (onEnd == OnScaleEnd.SET_INACTIVE) this.gameObject.SetActive(true);
        _currentDuration = 0f;
        _currentDelay = 0f;
    }

    /// <summary>
    /// Performed once a frame. Interpolates between the scale's start and end.
    /// </summary>
    private void Update()
    {
        // The frame on which the delay total reaches delay does no scaling; interpolation starts
        // on the next frame. Example: delay 0.25 with frames of 0.1 gives three waiting frames
        // (0.1, 0.2, 0.3).
        if (_currentDelay >= delay)
        {
            if (_currentDuration < duration)
            {
                // The timer is advanced before the mapping, so the last interpolating frame sees a
                // time at or past duration.
                _currentDuration += Time.deltaTime;
                float totalTimePassed = AI.FuzzyLogic.IsItMax(_currentDuration, 0, duration, true); // Maps the amount of time (_currentDuration) to a number between 0 and 1 (inclusive), based on {0, duration} mapping to {0, 1}
                // Each axis passes its start value and the change to its end value; start 1 and
                // end 3 give a change of 2.
                _currentScale.x = SoldaTia.Ease(easingMode, startScale.x, endScale.x - startScale.x, totalTimePassed);
                _currentScale.y = SoldaTia.Ease(easingMode, startScale.y, endScale.y - startScale.y, totalTimePassed);
                _currentScale.z = SoldaTia.Ease(easingMode, startScale.z, endScale.z - startScale.z, totalTimePassed);
                this.transform.localScale = _currentScale;
            }
            else
            {
                // Once duration has passed, this switch runs on each frame the script still
                // updates; every case except DO_NOTHING stops further updates by disabling or
                // destroying the script or its object.
                switch (onEnd)
                {
                    case OnScaleEnd.DO_NOTHING: break;
                    case OnScaleEnd.DEACTIVATE_SCRIPT: this.enabled = false; break;
                    case OnScaleEnd.DESTROY_GAMEOBJECT: Destroy(this.gameObject); break;
                    case OnScaleEnd.DESTROY_PARENT: Destroy(this.transform.parent.gameObject); break;
                    case OnScaleEnd.DESTROY_SCRIPT: Destroy(this); break;
                    case OnScaleEnd.SET_INACTIVE: this.gameObject.SetActive(false); break;
                    default: break;
                }
            }
        }
        else
        {
            _currentDelay += Time.deltaTime;
        }
    }
}
