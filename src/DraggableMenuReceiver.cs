/*
 * Slides a target panel along one axis by drag, then glides it to the min or max anchor on
 * release. Initialize must run first. It fills in missing anchors, scales the offsets by the UI
 * root scale, shifts the target's depth and computes the drag scale factors. OnDrag moves the
 * target and records the last delta as _velocity. OnPress picks a destination when the press is
 * released, and Update moves toward it at autoMoveSpeed per second. Open and Close slide down and
 * up, and a slide that ends while the panel is closed parks the target at the dead zone and
 * deactivates it.
 */
using UnityEngine;

public class DraggableMenuReceiver : MonoBehaviour {
	public Direction direction;
	public Transform minPosition;
	public Vector3 minPosOffset = Vector3.zero;
	public Transform maxPosition;
	public Vector3 maxPosOffset = Vector3.zero;
	public GameObject target;
	public float autoMoveSpeed = 1f;
	public float zOffset = -500f;

	private bool _autoMove;
	private Vector3 _autoMoveTarget;
	private Vector2 _velocity;
	private float _verticalScale;
	private float _horizontalScale;
	private bool _open;

	public void Initialize() {
		if(!minPosition) minPosition = Constants.Instance.bottomAnchor.transform;
		if(!maxPosition) maxPosition = Constants.Instance.topAnchor.transform;
		minPosOffset = SoldaTia.ComponentWiseMultiply(minPosOffset, Constants.Instance.uiRoot.transform.localScale);
		maxPosOffset = SoldaTia.ComponentWiseMultiply(maxPosOffset, Constants.Instance.uiRoot.transform.localScale);
		zOffset *= Constants.Instance.uiRoot.transform.localScale.z;

		target.transform.position = new Vector3(
			target.transform.position.x,
			target.transform.position.y,
			target.transform.position.z + zOffset);

		// Screen pixels are scaled to a 1024x768 reference. On a 1536-pixel-tall screen the factor
		// is 0.5, so a 10-pixel drag moves 5 units.
		_verticalScale = 768f / Screen.height;
		_horizontalScale = 1024f / Screen.width;
	}

	void OnDrag(Vector2 delta) {
		if(direction == Direction.Horizontal) {
			delta.x *= _horizontalScale;
			target.transform.localPosition += new Vector3(delta.x, 0, 0);
			_velocity = delta;
		} else {
			delta.y *= _verticalScale;
			target.transform.localPosition += new Vector3(0, delta.y, 0);
			_velocity = delta;
		}
	}

	void OnPress(bool isDown) {
		_autoMove = !isDown;
		if(_autoMove) {
			// A negative last drag delta heads to the min anchor and a positive one to the max
			// anchor. A zero delta on the axis falls through to the nearest-anchor test, which
			// measures without the offsets.
			if(direction == Direction.Horizontal && _velocity.x != 0) {
				if(_velocity.x < 0) {
					_autoMoveTarget = minPosition.position + minPosOffset;
				} else if(_velocity.x > 0) {
					_autoMoveTarget = maxPosition.position + maxPosOffset;
				}
			} else if(direction == Direction.Vertical && _velocity.y != 0) {
				if(_velocity.y < 0) {
					_autoMoveTarget = minPosition.position + minPosOffset;
				} else if(_velocity.y > 0) {
					_autoMoveTarget = maxPosition.position + maxPosOffset;
				}
			} else {
				if(Vector3.Distance(target.transform.position, minPosition.position) <
					Vector3.Distance(target.transform.position, maxPosition.position)) {
					_autoMoveTarget = minPosition.position + minPosOffset;
				} else {
					_autoMoveTarget = maxPosition.position + maxPosOffset;
				}
			}

			// zOffset is added so the target keeps the depth shift applied in Initialize.
			_autoMoveTarget.z += zOffset;
		}
	}

	void Update() {
		if(_autoMove) {
			float deltaT = GameManager.hasInstance ? GameManager.GetInstance().realTimeDelta : Time.fixedDeltaTime;
			// When the remaining distance fits within one step, the target snaps to the
			// destination instead of overshooting it.
			if(Vector3.Distance(target.transform.position, _autoMoveTarget) <= autoMoveSpeed * deltaT) {
				target.transform.position = _autoMoveTarget;
				_autoMove = false;

				if(_open == false) {
					target.transform.position = Constants.Instance.deadZone.transform.position;
					target.gameObject.SetActive(false);
				}
			} else {
				target.transform.position = Vector3.MoveTowards(target.transform.position,
					_autoMoveTarget, autoMoveSpeed * deltaT);
			}
		}
	}

	public void SlideDown() {
		_autoMoveTarget = minPosition.position + minPosOffset;
		_autoMoveTarget.z += zOffset;
		_autoMove = true;
	}

	public void SlideUp() {
		_autoMoveTarget = maxPosition.position + maxPosOffset;
		_autoMoveTarget.z += zOffset;
		_autoMove = true;
	}

	public void Open() {
		_open = true;
		// Open starts the target at the max anchor and then slides it to the min anchor.
		target.transform.position = maxPosition.transform.position + maxPosOffset;
		target.transform.position = new Vector3(
			target.transform.position.x,
			target.transform.position.y,
			target.transform.position.z + zOffset);
		SlideDown();
	}

	public void Close() {
		_open = false;
		SlideUp();
	}

	public enum Direction {
		Horizontal,
		Vertical,
	}
}
