// Replaces NGUI's UITable for this project (NGUI itself is not here): lays its active children out in a
// grid, in order, row by row from the top-left, each cell as large as the widest child of its column and
// the tallest of its row (sizes measured from the widgets under each child) plus padding on every side.
// columns 0 puts all children in one row. Reposition lays out at once; repositionNow asks for it at the
// end of the frame. children holds the children of the last layout; callers may add to it by hand.
// This project's copy adds DestroyAllChildren.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
	public int columns;
	public Vector2 padding = Vector2.zero;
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

		int count = children.Count;
		int cols = columns > 0 ? columns : Mathf.Max(1, count);
		int rows = (count + cols - 1) / cols;
		Vector3[] min = new Vector3[count], max = new Vector3[count];
		float[] widths = new float[cols], heights = new float[Mathf.Max(rows, 1)];
		for (int i = 0; i < count; i++)
		{
			// Bounds relative to the child's own position, in the table's space.
			Vector3 at = children[i].localPosition;
			if (!UIWidget.CalculateBounds(transform, children[i], out min[i], out max[i])) min[i] = max[i] = at;
			min[i] -= at;
			max[i] -= at;
			widths[i % cols] = Mathf.Max(widths[i % cols], max[i].x - min[i].x);
			heights[i / cols] = Mathf.Max(heights[i / cols], max[i].y - min[i].y);
		}

		float y = 0f;
		for (int row = 0; row < rows; row++)
		{
			float x = 0f;
			for (int col = 0; col < cols && row * cols + col < count; col++)
			{
				int i = row * cols + col;
				Transform child = children[i];
				float z = child.localPosition.z;
				child.localPosition = new Vector3(x + padding.x - min[i].x, -(y + padding.y) - max[i].y, z);
				x += widths[col] + padding.x * 2f;
			}
			y += heights[row] + padding.y * 2f;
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
