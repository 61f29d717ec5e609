// Replaces NGUI's UIButtonKeys for this project (NGUI itself is not here): keyboard and controller
// navigation between buttons. It keeps the buttons the game names for the up and down keys (no key
// reaches the interface here, so nothing moves by them); a click selects selectOnClick
// (UICamera.selectedObject).
using UnityEngine;

public class UIButtonKeys : MonoBehaviour
{
	public UIButtonKeys selectOnClick;
	public UIButtonKeys selectOnUp;
	public UIButtonKeys selectOnDown;

	void OnClick()
	{
		if (enabled) Select(selectOnClick);
	}

	static void Select(UIButtonKeys target)
	{
		if (target != null && NGUITools.GetActive(target.gameObject)) UICamera.selectedObject = target.gameObject;
	}
}
