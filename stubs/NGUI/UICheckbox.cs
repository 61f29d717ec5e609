// Replaces NGUI's UICheckbox for this project (NGUI itself is not here): a toggle that keeps its state and
// tells eventReceiver through SendMessage(functionName, state) whenever the state changes. A tap (OnClick)
// flips it. This project's copy derives from its own UINavigableControl, so keyboard and controller
// navigation can reach it.
using UnityEngine;

public class UICheckbox : UINavigableControl
{
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	[SerializeField] bool _checked;

	public bool isChecked
	{
		get { return _checked; }
		set
		{
			if (_checked == value) return;
			_checked = value;
			if (eventReceiver != null) eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	void OnClick()
	{
		if (enabled) isChecked = !isChecked;
	}
}
