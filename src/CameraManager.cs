/*
 * Drives the game camera through a two-level rig. A master pivot follows a focus target (the
 * player by default) and carries the rotation; a child camera pivot sits at a tilted offset whose
 * length is the zoom distance. The camera object sits at that pivot's origin and uses its local
 * position only for shaking. Initialize builds the rig and must run before Tick, which the caller
 * invokes each frame with the elapsed time. SetTarget, SetZoomDistance and SetTargetRotation each
 * start a timed transition; Tick advances it by adding deltaTime until the elapsed time reaches
 * the duration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AI;

public class CameraManager : MonoBehaviour
{
    #region Constants
    /// <summary>
    /// Serves both as the follow speed in units per second for MoveTowards and as the max zoom
    /// distance on devices that are neither iPad nor console.
    /// </summary>
    const float DAMPING = 40f;
    /// <summary>
    /// Default tilt of the camera pivot relative to the master pivot.
    /// </summary>
    const float DEFAULT_X_ROTATION = 55f;
    const float DEFAULT_Y_ROTATION = 180f;
    const float DEFAULT_Z_ROTATION = 0f;
    #endregion

    #region Private Members
    static CameraManager _instance;
    UICamera _uiCamera;
    bool _isDisabled = false;
    Transform _masterPivot;
    Transform _camPivot;
    Transform _focusTarget;

    Quaternion _startRotation;
    Quaternion _targetRotation;
    /// <summary>
    /// Each duration/elapsed pair below is active only while elapsed is below duration; the Set
    /// methods reset elapsed to 0.
    /// </summary>
    float _rotationTime = 0;
    float _currentRotationTime = 0;

    /// <summary>
    /// Master pivot position captured when a new target is set; the start point of the target
    /// transition.
    /// </summary>
    Vector3 _initialTargetPosition = Vector3.zero;
    float _transitionTargetsTime = 0;
    float _currentTransitionTargetTime = 0;

    /// <summary>
    /// Current smoothed offset added to the target position while following.
    /// </summary>
    Vector3 _pivotOffset = Vector3.zero;
    Vector3 _customOffset = Vector3.zero;
    bool _offsetEnabled;
    bool _customOffsetEnabled;

    float _targetZoomDistance;
    float _currentZoomTime;
    float _zoomTime;

    ManagedCoroutine _shakeRoutine;
    List<Renderer> _transparentList; // A list of objects the raycast has hit
    #endregion

    #region Instance Specific Members
    /// <summary>
    /// Bounds for SetZoomDistance. maxZoomDistance is overwritten in Initialize.
    /// </summary>
    public float minZoomDistance = 10f;
    public float maxZoomDistance = 55f;
    public bool rayCastBlockers = false;
    public Material opaqueMaterial;
    public Material transparentMaterial;
    #endregion

    #region Internal Methods
    /// <summary>
    /// Reads the shared instance directly, so GetInstance must have produced one first.
    /// </summary>
    public static bool IsDisabled
    {
        get { return _instance._isDisabled; }
    }
    public Transform pivotTransform
    {
        get { return _camPivot; }
    }
    public Transform masterPivotTransform
    {
        get { return _masterPivot; }
    }
    /// <summary>
    /// Point on the line from the focus target through the camera, at minZoomDistance from the
    /// target.
    /// </summary>
    Vector3 ZoomedInPos
    {
        get { return _focusTarget.position + Vector3.Normalize(transform.position - _focusTarget.position) * minZoomDistance; }
    }
    Vector3 ZoomedOutPos
    {
        get { return _focusTarget.position + Vector3.Normalize(transform.position - _focusTarget.position) * maxZoomDistance; }
    }
    #endregion
    #region Static Constructor/Destructor
    /// <summary>
    /// Prefers a CameraManager already in the scene and otherwise adds one to Camera.main.
    /// </summary>
    public static CameraManager GetInstance()
    {
        if (!_instance)
        {
            _instance = (CameraManager)FindObjectOfType(typeof(CameraManager));
            if (!_instance)
            {
                _instance = Camera.main.gameObject.AddComponent<CameraManager>();
            }
        }

        return _instance;
    }

    /// <summary>
    /// Drops the static reference on quit so a stale component is not reused.
    /// </summary>
    void OnApplicationQuit()
    {
        _instance = null;
    }

    #endregion

    #region Initialize
    /// <summary>
    /// Creates new pivot objects on every call. The player must exist because it becomes the focus
    /// target.
    /// </summary>
    public void Initialize()
    {
        if (GameManager.DeviceIsIpad || GameManager.Device == GameManager.DeviceType.Console)
        {
            maxZoomDistance = 50.0f;
        }
        else
        {
            maxZoomDistance = DAMPING;
        }

        _masterPivot = new GameObject("Master Camera Pivot").transform;
        _camPivot = new GameObject("Camera Pivot").transform;
        _camPivot.parent = _masterPivot;
        _camPivot.localRotation = Quaternion.Euler(DEFAULT_X_ROTATION, DEFAULT_Y_ROTATION, DEFAULT_Z_ROTATION);
        // Moves the pivot back along its own tilted forward axis so the camera starts
        // maxZoomDistance from the master pivot.
        _camPivot.localPosition = -_camPivot.forward * maxZoomDistance;

        transform.parent = _camPivot;
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        _isDisabled = false;

        _offsetEnabled = true;
        _focusTarget = ActorManager.Player.transform;

        // The master pivot is still at the world origin here, so this keeps the pivot's direction
        // and sets its length to maxZoomDistance. The next line then aims the pivot at the master
        // pivot.
        _camPivot.position = GetPosFromZoomDist(maxZoomDistance);
        _camPivot.rotation = Quaternion.LookRotation(Vector3.Normalize(_masterPivot.transform.position - _camPivot.position));
        CenterOnTarget();
    }
    #endregion


    #region GamePlay Methods
    public void CenterOnTarget()
    {
        if (_masterPivot && _focusTarget)
        {
            _masterPivot.position = _focusTarget.position;
        }
    }

	/// <summary>
	/// Blocker raycasting runs even when the camera is disabled. All movement below needs both an
	/// enabled camera and an initialized rig.
	/// </summary>
	public void Tick(float deltaTime)
	{
        if (rayCastBlockers)
        {
            RaycastBlockers();
            AutoTransparentManager.GetInstance().Tick(deltaTime);
        }

		if (!_isDisabled && _masterPivot != null)
		{	
			// Focus on a particular game object
			if (_focusTarget != null)
			{
				// Transition octor
				if (_currentTransitionTargetTime < _transitionTargetsTime)
				{
					_currentTransitionTargetTime += deltaTime;
					// Lerps from the captured start position to the target's live position, so a
					// target that moves during the transition is still reached.
					masterPivotTransform.position = Vector3.Lerp(_initialTargetPosition, _focusTarget.position, FuzzyLogic.IsItMax(_currentTransitionTargetTime, 0f, _transitionTargetsTime, true));
				}
				// get smooth octor
				else
				{
					// This is so we can offset the pivot's position from the player, so we can focus in one direction more
					if (_focusTarget == ActorManager.Player.transform)
					{
						if (_offsetEnabled && !_customOffsetEnabled)
						{
							// Leans the view up to 2 units ahead of the player's facing. A factor
							// of 3*deltaTime, 0.06 at 0.02 s, closes 6% of the remaining gap each
							// tick.
							_pivotOffset = Vector3.Lerp(_pivotOffset, _focusTarget.forward * 2.0f, 3 * deltaTime);
						}
						else if (_offsetEnabled)
						{
							if (_customOffsetEnabled)
							{
								_pivotOffset = Vector3.Lerp(_pivotOffset, _customOffset, 3 * deltaTime);
							}
							else
							{
								_pivotOffset = Vector3.Lerp(_pivotOffset, Vector3.zero, 3 * deltaTime);
							}
						}
						else
						{
							_pivotOffset = Vector3.Lerp(_pivotOffset, Vector3.zero, 3 * deltaTime);
						}
					}
					else if (_offsetEnabled)
					{
						if (_customOffsetEnabled)
						{
							_pivotOffset = Vector3.Lerp(_pivotOffset, _customOffset, 3 * deltaTime);
						}
						else
						{
							_pivotOffset = Vector3.Lerp(_pivotOffset, Vector3.zero, 3 * deltaTime);
						}
					}
					else
					{
						_pivotOffset = Vector3.Lerp(_pivotOffset, Vector3.zero, 3 * deltaTime);
					}
					// Follow speed is capped at DAMPING per second; at 0.02 s per tick the master
					// pivot moves at most 0.8 units.
					masterPivotTransform.position = Vector3.MoveTowards(masterPivotTransform.position, _focusTarget.position + _pivotOffset, CameraManager.DAMPING * deltaTime);
				}
			}

            // Zoom lerp
			if (_currentZoomTime < _zoomTime)
			{
                _currentZoomTime += deltaTime;
                
                Vector3 targetLocation = GetPosFromZoomDist(_targetZoomDistance);
                // Lerps from the pivot's current position, not a saved start, and recomputes the
                // goal from the current pivot direction each tick.
                _camPivot.position = Vector3.Lerp(_camPivot.position, targetLocation, FuzzyLogic.IsItMax(_currentZoomTime, 0f, _zoomTime, true));
			}

			// Rotate lerp
			if (_currentRotationTime < _rotationTime)
			{
				_currentRotationTime += deltaTime;
				// Slerps from the rotation captured in SetTargetRotation, not the current one.
				masterPivotTransform.rotation = Quaternion.Slerp(_startRotation, _targetRotation, FuzzyLogic.IsItMax(_currentRotationTime, 0f, _rotationTime, true));
			}
		}
	}
    #endregion

    #region PublicInterface
    public void Disable(bool tf)
    {
        // Writes to the shared instance, not necessarily this component.
        _instance._isDisabled = tf;
    }

    /// <summary>
    /// A transitionTime of 0 skips the transition, and Tick goes straight to the damped follow.
    /// </summary>
    public void SetTarget(Transform newTarget, float transitionTime)
    {
        _focusTarget = newTarget;

        _initialTargetPosition = masterPivotTransform.position;
        _transitionTargetsTime = transitionTime;
        _currentTransitionTargetTime = 0;
    }

    public void SetCustomOffset(Vector3 offset)
    {
        _customOffset = offset;
		_customOffsetEnabled = true;
    }

    public void ClearCustomOffset()
    {
        _customOffset = Vector3.zero;
	    _customOffsetEnabled = false;
    }

    public void EnableOffset()
    {
        _offsetEnabled = true;
    }

    public void DisableOffset()
    {
        _offsetEnabled = false;
    }

    #region Shake Camera
    /// <summary>
    /// Kills any running shake first, so only one shake moves the camera at a time.
    /// </summary>
    public void ShakeCamera(int numShakes, float velocity, float duration)
    {
        if (_shakeRoutine != null)
        {
            _shakeRoutine.Kill();
            _shakeRoutine = null;
        }

        _shakeRoutine = (ManagedCoroutine.Create(_instance.ShakeCameraRoutine(numShakes, velocity, duration)));
        _shakeRoutine.onFinished += OnShakeRoutineEnd;
    }

    /// <summary>
    /// Each step offsets the camera by a random direction, z dropped and normalized, scaled by
    /// velocity, then waits duration/numShakes. For example, 4 shakes over 1 s give an offset of
    /// length velocity every 0.25 s. A numShakes of 0 does nothing.
    /// </summary>
    IEnumerator ShakeCameraRoutine(int numShakes, float velocity, float duration)
    {
        int shakes = 0;
        while (shakes < numShakes)
        {
            shakes++;
            Vector3 randRot = Random.rotation.eulerAngles;
            randRot.z = 0f;
            randRot = randRot.normalized;

            transform.localPosition = randRot * velocity;
            yield return new WaitForSeconds(duration / numShakes);
        }
    }

    /// <summary>
    /// Runs whether the shake finished or was killed and puts the camera back at the pivot origin.
    /// </summary>
    void OnShakeRoutineEnd(bool killed)
    {
        transform.localPosition = Vector3.zero;
        _shakeRoutine = null;
    }
    #endregion

    public void SetZoomDistance(float zoomAmount, float duration)
    {
        // We're going to assume on a scale of 0 - 1.
        _currentZoomTime = 0.0f;
        _zoomTime = duration;
        // A duration of 0 leaves the zoom unchanged, because Tick only advances while elapsed is
        // below duration.
        _targetZoomDistance = FuzzyLogic.Defuzzify(zoomAmount, minZoomDistance, maxZoomDistance);
    }

    /// <summary>
    /// Keeps the current direction from the master pivot to the camera pivot and sets its length to
    /// zoomDist. With the master at the origin, the pivot at (0,30,-40) and zoomDist 10, the result
    /// is (0,6,-8).
    /// </summary>
    Vector3 GetPosFromZoomDist(float zoomDist)
    {
        return (_masterPivot.position + (Vector3.Normalize(_camPivot.position - _masterPivot.position) * zoomDist));
    }

    /// <summary>
    /// Captures the master pivot's current rotation as the start of the slerp.
    /// </summary>
    public void SetTargetRotation(Quaternion rot, float duration)
    {
        _targetRotation = rot;
        _startRotation = masterPivotTransform.rotation;
        _rotationTime = duration;
        _currentRotationTime = 0;
    }

    void RaycastBlockers()
    {
        // This little -10 + extra distance is so that if the player is touching a wall that's any farther away, stuff will stil tranparent when the player is next to the wall.
        RaycastHit[] hits = Physics.RaycastAll(transform.position - transform.forward * 10, transform.forward, Vector3.Distance(transform.position, masterPivotTransform.position) + 10, (1 << Constants.CAMERA_BLOCKERS_LAYER));

        if (hits != null && hits.Length > 0)
        {
            for (int i = 0; i < hits.Length; i++)
            {
                // Every collider on the blocker layer is expected to carry an AutoTransparent
                // component.
                hits[i].collider.gameObject.GetComponent<AutoTransparent>().GoTransparent();
            }
        }
    }
    #endregion
}
