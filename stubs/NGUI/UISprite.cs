// Replaces NGUI's UISprite for this project (NGUI itself is not here): a widget that shows one image,
// named by spriteName, from an atlas. It keeps the atlas and the name; nothing is drawn.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField] UIAtlas _atlas;
	[SerializeField] string _spriteName = string.Empty;

	public UIAtlas atlas
	{
		get { return _atlas; }
		set { if (_atlas != value) { _atlas = value; MarkAsChanged(); } }
	}

	public string spriteName
	{
		get { return _spriteName; }
		set
		{
			value = value ?? string.Empty;
			if (_spriteName != value) { _spriteName = value; MarkAsChanged(); }
		}
	}

	/// <summary>Sizes the sprite to its image's pixel size in the atlas (when the atlas knows it) and
	/// snaps it to whole pixels.</summary>
	public override void MakePixelPerfect()
	{
		UIAtlas.Sprite sprite = _atlas != null ? _atlas.GetSprite(_spriteName) : null;
		if (sprite != null && sprite.outer.width > 0f && sprite.outer.height > 0f)
			transform.localScale = new Vector3(sprite.outer.width, sprite.outer.height, transform.localScale.z);
		base.MakePixelPerfect();
	}
}
