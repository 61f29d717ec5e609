// Replaces NGUI's UICheckbox for this project (NGUI itself is not here): a toggle that keeps its state,
// shows checkSprite only while checked, and tells eventReceiver through SendMessage(functionName, state)
// whenever the state changes. A tap (OnClick) flips it; checkboxes under the same radioButtonRoot form a
// group (tabs) in which checking one unchecks the others. This project's copy derives from its own
// UINavigableControl, so keyboard and controller navigation can reach it.
using UnityEngine;

public class UICheckbox : UINavigableControl
{
	public UISprite checkSprite;
	public bool startsChecked = true;
	/// <summary>Checkboxes under this transform are one group: only one of them is checked.</summary>
	public Transform radioButtonRoot;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	[SerializeField] bool _checked;
	bool _stateSet;

	public bool isChecked
	{
		get { return _stateSet ? _checked : startsChecked; }
		set { Set(value); }
	}

	void Start()
	{
		if (!_stateSet) { _stateSet = true; _checked = startsChecked; }
		ShowState();
	}

	void OnClick()
	{
		// In a group the checked one stays checked: another option must be picked instead.
		if (enabled && (radioButtonRoot == null || !isChecked)) isChecked = !isChecked;
	}

	void Set(bool state)
	{
		if (_stateSet && _checked == state) return;
		_stateSet = true;
		_checked = state;
		if (state && radioButtonRoot != null)
		{
			foreach (UICheckbox other in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				if (other != this && other.radioButtonRoot == radioButtonRoot && other.isChecked) other.Set(false);
		}
		ShowState();
		if (eventReceiver != null) eventReceiver.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
	}

	void ShowState()
	{
		if (checkSprite != null) checkSprite.alpha = _checked ? 1f : 0f;
	}
}
