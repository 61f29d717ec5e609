// Replaces NGUI's UICamera for this project (NGUI itself is not here). It sits on the interface camera
// and sends the player's presses to the touched objects as Unity messages (OnPress(bool), OnClick(),
// OnDrag(Vector2), OnSelect(bool)), each also copied to genericEventHandler, and keeps the touch being
// handled in currentTouch / currentTouchID. With useKeyboard, each key that goes down (Input) is sent as
// OnKey(KeyCode) to the selected object and genericEventHandler. No touch device is here: Press, Drag,
// Release and Tap play the player's part, as the host or a test calls them. This project's copy adds
// ScreenSize (the screen in UI units) and RecalculateScreenSize.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>One finger, or the mouse (id -1 is the left button), and what it is doing.</summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 totalDelta;
		/// <summary>Object the touch went down on; it receives the drag and release.</summary>
		public GameObject pressed;
		/// <summary>Moved past the click threshold: the release will not count as a click.</summary>
		public bool dragged;
	}

	/// <summary>A touch that moves farther than this many pixels is a drag, not a click.</summary>
	const float ClickThreshold = 40f;

	static readonly Dictionary<int, MouseOrTouch> _touches = new Dictionary<int, MouseOrTouch>();
	static GameObject _selected;

	/// <summary>The touch whose event is being sent (the last one after it ends).</summary>
	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -1;
	public static Vector2 lastTouchPosition;
	/// <summary>Where the last press hit the object under it.</summary>
	public static RaycastHit lastHit;
	/// <summary>Receives a copy of every event.</summary>
	public static GameObject genericEventHandler;

	public bool useMouse = true;
	public bool useTouch = true;
	public bool allowMultiTouch = true;
	public bool useKeyboard = true;
	public bool useController = true;

	Camera _camera;
	Vector2 _screenSize;

	/// <summary>Touches now down.</summary>
	public static int touchCount { get { return _touches.Count; } }

	/// <summary>The object that has the keyboard/controller focus; changing it sends OnSelect(false) to
	/// the old one and OnSelect(true) to the new one.</summary>
	public static GameObject selectedObject
	{
		get { return _selected; }
		set
		{
			if (_selected == value) return;
			GameObject old = _selected;
			_selected = value;
			if (old != null) Notify(old, "OnSelect", false);
			if (_selected != null && _selected == value) Notify(_selected, "OnSelect", true);
		}
	}

	public Camera cachedCamera
	{
		get { if (_camera == null) _camera = GetComponent<Camera>(); return _camera; }
	}

	/// <summary>Size of the screen in UI units, which are the screen's pixels (see UIRoot).</summary>
	public Vector2 ScreenSize
	{
		get { if (_screenSize.y <= 0f) RecalculateScreenSize(); return _screenSize; }
	}

	public void RecalculateScreenSize()
	{
		_screenSize = new Vector2(Screen.width, Screen.height);
	}

	/// <summary>With useKeyboard, sends OnKey(key) for each keyboard key that went down this frame.</summary>
	void Update()
	{
		if (!useKeyboard) return;
		foreach (KeyCode key in System.Enum.GetValues(typeof(KeyCode)))
			if (key != KeyCode.None && key < KeyCode.Joystick1Button0 && Input.GetKeyDown(key)) Notify(_selected, "OnKey", key);
	}

	/// <summary>Sends the message to the object (when it is active) and to genericEventHandler.</summary>
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (NGUITools.GetActive(go)) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		if (genericEventHandler != null && genericEventHandler != go)
			genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>A finger (or the mouse, id -1) goes down on go at screen position pos: go gets the focus
	/// and OnPress(true).</summary>
	public static void Press(GameObject go, Vector2 pos, int touchID = 0)
	{
		MouseOrTouch t = new MouseOrTouch();
		t.pos = pos;
		t.pressed = go;
		_touches[touchID] = t;
		Begin(t, touchID);
		RaycastHit hit = new RaycastHit();
		hit.point = go != null ? go.transform.position : Vector3.zero;
		lastHit = hit;
		selectedObject = go;
		Notify(go, "OnPress", true);
	}

	/// <summary>The touch moves by delta pixels: the pressed object gets OnDrag(delta).</summary>
	public static void Drag(Vector2 delta, int touchID = 0)
	{
		MouseOrTouch t;
		if (!_touches.TryGetValue(touchID, out t)) return;
		t.totalDelta += delta;
		t.pos += delta;
		if (t.totalDelta.magnitude > ClickThreshold) t.dragged = true;
		Begin(t, touchID);
		Notify(t.pressed, "OnDrag", delta);
	}

	/// <summary>The touch lifts: the pressed object gets OnPress(false), then OnClick() when the touch was
	/// not dragged.</summary>
	public static void Release(int touchID = 0)
	{
		MouseOrTouch t;
		if (!_touches.TryGetValue(touchID, out t)) return;
		_touches.Remove(touchID);
		Begin(t, touchID);
		Notify(t.pressed, "OnPress", false);
		if (!t.dragged) Notify(t.pressed, "OnClick", null);
	}

	/// <summary>A quick touch on go (press and release in place), as a player's tap.</summary>
	public static void Tap(GameObject go, int touchID = 0)
	{
		Vector2 pos = Vector2.zero;
		UICamera cam = go != null ? NGUITools.FindInParents<UICamera>(go) : null;
		if (cam != null && cam.cachedCamera != null) pos = cam.cachedCamera.WorldToScreenPoint(go.transform.position);
		Press(go, pos, touchID);
		Release(touchID);
	}

	static void Begin(MouseOrTouch t, int touchID)
	{
		currentTouch = t;
		currentTouchID = touchID;
		lastTouchPosition = t.pos;
	}
}
