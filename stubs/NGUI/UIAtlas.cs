// Replaces NGUI's UIAtlas for this project (NGUI itself is not here). An atlas is the sprite sheet that
// sprites name their images in: it keeps the list of its sprites (by name; the atlas assets are not here,
// so whoever builds one fills the list) and its replacement, the atlas that stands in for it (quality
// settings point reference atlases at an HD or SD one). Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public class Sprite
	{
		public string name = string.Empty;
	}

	public List<Sprite> spriteList = new List<Sprite>();

	UIAtlas _replacement;

	/// <summary>Atlas used in this one's place. A replacement that leads back to this atlas is refused.</summary>
	public UIAtlas replacement
	{
		get { return _replacement; }
		set
		{
			for (UIAtlas a = value; a != null; a = a._replacement)
			{
				if (a == this)
				{
					Debug.LogError("UIAtlas: '" + name + "' cannot be replaced by an atlas that refers back to it");
					return;
				}
			}
			_replacement = value;
		}
	}

	/// <summary>The sprite of that name, looked up in the replacement when there is one; null if none.</summary>
	public Sprite GetSprite(string spriteName)
	{
		if (_replacement != null) return _replacement.GetSprite(spriteName);
		if (string.IsNullOrEmpty(spriteName)) return null;
		foreach (Sprite s in spriteList)
			if (s.name == spriteName) return s;
		return null;
	}
}
