// Replaces NGUI's UIRoot for this project (NGUI itself is not here): the top of the interface. It scales
// itself so that one UI unit is one pixel of the screen's height, seen by an orthographic camera of size 1
// (world height 2).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	void Start() { UpdateScale(); }

	void Update() { UpdateScale(); }

	void UpdateScale()
	{
		float s = 2f / Mathf.Max(1, Screen.height);
		transform.localScale = new Vector3(s, s, s);
	}
}
