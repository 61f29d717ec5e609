// Replaces NGUI's UIRoot for this project (NGUI itself is not here): the top of the interface. It scales
// itself so that one UI unit is one pixel of a screen activeHeight units high, seen by an orthographic
// camera of size 1 (world height 2).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	/// <summary>Height of the screen in UI units; 0 uses the screen's pixel height.</summary>
	public int manualHeight;

	public int activeHeight { get { return manualHeight > 0 ? manualHeight : Mathf.Max(1, Screen.height); } }

	void Start() { UpdateScale(); }

	void Update() { UpdateScale(); }

	void UpdateScale()
	{
		float s = 2f / activeHeight;
		transform.localScale = new Vector3(s, s, s);
	}
}
