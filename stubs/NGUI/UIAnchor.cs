// Replaces NGUI's UIAnchor for this project (NGUI itself is not here): keeps its object at a side or
// corner of the screen, worked out from the interface camera's ScreenSize. This project's copy makes
// Awake public and adds Tick, so the game can re-anchor at once after the screen changes.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public Side side = Side.Center;

	UICamera _uiCamera;

	/// <summary>Finds the interface camera: the one above this object, else any in the scene.</summary>
	public void Awake()
	{
		_uiCamera = NGUITools.FindInParents<UICamera>(gameObject);
		if (_uiCamera == null) _uiCamera = (UICamera)FindObjectOfType(typeof(UICamera));
	}

	void Update()
	{
		Tick();
	}

	/// <summary>Moves the object to its side of the screen (its depth is kept).</summary>
	public void Tick()
	{
		if (_uiCamera == null) Awake();
		if (_uiCamera == null) return;
		Vector2 size = _uiCamera.ScreenSize;
		Vector2 at = ViewportPoint(side);
		Vector3 world = _uiCamera.transform.TransformPoint(new Vector3((at.x - 0.5f) * size.x, (at.y - 0.5f) * size.y, 0f));
		float z = transform.localPosition.z;
		transform.position = world;
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(p.x, p.y, z);
	}

	/// <summary>The side as a point across the screen, (0, 0) bottom-left to (1, 1) top-right.</summary>
	static Vector2 ViewportPoint(Side s)
	{
		float x = 0.5f, y = 0.5f;
		if (s == Side.BottomLeft || s == Side.Left || s == Side.TopLeft) x = 0f;
		if (s == Side.BottomRight || s == Side.Right || s == Side.TopRight) x = 1f;
		if (s == Side.TopLeft || s == Side.Top || s == Side.TopRight) y = 1f;
		if (s == Side.BottomLeft || s == Side.Bottom || s == Side.BottomRight) y = 0f;
		return new Vector2(x, y);
	}
}
