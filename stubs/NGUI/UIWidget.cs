// Replaces NGUI's UIWidget for this project (NGUI itself is not here): the base of labels and sprites.
// A widget keeps its colour, pivot and depth; its size is its local scale times relativeSize (UI units
// are pixels), which the tables, panels and centring use to measure content. Nothing is drawn.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	/// <summary>The point of the widget its position stands for, along the middle of its height.</summary>
	public enum Pivot
	{
		Left,
		Center,
		Right,
	}

	[SerializeField] Color _color = Color.white;
	[SerializeField] Pivot _pivot = Pivot.Center;

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public float alpha
	{
		get { return _color.a; }
		set { Color c = _color; c.a = Mathf.Clamp01(value); color = c; }
	}

	public Pivot pivot
	{
		get { return _pivot; }
	}

	/// <summary>Draw order within the panel: higher is in front.</summary>
	public int depth { get; set; }

	/// <summary>Size before the local scale is applied; (1, 1) for a plain widget.</summary>
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	/// <summary>Where the top-left corner lies from the pivot point, in fractions of the size (y up):
	/// (0, 0.5) for Left, (-0.5, 0.5) for Center, (-1, 0.5) for Right.</summary>
	public Vector2 pivotOffset
	{
		get { return new Vector2(-0.5f * (int)_pivot, 0.5f); }
	}

	/// <summary>Nothing is drawn, so there is nothing to redraw.</summary>
	public void MarkAsChanged() { }

	/// <summary>Snaps the widget to whole pixels: position and size rounded, size at least 1.</summary>
	public void MakePixelPerfect()
	{
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y), p.z);
		Vector3 s = transform.localScale;
		transform.localScale = new Vector3(Mathf.Max(1, Mathf.RoundToInt(s.x)), Mathf.Max(1, Mathf.RoundToInt(s.y)), s.z);
	}

	/// <summary>Corners of the area the widget covers, in its own local space (before its scale).</summary>
	internal void GetLocalRect(out Vector2 min, out Vector2 max)
	{
		Vector2 size = relativeSize, off = pivotOffset;
		min = new Vector2(off.x * size.x, (off.y - 1f) * size.y);
		max = new Vector2((off.x + 1f) * size.x, off.y * size.y);
	}

	/// <summary>Bounds of all active widgets under content, in relativeTo's local space. False when
	/// there is none.</summary>
	internal static bool CalculateBounds(Transform relativeTo, Transform content, out Vector3 min, out Vector3 max)
	{
		min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		bool any = false;
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			Vector2 a, b;
			w.GetLocalRect(out a, out b);
			for (int i = 0; i < 4; i++)
			{
				Vector3 corner = new Vector3((i & 1) == 0 ? a.x : b.x, (i & 2) == 0 ? a.y : b.y, 0f);
				Vector3 p = relativeTo.InverseTransformPoint(w.transform.TransformPoint(corner));
				min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
				max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
			}
			any = true;
		}
		if (!any) { min = Vector3.zero; max = Vector3.zero; }
		return any;
	}
}
