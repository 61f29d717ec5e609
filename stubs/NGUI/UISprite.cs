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
		set { _atlas = value; }
	}

	public string spriteName
	{
		get { return _spriteName; }
		set { _spriteName = value ?? string.Empty; }
	}
}
