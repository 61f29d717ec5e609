// Replaces NGUI's UICursor for this project (NGUI itself is not here): a sprite that follows the touch
// and can show another image while something is being dragged (Set), or go back to its own (Clear).
using UnityEngine;

public class UICursor : MonoBehaviour
{
	static UICursor _instance;

	UISprite _sprite;
	UIAtlas _atlas;
	string _spriteName;

	void Awake()
	{
		_instance = this;
		_sprite = GetComponentInChildren<UISprite>();
		if (_sprite != null) { _atlas = _sprite.atlas; _spriteName = _sprite.spriteName; }
	}

	/// <summary>Keeps the cursor over the last touch (screen pixels turned into UI units from the centre).</summary>
	void Update()
	{
		UICamera cam = NGUITools.FindInParents<UICamera>(gameObject);
		if (cam == null || Screen.height <= 0) return;
		float unit = cam.ScreenSize.y / Screen.height;
		Vector2 p = UICamera.lastTouchPosition;
		transform.localPosition = new Vector3((p.x - Screen.width * 0.5f) * unit, (p.y - Screen.height * 0.5f) * unit, transform.localPosition.z);
	}

	/// <summary>Shows this sprite of this atlas as the cursor.</summary>
	public static void Set(UIAtlas atlas, string sprite)
	{
		if (_instance == null || _instance._sprite == null) return;
		_instance._sprite.atlas = atlas;
		_instance._sprite.spriteName = sprite;
		_instance._sprite.MakePixelPerfect();
	}

	/// <summary>Shows the cursor's own image again.</summary>
	public static void Clear()
	{
		if (_instance == null || _instance._sprite == null) return;
		_instance._sprite.atlas = _instance._atlas;
		_instance._sprite.spriteName = _instance._spriteName;
		_instance._sprite.MakePixelPerfect();
	}
}
