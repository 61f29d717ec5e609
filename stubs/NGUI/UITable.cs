// Replaces NGUI's UITable for this project (NGUI itself is not here): lays its active children out in one
// row, in order from the left, their tops on the table's line, each as wide as the widgets under it.
// Reposition lays out at once; repositionNow asks for it at the end of the frame. children holds the
// children of the last layout; callers may add to it by hand. This project's copy adds DestroyAllChildren.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public bool repositionNow;
	public List<Transform> children = new List<Transform>();

	void Start()
	{
		Reposition();
	}

	void LateUpdate()
	{
		if (repositionNow)
		{
			repositionNow = false;
			Reposition();
		}
	}

	public void Reposition()
	{
		children.Clear();
		foreach (Transform child in transform)
			if (child.gameObject.activeSelf) children.Add(child);

		float x = 0f;
		foreach (Transform child in children)
		{
			// Bounds relative to the child's own position, in the table's space.
			Vector3 at = child.localPosition, min, max;
			if (!UIWidget.CalculateBounds(transform, child, out min, out max)) min = max = at;
			child.localPosition = new Vector3(x - (min.x - at.x), -(max.y - at.y), at.z);
			x += max.x - min.x;
		}
	}

	/// <summary>Takes every child out of the table and destroys it.</summary>
	public void DestroyAllChildren()
	{
		List<Transform> all = new List<Transform>();
		foreach (Transform child in transform) all.Add(child);
		foreach (Transform child in all)
		{
			child.parent = null;
			Destroy(child.gameObject);
		}
		children.Clear();
	}
}
