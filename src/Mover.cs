/*
 * Moves its object along a list of legs. Each leg eases from one transform's position to another's
 * over a set time, optionally after a per-leg delay. A one-off start delay counts down first, and
 * all timing uses either scaled time or the real-time delta kept by the IgnoreTimeScale base.
 * GetNextMovePath steps through the legs forwards, or back and forth when pingPong is set, and the
 * component removes itself once it runs out of legs.
 */
using UnityEngine;

public class Mover : IgnoreTimeScale
{
    [System.Serializable]
    public class MovePath
    {
        public Transform startPos;
        public Transform endPos;
        public float duration;
        public float delay;
        public SoldaTia.EasingMode easingMode;
    }

    public MovePath[] movementPath;
    public bool pingPong = false;
    public bool ignoreTimeScale = false;
    /// <summary>
    /// Counted down once before any leg starts; after that it stays at or below zero.
    /// </summary>
    public float delay;
    
    /// <summary>
    /// Starts before the first leg so that the first increment in GetNextMovePath lands on 0.
    /// </summary>
    int _currentIdx = -1;
    Vector3 _currentPos;
    MovePath _currentPath;
    float _currentMovementDuration;
    float _currentDelay;
    bool _reverseDirection = false;
    
    void Start()
    {
        // With no legs there is nothing to move, so only this component is removed and the
        // GameObject stays.
        if (movementPath == null || movementPath.Length < 1)
        {
            Destroy(this);
        }
        else
        {
            _currentIdx = -1;
            _reverseDirection = false;

            GetNextMovePath();
        }
    }
    
    void Update()
    {
        if (delay <= 0.0f)
        {
            if (!ignoreTimeScale)
            {
                // The leg's own delay runs first; movement time only builds up after that delay
                // has fully passed.
                if (_currentDelay >= _currentPath.delay)
                {
                    _currentMovementDuration += Time.deltaTime;
                }
                else
                {
                    _currentDelay += Time.deltaTime;
                }
            }
            else
            {
                UpdateRealTimeDelta();

                if (_currentDelay >= _currentPath.delay)
                {
                    _currentMovementDuration += realTimeDelta;
                }
                else
                {
                    _currentDelay += realTimeDelta;
                }
            }
                
            float t = AI.FuzzyLogic.IsItMax(_currentMovementDuration, 0, movementPath[_currentIdx].duration, true);

            // The endpoints are swapped on reversed legs and read every frame, so a leg follows
            // its transforms if they move.
            Transform fromPos = _reverseDirection ? _currentPath.endPos : _currentPath.startPos;
            Transform toPos = _reverseDirection ? _currentPath.startPos : _currentPath.endPos;
            // Each axis is eased separately, from its start value by the change needed to reach
            // the target value.
            _currentPos.x = SoldaTia.Ease(_currentPath.easingMode, fromPos.position.x, toPos.position.x - fromPos.position.x, t);
            _currentPos.y = SoldaTia.Ease(_currentPath.easingMode, fromPos.position.y, toPos.position.y - fromPos.position.y, t);
            _currentPos.z = SoldaTia.Ease(_currentPath.easingMode, fromPos.position.z, toPos.position.z - fromPos.position.z, t);

            transform.position = _currentPos;

            // Reaching the leg's duration moves on to the next leg, which resets both timers.
            if (_currentMovementDuration >= _currentPath.duration)
            {
                if (!GetNextMovePath())
                {
                    Destroy(this);
                }
            }
        }
        else
        {
            if (!ignoreTimeScale)
            {
                delay -= Time.deltaTime;
            }
            else
            {
                UpdateRealTimeDelta();

                delay -= realTimeDelta;
            }
        }
    }
    
    bool GetNextMovePath()
    {
        if (!_reverseDirection)
        {
            _currentIdx++;
        }
        else
        {
            _currentIdx--;
        }

        // Out of range means the forward pass went past the last leg or the reverse pass went past
        // the first.
        if (_currentIdx > -1 && _currentIdx < movementPath.Length)
        {
            _currentPath = movementPath[_currentIdx];
            _currentMovementDuration = 0;
            _currentDelay = 0;

            return true;
        }
        else
        {
            if (!pingPong)
            {
                return false;
            }
            else
            {
                // At either end the direction flips and the recursive call steps back onto the end
                // leg, which runs again in reverse. With 3 legs the order is 0,1,2,2,1,0,0,1,2.
                _reverseDirection = !_reverseDirection;

                return GetNextMovePath();
            }
        }
    }
}
