/*
 * Turns its collider into a trigger that passes each enter, stay and exit contact to delegates
 * supplied by the caller. The first Activate grows the object from a start scale to an end scale
 * over a duration, and the object then kills itself. The second Activate holds one fixed scale
 * until Kill is called. FixedUpdate advances the timer, and Refresh restarts it. After Kill, the
 * enter and stay delegates are cleared, and each object still inside gets one exit call through
 * _exitedOnKill.
 */
using UnityEngine;
using AI;
using System.Collections.Generic;

[RequireComponent (typeof(Collider))]
[RequireComponent (typeof(Rigidbody))]
public class AbilityTrigger : MonoBehaviour {
	protected DelegateBank.Void_GameObject _triggerEnter;
	protected DelegateBank.Void_GameObject _triggerStay;
	protected DelegateBank.Void_GameObject _triggerExit;

	protected Vector3 _startScale;
	protected Vector3 _endScale;
	protected float _duration;
	protected float _currentDuration;

	protected bool _lastsUntilCancelled = false;
	protected bool _aboutToDestroy = false;
	private readonly HashSet<GameObject> _exitedOnKill = new HashSet<GameObject>();


	/// <summary>
	/// A kinematic rigidbody without gravity lets the collider raise trigger events without physics
	/// moving it.
	/// </summary>
	void Awake() {
		collider.isTrigger = true;
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;
	}

	public void Activate(DelegateBank.Void_GameObject triggerEnter,
						DelegateBank.Void_GameObject triggerStay,
						DelegateBank.Void_GameObject triggerExit,
						Vector3 startScale, Vector3 endScale, float duration,
						int layer = Constants.ENEMY_ATTACK_LAYER) {
		_triggerEnter = triggerEnter;
		_triggerStay = triggerStay;
		_triggerExit = triggerExit;
		_startScale = startScale;
		_endScale = endScale;
		_duration = duration;

		// The layer is set on the whole hierarchy, so child colliders also use it.
		SoldaTia.SetLayerRecursively(gameObject, layer);
		transform.localScale = startScale;
		// Zeroing the elapsed time restarts the scaling on every activation.
		_currentDuration = 0;
	}

	public void Activate(DelegateBank.Void_GameObject triggerEnter,
						DelegateBank.Void_GameObject triggerStay,
						DelegateBank.Void_GameObject triggerExit,
						Vector3 scale,
						int layer) {
		_triggerEnter = triggerEnter;
		_triggerStay = triggerStay;
		_triggerExit = triggerExit;
		_startScale = scale;
		_endScale = scale;

		SoldaTia.SetLayerRecursively(gameObject, layer);
		transform.localScale = scale;
		// FixedUpdate skips all timing when this flag is set, so only a call to Kill ends this
		// mode.
		_lastsUntilCancelled = true;
	}

	/// <summary>
	/// Destruction waits 0.1 seconds. In that window enter and stay are silenced, but exit remains
	/// set, so OnTriggerStay reroutes objects still inside to OnTriggerExit.
	/// </summary>
	public void Kill() {
		Destroy(gameObject, .1f);
		_triggerEnter = null;
		_triggerStay = null;
		_aboutToDestroy = true;
	}

	public bool Refresh() {
		if(_aboutToDestroy) return false;
		// Resetting to zero restarts the scaling, extending the trigger's lifetime.
		_currentDuration = 0;
		return true;
	}


	void FixedUpdate() {
		if(!_lastsUntilCancelled) {
			if(_currentDuration < _duration) {
				// Update the scale of the trigger
				_currentDuration += Time.fixedDeltaTime;
				// Elapsed time within 0.._duration becomes fuzzyVal, which each axis then maps
				// between its start and end scale.
				float fuzzyVal = FuzzyLogic.IsItMax(_currentDuration, 0f, _duration, true);

				float percentScaleX = FuzzyLogic.Defuzzify(fuzzyVal, _startScale.x, _endScale.x);
				float percentScaleY = FuzzyLogic.Defuzzify(fuzzyVal, _startScale.y, _endScale.y);
				float percentScaleZ = FuzzyLogic.Defuzzify(fuzzyVal, _startScale.z, _endScale.z);
				
				transform.localScale = new Vector3(percentScaleX, percentScaleY, percentScaleZ);
			} else if(!_aboutToDestroy) {
				Kill();
				return;
			}
		}
	}


	void OnTriggerEnter(Collider other) {
		if(!_aboutToDestroy && _triggerEnter != null) {
			_triggerEnter(other.gameObject);
		}
	}

	void OnTriggerStay(Collider other) {
		if(!_aboutToDestroy && _triggerStay != null) {
			_triggerStay(other.gameObject);
		}
		else if(_aboutToDestroy) {
			OnTriggerExit(other);
		}
	}

	void OnTriggerExit(Collider other) {
		// Before Kill, every exit is forwarded. After it, HashSet.Add returns false for objects
		// already reported. For example, an object inside at Kill gets exit on its next stay, and
		// a later real exit is skipped.
		if(_triggerExit != null && (!_aboutToDestroy || _exitedOnKill.Add(other.gameObject))) {
			_triggerExit(other.gameObject);
		}
	}
}
