/*
 * Turns NGUI touch events into a virtual analog stick for the player. In locked mode the stick
 * stays on screen and a press must land near its center. Otherwise the stick appears under the
 * finger and shows only after a drag passes a threshold. Once active, each drag or hover sends one
 * shared JoystickData through SendMessage to the player's methodToCall. Release sends zero
 * distance. Only the touch that started the stick is followed, tracked by its id, with -10 meaning
 * none.
 */
using UnityEngine;

public class VirtualJoystick: MonoBehaviour {
	/// <summary>
	/// Zero in locked mode; otherwise 15 pixels scaled by screen width over 960, for example 30 on
	/// a 1920-wide screen.
	/// </summary>
	private float _dragThreshold { get { return ((Constants.LOCK_JOYSTICK) ? (0) : (15f * ((float)Screen.width/960f))); } }

	public string methodToCall;
	public UIPanel outlinePanel;
	public UIPanel nubPanel;
	public UISprite outlineSprite;
	
	private bool _isActive;	//was dragged enough
	private bool _isEnabled;
	private int _touchId = -10;
	private Vector2 _originalTouchPos;
	private Vector2 _currentTouchPos;
	private float _maxDist;
	private Vector3 _direction;
	private float _heightScale;
	private float _widthScale;

	public Vector3 StickDirection { get{ return _direction;} }
	public bool IsActive { get { return _isActive;} }
	public bool IsEnabled { get { return _isEnabled;} }

	public class JoystickData
	{
		public Vector3 direction;
		public float currentDistance;
		public float maxDistance;
		public JoystickData()
		{
			direction = Vector3.zero;
			currentDistance = 0;
			maxDistance = 1;
		}
	};
	
	JoystickData _joyData = null;
	
	private void Awake()
	{	
		if(_joyData == null) {
			_joyData = new JoystickData();
		}
		_isEnabled = true;
		// Scales screen pixels to a 1024x768 reference, for example 0.5 on a 1536-high screen; the
		// width factor is further corrected by the UI camera's aspect against 4:3.
		_heightScale = 768f/((float)Screen.height);
		_widthScale = 1024f/((float)Screen.width) * (Constants.Instance.uiCamera.camera.aspect/1.33333333f);
		_maxDist = 40f * ((float)Screen.width/960f);
		SetAlpha(Constants.joystickTransparency);
		if(Constants.LOCK_JOYSTICK)
			ShowJoystick();
		else
			HideJoystick();
	}
	
	public void OnPress(bool isDown)
	{	
		if(isDown) {
			if(_isActive == false && CanUseJoystick()) {
				if(Constants.LOCK_JOYSTICK) {
					Vector2 pos = Constants.Instance.uiCamera.cachedCamera.WorldToScreenPoint(transform.position);
					// The press counts only within 75% of the outline's scaled size from the
					// stick's screen center, and that center then becomes the origin.
					if(Vector2.Distance(pos, UICamera.currentTouch.pos) <= (outlineSprite.transform.localScale.x * outlineSprite.relativeSize.x)*0.75f) {
						_touchId = UICamera.currentTouchID;
						_currentTouchPos = UICamera.currentTouch.pos;
						_originalTouchPos = pos;
					}
				} else {
					_touchId = UICamera.currentTouchID;
					_currentTouchPos = UICamera.currentTouch.pos;
					_originalTouchPos = _currentTouchPos;

					// The stick is placed at the touch, measured from the bottom-left anchor in
					// reference units.
					Vector3 posWithOffset = Constants.Instance.bottomLeftAnchor.transform.localPosition;
					posWithOffset.x += _currentTouchPos.x * _widthScale;
					posWithOffset.y += _currentTouchPos.y * _heightScale;
					transform.localPosition = posWithOffset;
				}
			}
		} else if(UICamera.currentTouchID == _touchId && _isActive == true) {
			Reset();
			if(Constants.LOCK_JOYSTICK && !InterfaceManager.ShouldBlockJoystick)
				ShowJoystick();
			else
				HideJoystick();
		}
	}
	
