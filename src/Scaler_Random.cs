/*
 * Makes a transform pulse endlessly between minScale and maxScale, easing each half-cycle with
 * EaseOutQuad. One timer, _curTime, runs through a half-cycle of length _rolledDuration, which
 * Start draws between minDuration and maxDuration and which is redrawn at each turn when
 * varyingDuration is set. _scaleUp starts false, so the first half-cycle runs from maxScale down
 * to minScale, snapping the scale to maxScale on the first frame.
 */
using UnityEngine;

public class Scaler_Random : MonoBehaviour
{
    public Vector3 minScale = Vector3.one;
    public Vector3 maxScale = new Vector3(2f, 2f, 2f);
    public float minDuration;
    public float maxDuration;
    public bool varyingDuration;
    private bool _scaleUp;
    private float _curTime;
    private float _rolledDuration;

    // Use this for initialization
	private void Start()
    {
        _rolledDuration = Random.Range(minDuration, maxDuration);
	}
	
	// Update is called once per frame
	private void Update()
    {
        _curTime += Time.deltaTime;
        float totalTimePassed = AI.FuzzyLogic.IsItMax(_curTime, 0f, _rolledDuration, true); // Maps the amount of time (_curTime) to a number between 0 and 1 (inclusive), based on {0, duration} mapping to {0, 1}
        if (_scaleUp)
        {
            // The current scale is read only to get a Vector3 to fill; all three axes are
            // overwritten.
            Vector3 scale = this.transform.localScale;
            scale.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, minScale.x, maxScale.x - minScale.x, totalTimePassed);
            scale.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, minScale.y, maxScale.y - minScale.y, totalTimePassed);
            scale.z = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, minScale.z, maxScale.z - minScale.z, totalTimePassed);
            this.transform.localScale = scale;

            // The timer resets to zero and drops any overshoot, so the next half-cycle begins one
            // frame in. Example: duration 1 with frames of 0.3 reaches 1.2, flips, then the other
            // direction starts at 0.3.
            if (_curTime >= _rolledDuration)
            {
                _curTime = 0f;
                _scaleUp = false;

                if (varyingDuration)
                {
                    _rolledDuration = Random.Range(minDuration, maxDuration);
                }
            }
        }
        else
        {
            Vector3 scale = this.transform.localScale;
            // Mirrors the upward branch: it starts at maxScale with a negative change toward
            // minScale.
            scale.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, maxScale.x, minScale.x - maxScale.x, totalTimePassed);
            scale.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, maxScale.y, minScale.y - maxScale.y, totalTimePassed);
            scale.z = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, maxScale.z, minScale.z - maxScale.z, totalTimePassed);
            this.transform.localScale = scale;

            if (_curTime >= _rolledDuration)
            {
                _curTime = 0f;
                _scaleUp = true;

                if (varyingDuration)
                {
                    _rolledDuration = Random.Range(minDuration, maxDuration);
                }
            }
        }        
	}
}
