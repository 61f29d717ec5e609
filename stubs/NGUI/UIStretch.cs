// Replaces NGUI's UIStretch for this project (NGUI itself is not here): in the game it scales its object to
// a share of the screen, in the style its prefab sets. The prefabs are not here and nothing sets a style,
// so Tick has nothing to stretch. This project's copy adds Tick, so the game can stretch at once.
using UnityEngine;

public class UIStretch : MonoBehaviour
{
	public void Tick() { }
}
