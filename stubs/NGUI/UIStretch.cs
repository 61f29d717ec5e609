// Replaces NGUI's UIStretch for this project (NGUI itself is not here): scales its object to a share of
// the screen (the interface camera's ScreenSize, in UI units). This project's copy adds Tick, so the game
// can stretch at once.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both,
	}

	public Style style = Style.None;
	/// <summary>Share of the screen's width and height to fill.</summary>
	public Vector2 relativeSize = Vector2.one;

	UICamera _uiCamera;

	void Update()
	{
		Tick();
	}

	public void Tick()
	{
		if (_uiCamera == null) _uiCamera = NGUITools.FindInParents<UICamera>(gameObject);
		if (_uiCamera == null) _uiCamera = (UICamera)FindObjectOfType(typeof(UICamera));
		if (_uiCamera == null || style == Style.None) return;
		Vector2 size = _uiCamera.ScreenSize;
		Vector3 s = transform.localScale;
		if (style == Style.Horizontal || style == Style.Both) s.x = size.x * relativeSize.x;
		if (style == Style.Vertical || style == Style.Both) s.y = size.y * relativeSize.y;
		transform.localScale = s;
	}
}
