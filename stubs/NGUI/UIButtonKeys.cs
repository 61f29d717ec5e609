// Replaces NGUI's UIButtonKeys for this project (NGUI itself is not here): keyboard and controller
// navigation between buttons. While this button is selected (UICamera.selectedObject), the up and down
// keys select the button named for that direction, and a click selects selectOnClick.
using UnityEngine;

public class UIButtonKeys : MonoBehaviour
{
	public UIButtonKeys selectOnClick;
	public UIButtonKeys selectOnUp;
	public UIButtonKeys selectOnDown;

	void OnKey(KeyCode key)
	{
		if (!enabled || !NGUITools.GetActive(gameObject)) return;
		// The engine stand-in declares only the key codes the game itself names, so the arrows go by name.
		string name = key.ToString();
		if (name == "UpArrow") Select(selectOnUp);
		else if (name == "DownArrow") Select(selectOnDown);
	}

	void OnClick()
	{
		if (enabled) Select(selectOnClick);
	}

	static void Select(UIButtonKeys target)
	{
		if (target != null && NGUITools.GetActive(target.gameObject)) UICamera.selectedObject = target.gameObject;
	}
}
