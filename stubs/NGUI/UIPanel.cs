// Replaces NGUI's UIPanel for this project (NGUI itself is not here). A panel holds the widgets under it
// and may clip them to a rectangle, clipRange = (centre x, centre y, width, height) in its own space.
// This project's copy adds SetClipRangePartner: the panel then clips to the same screen area as another
// panel (list rows clip to the list that scrolls them). Nothing is drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;

	/// <summary>Plain state: nothing is drawn, so there are no widget changes to look for.</summary>
	public bool widgetsAreStatic;

	Vector4 _clipRange;
	[SerializeField] float _alpha = 1f;
	UIPanel _clipPartner;

	public Vector4 clipRange
	{
		get { return _clipRange; }
		set { _clipRange = value; }
	}

	/// <summary>Opacity applied over all the panel's widgets, 0..1.</summary>
	public float alpha
	{
		get { return _alpha; }
		set { _alpha = Mathf.Clamp01(value); }
	}

	/// <summary>Clip to the same area as partner from now on (null stops following).</summary>
	public void SetClipRangePartner(UIPanel partner)
	{
		_clipPartner = partner == this ? null : partner;
		FollowPartner();
	}

	/// <summary>Nothing is drawn, so there is nothing to redo.</summary>
	public void Refresh() { }

	void LateUpdate()
	{
		FollowPartner();
	}

	/// <summary>Copies the partner's clipping, with its clip rectangle carried into this panel's space.</summary>
	void FollowPartner()
	{
		if (_clipPartner == null) return;
		Vector4 cr = _clipPartner.clipRange;
		Vector3 centre = transform.InverseTransformPoint(_clipPartner.transform.TransformPoint(new Vector3(cr.x, cr.y, 0f)));
		Vector3 ps = _clipPartner.transform.lossyScale, ts = transform.lossyScale;
		float sx = ts.x != 0f ? ps.x / ts.x : 1f, sy = ts.y != 0f ? ps.y / ts.y : 1f;
		clipping = _clipPartner.clipping;
		_clipRange = new Vector4(centre.x, centre.y, cr.z * sx, cr.w * sy);
	}
}