	public void OnDrag(Vector2 delta)
	{	
		if(_isEnabled == false)
			return;
		
		if(UICamera.currentTouchID == _touchId) {
			// Deltas are scaled by the same factors as the stick placement before they are added.
			delta.x *= _widthScale;
			delta.y *= _heightScale;
			_currentTouchPos = _currentTouchPos + delta;

			if(_isActive == false) {
				if(_touchId != -10 && Vector2.Distance(_originalTouchPos, _currentTouchPos) >= _dragThreshold) {
					_isActive = true;
					SendMoveData();
					if(!Constants.LOCK_JOYSTICK)
						ShowJoystick();
				} 
			} else {
				SendMoveData();
			}
			return;
		}
	}

	public void OnHover() {
		if(_isEnabled == false)
			return;
		else if(_isActive == true)
			SendMoveData();
	}
	
	private void ResetMovement()
	{
		_joyData.direction = ActorManager.Player.LookDirection;
		_joyData.currentDistance = 0;
		_joyData.maxDistance = _maxDist;
		ActorManager.Player.SendMessage(methodToCall, _joyData, SendMessageOptions.DontRequireReceiver);
	}
	
	private void SendMoveData()
	{
		// The distance is clamped to _maxDist, for example 40 on a 960-wide screen, so the nub
		// stops at the rim while the direction still follows the finger.
		float curDist = Mathf.Min(Vector2.Distance(_currentTouchPos, _originalTouchPos), _maxDist);
		_direction = Vector3.Normalize(_currentTouchPos - _originalTouchPos);
		
		Vector3 newPos = Vector3.zero + _direction * curDist;
		
		newPos += newPos * AI.FuzzyLogic.NOT(outlinePanel.transform.localScale.x);
		
		newPos.z = nubPanel.transform.localPosition.z;
		nubPanel.transform.localPosition = newPos;
		
		// Screen axes become ground axes with both signs flipped: a drag right gives (-1,0,0) and
		// a drag up gives (0,0,-1).
		_direction.x = -_direction.x;
		_direction.z = -_direction.y;
		_direction.y = 0;
		
		SendMoveData(_direction, curDist, _maxDist);
	}
	
	private void SendMoveData(Vector3 direction, float curDist, float maxDist)
	{
		_joyData.direction = direction;
		_joyData.currentDistance = curDist;
		_joyData.maxDistance = maxDist;
		ActorManager.Player.SendMessage(methodToCall, _joyData, SendMessageOptions.DontRequireReceiver);
	}
	
	private bool CanUseJoystick() {
		if(_isEnabled) {
			// Touches that began on another widget in the GUI layer are refused, so buttons keep
			// their own presses.
			if(UICamera.currentTouch.pressed == null ||
				UICamera.currentTouch.pressed == gameObject ||
				UICamera.currentTouch.pressed.layer != Constants.GUI_LAYER)
				return true;
			else return false;
		} else return false;
	}
	
	public void HideJoystick() {
		nubPanel.transform.position = Constants.Instance.deadZone.position;
		outlinePanel.transform.position = Constants.Instance.deadZone.position;
	}
	
	public void ShowJoystick() {
		if(_isEnabled) {
			if(Constants.LOCK_JOYSTICK) {
				SoldaTia.UpdateUIHooks(gameObject);
			}
			outlinePanel.transform.localPosition = new Vector3(0, 0, outlinePanel.transform.localPosition.z);
			// The nub sits at a z 5 lower than the outline.
			nubPanel.transform.localPosition = new Vector3(0, 0, outlinePanel.transform.localPosition.z - 5);
		}
	}
	
	public void Reset()
	{
		// Sending the last direction with zero distance stops movement but keeps the direction;
		// only an active stick sends this.
		if(_isActive == true) {
			_joyData.direction = _direction;
			_joyData.currentDistance = 0;
			_joyData.maxDistance = _maxDist;
			ActorManager.Player.SendMessage(methodToCall, _joyData, SendMessageOptions.DontRequireReceiver);
			_touchId = -10;
			_isActive = false;
		}
	}
	
	public void Disable() {
		Reset();
		HideJoystick();
		_isEnabled = false;
	}
	
	public void Enable() {
		_isEnabled = true;
		// In floating mode the stick stays hidden until the next drag activates it.
		if(Constants.LOCK_JOYSTICK)
			ShowJoystick();
	}
	
	public void SetAlpha(float alpha)
	{
		outlinePanel.alpha = alpha;
		nubPanel.alpha = alpha;
	}
}
