// Replaces NGUI's UIDraggablePanel for this project (NGUI itself is not here): scrolls a clipped panel
// (the UIPanel on the same object) over its content, the widgets under it. The content moves only along
// the axes where it is larger than the clip area and never leaves the view empty: the clip area stays
// inside the content. This project's copy adds the onPanelDragged event, raised when the player drags or
// scrolls the panel.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public delegate void OnDragNotification();

	/// <summary>Raised after the player has dragged or scrolled the content.</summary>
	public event OnDragNotification onPanelDragged;

	/// <summary>Drag amount (0..1 on x and y, 0 is left/top) that ResetPosition returns to.</summary>
	public Vector2 relativePositionOnReset = Vector2.zero;
	/// <summary>When set, UpdateScrollbars stops dragging while the content fits in the clip area.</summary>
	public bool disableDragIfFits;

	UIPanel _panel;
	bool _canDrag = true;

	/// <summary>Places the view over the content: x 0..1 from its left edge to its right, y 0..1 from
	/// its top to its bottom (on axes where the content fits nothing moves).</summary>
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		Vector2 centre, half;
		Vector3 min, max;
		if (!GetView(out centre, out half, out min, out max)) return;
		Vector2 target = centre;
		if (max.x - min.x > half.x * 2f) target.x = Mathf.Lerp(min.x + half.x, max.x - half.x, x);
		if (max.y - min.y > half.y * 2f) target.y = Mathf.Lerp(max.y - half.y, min.y + half.y, y);
		MoveView(target - centre);
		if (updateScrollbars) UpdateScrollbars(false);
	}

	public void ResetPosition()
	{
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, false);
	}

	/// <summary>Moves the content by delta (UI units) as the player drags it.</summary>
	public void Drag(Vector2 delta)
	{
		Vector2 centre, half;
		Vector3 min, max;
		if (!enabled || !_canDrag || !GetView(out centre, out half, out min, out max)) return;
		MoveView(Restrict(centre - delta, centre, half, min, max) - centre);
		if (onPanelDragged != null) onPanelDragged();
	}

	/// <summary>Scrolls as a mouse wheel does: positive shows the content above, by delta clip heights.</summary>
	public void Scroll(float delta)
	{
		if (_panel == null) _panel = GetComponent<UIPanel>();
		if (_panel != null) Drag(new Vector2(0f, -delta * _panel.clipRange.w));
	}

	/// <summary>Measures the content again; with disableDragIfFits, dragging stops while it fits.</summary>
	public void UpdateScrollbars(bool recalculateBounds)
	{
		Vector2 centre, half;
		Vector3 min, max;
		bool fits = !GetView(out centre, out half, out min, out max)
			|| (max.x - min.x <= half.x * 2f && max.y - min.y <= half.y * 2f);
		_canDrag = !(disableDragIfFits && fits);
	}

	/// <summary>Brings the centre of target (its widgets, else its position) to the middle of the view,
	/// as far as the content allows.</summary>
	internal void CenterOn(Transform target)
	{
		Vector2 centre, half;
		Vector3 min, max, tMin, tMax;
		if (target == null || !GetView(out centre, out half, out min, out max)) return;
		Vector3 point = UIWidget.CalculateBounds(transform, target, out tMin, out tMax)
			? (tMin + tMax) * 0.5f : transform.InverseTransformPoint(target.position);
		MoveView(Restrict(new Vector2(point.x, point.y), centre, half, min, max) - centre);
	}

	/// <summary>Clip centre and half size, and the content's bounds, all in the panel's space.</summary>
	bool GetView(out Vector2 centre, out Vector2 half, out Vector3 min, out Vector3 max)
	{
		if (_panel == null) _panel = GetComponent<UIPanel>();
		min = max = Vector3.zero;
		centre = half = Vector2.zero;
		if (_panel == null) return false;
		Vector4 cr = _panel.clipRange;
		centre = new Vector2(cr.x, cr.y);
		half = new Vector2(cr.z * 0.5f, cr.w * 0.5f);
		return UIWidget.CalculateBounds(transform, transform, out min, out max);
	}

	/// <summary>The wanted view centre, kept where the content overflows and inside the content.</summary>
	static Vector2 Restrict(Vector2 wanted, Vector2 centre, Vector2 half, Vector3 min, Vector3 max)
	{
		Vector2 r = centre;
		if (max.x - min.x > half.x * 2f) r.x = Mathf.Clamp(wanted.x, min.x + half.x, max.x - half.x);
		if (max.y - min.y > half.y * 2f) r.y = Mathf.Clamp(wanted.y, min.y + half.y, max.y - half.y);
		return r;
	}

	/// <summary>Moves the view by offset over the content: the object moves the other way and the clip
	/// area with the view, so the clipped area stays put on screen.</summary>
	void MoveView(Vector2 offset)
	{
		if (offset == Vector2.zero) return;
		Vector3 s = transform.localScale;
		transform.localPosition -= new Vector3(offset.x * s.x, offset.y * s.y, 0f);
		Vector4 cr = _panel.clipRange;
		cr.x += offset.x;
		cr.y += offset.y;
		_panel.clipRange = cr;
	}
}
