/*
 * Drives a NavMeshAgent wisp that runs repeatedly from an origin transform toward a destination.
 * Each time it arrives or strays 45 units from the origin, it warps back to the origin. Show
 * caches the components, places the agent at the origin and sets the active flag. FixedUpdate
 * repaths to the destination each physics step, and Update sets the speed and particle lifetime
 * and handles the restart. Hide clears the targets and parks the agent in the dead zone. Show must
 * run before activation, because the per-frame code dereferences _origin and _destination.
 */
using UnityEngine;

[RequireComponent(typeof(NavMeshAgent))]
public class GuideWisp : MonoBehaviour
{
    /// <summary>
    /// Applies only from Show until the next Update, which replaces it with GetSpeed's value.
    /// </summary>
    private const float DEFAULT_SPEED = 1f;
    private const float DEFAULT_LIFETIME = 0.25f;
    private const float MAX_DIST = 45f;

    #region Vars and Properties =======================================================================================
    private ParticleSystem _particle = null;

    // Nav
    private NavMeshAgent _navAgent = null;
    private Transform _origin = null;
    private Transform _destination = null;
    private float _lifetime = 0f;
    private bool _isActive = false;

    // Adjusted constantly over distance as you get further away from the origin point.
    private float _speed = DEFAULT_SPEED;
    #endregion
    #region Init & Update =============================================================================================
    /// <summary>
    /// Emission starts off here and is switched on by the first active Update, so no trail is drawn
    /// from the agent's old position.
    /// </summary>
    public void Show(Transform origin, Transform destination)
    {
        if (!_navAgent)
            _navAgent = GetComponent<NavMeshAgent>();

        if (!_particle)
            _particle = GetComponentInChildren<ParticleSystem>();

        if (_particle)
            _particle.enableEmission = false;

        _destination = destination;
        _origin = origin;

        // Warp puts the agent at the origin directly, without pathing there from wherever Hide
        // left it.
        _navAgent.Warp(_origin.position);
        _navAgent.Resume();
        _speed = DEFAULT_SPEED;
        _isActive = true;
    }

    public void Hide()
    {
        _isActive = false;
        _origin = null;
        _destination = null;
        _navAgent.Stop();
        // Parks the wisp at the shared dead zone instead of disabling the GameObject.
        _navAgent.transform.position = Constants.Instance.deadZone.position;

        if (_particle)
            _particle.enableEmission = false;
    }

    void FixedUpdate()
    {
        if (_isActive)
            _navAgent.SetDestination(_destination.position);
    }

    void Update()
    {
        if (_isActive)
        {
            Vector2 agentPos = new Vector2(_navAgent.transform.position.x, _navAgent.transform.position.z);
            Vector2 originPos = new Vector2(_origin.position.x, _origin.position.z);
            Vector2 destinationPos = new Vector2(_destination.position.x, _destination.position.z);

            // The Vector2 arguments convert to Vector3 with z = 0, so this is the horizontal X/Z
            // distance, capped at 45.
            float totalDist = Mathf.Min(Vector3.Distance(originPos, destinationPos), MAX_DIST);
            _speed = GetSpeed(totalDist);
            _lifetime = GetLifeTime(totalDist);

            _navAgent.speed = _speed;
            if (_particle)
            {
                _particle.startLifetime = _lifetime;
                if (!_particle.enableEmission)
                    _particle.enableEmission = true;
            }

            // The restart triggers within stoppingDistance of the destination in the X/Z plane, or
            // at 45 or more horizontal units from the origin. Emission is turned off on the
            // restart and back on by the next frame's check.
            if (Vector2.Distance(agentPos, destinationPos) <= _navAgent.stoppingDistance || Vector3.Distance(agentPos, originPos) >= MAX_DIST)
            {
                _navAgent.Warp(_origin.position);
                if (_particle)
                    _particle.enableEmission = false;
            }
        }
    }

    private float GetLifeTime(float totalDistance)
    {
        return DEFAULT_LIFETIME;
    }

    /// <summary>
    /// Ignores the distance and always returns 25, so the wisp moves at a constant speed.
    /// </summary>
    private float GetSpeed(float totalDistance)
    {
        return 25f;
    }
    #endregion
    #region Helper Functions ==========================================================================================
    #endregion
    #region Serialization Helpers =====================================================================================
    #endregion
}
