/*
 * Relays UI input events on this object to named methods on the target through SendMessage, each
 * event gated by its own flag. Key presses come from InputManager instead: this registers with it
 * at Start when onKey is set and unregisters when destroyed.
 */
using UnityEngine;

public class UIButtonMessenger : UINavigableControl, IKeyboardReceiver {
		
	public GameObject target;
	public bool onClick = false;
	public string onClickMethod;
	public bool onPress;
	public string onPressMethod;
	public bool onDrag;
	public string onDragMethod;
	public bool onDrop = false;
	public string onDropMethod;
	public bool onKey = false;
	public KeyCode onKeyCode = KeyCode.None;
	public string onKeyMethod;
	public bool onScroll;
	public string onScrollMethod;
	public bool onSelect = false;
	public string onSelectMethod;
	
	// Use this for initialization
	void Start () {
		// Uses UnityEngine.Object's bool conversion, so a target that was destroyed also counts as
		// missing and disables this script.
		if(target == false) {
			Debug.LogError("UI Button Messenger on GameObject "+this.name+" has no target!  Disabling Script!");
			this.enabled = false;
		}
		else if(onKey && InputManager.hasInstance)
			InputManager.Instance.RegisterKeyReceiver(this);
		
	}
	
	/// <summary>
	/// OnClick and OnKey send null as the argument; the other handlers forward the event's value.
	/// </summary>
	void OnClick() {
		if(onClick) {
			target.SendMessage(onClickMethod,null,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnPress(bool isDown) {
		if(onPress)
			target.SendMessage(onPressMethod,isDown,SendMessageOptions.DontRequireReceiver);
	}
	
	void OnDrag(Vector2 delta) {
		if(onDrag)
			target.SendMessage(onDragMethod,delta,SendMessageOptions.DontRequireReceiver);
	}
	
	void OnDrop(GameObject drop) {
		if(onDrop)
			target.SendMessage(onDropMethod,drop,SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Skips the onKey flag, since only registered instances get called. Fires only for onKeyCode
	/// and only while this object is active in the hierarchy.
	/// </summary>
	public void OnKey(KeyCode key) {
		if(key == this.onKeyCode && this.gameObject.activeInHierarchy)
			target.SendMessage(onKeyMethod,null,SendMessageOptions.DontRequireReceiver);
	}
	
	void OnScroll(float delta) {
		if(onScroll)
			target.SendMessage(onScrollMethod,delta,SendMessageOptions.DontRequireReceiver);	
	}
	
	void OnSelect(bool selected) {
		if(onSelect)
			target.SendMessage(onSelectMethod,selected,SendMessageOptions.DontRequireReceiver);
	}
	
	void OnDestroy() {
		// Mirrors the registration in Start, so the manager keeps no receiver that has been
		// destroyed.
		if(onKey && InputManager.hasInstance)
			InputManager.Instance.UnregisterKeyReceiver(this);
	}
	
	/// <summary>
	/// Explicit interface member that gives key receivers this component's own GameObject.
	/// </summary>
	GameObject IKeyboardReceiver.gameObject {
		get { return base.gameObject; }
	}
}
