// Replaces NGUI's UIAtlas for this project (NGUI itself is not here). An atlas is the sprite sheet that
// sprites name their images in. The atlas assets are not here, so an atlas holds no sprites; it keeps its
// replacement, the atlas that stands in for it (quality settings point reference atlases at an HD or SD one).
// Nothing is drawn.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public class Sprite
	{
	}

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

	/// <summary>The sprite of that name, looked up in the replacement when there is one; null, since no atlas
	/// holds sprites here.</summary>
	public Sprite GetSprite(string spriteName)
	{
		return _replacement != null ? _replacement.GetSprite(spriteName) : null;
	}
}
