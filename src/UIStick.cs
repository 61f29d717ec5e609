/*
 * Each frame places this object against a side or corner of the screen or a container, inside
 * padding. Update builds the container rectangle and measures this object by its panel clip size
 * or local scale. GetContentPosition then computes the target position. Unless forceCenter is set,
 * edge sides keep the current coordinate along the edge. With alterSizeInsteadOfPosition and a
 * panel, the offset grows the clip instead of moving the object.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIStick : MonoBehaviour
{
	public Transform container;
	public UIAnchor.Side side;
	
	public bool forceCenter = false;
	public bool alterSizeInsteadOfPosition = false;
	public RectOffset padding;
	
	void Update ()
	{
		// The default rectangle is the screen less padding, with y measured downward from the top,
		// which is why GetContentPosition negates it.
		Rect containerRect = new Rect(padding.left, padding.top, Screen.width-padding.horizontal, Screen.height-padding.vertical);
		Vector2 pivotOffset = Vector2.zero;
		
		if(container != null) {
			UIPanel pan = container.GetComponent<UIPanel>();
            if(pan != null) {
				if(pan.clipping == UIDrawCall.Clipping.None) {
					Debug.LogWarning("Container UIPanel has no clipping set. UIStick is not used.");
					return;
				}
				
				containerRect.x = padding.left;
				containerRect.y = padding.top;
				containerRect.width = pan.clipRange.z - padding.horizontal;
				containerRect.height = pan.clipRange.w - padding.vertical;
			}
			else {
				UISprite sprite = container.GetComponent<UISprite>();
				if(sprite != null) {
					// Only a sprite container supplies a pivot offset, which is scaled by the
					// rectangle's width and height and added to the result.
					pivotOffset = sprite.pivotOffset;
				}

				// Unlike the panel case, the container's own local position is added to the
				// rectangle origin.
				containerRect.x = container.localPosition.x + padding.left;
				containerRect.y = container.localPosition.y + padding.top;
				containerRect.width = container.localScale.x - padding.horizontal;
				containerRect.height = container.localScale.y - padding.vertical;
			}
		}
		
		UIPanel thisPan = GetComponent<UIPanel>();
		Vector2 pos;
		
		if(thisPan != null) {
			if(thisPan.clipping == UIDrawCall.Clipping.None) {
				Debug.LogWarning("Space filling UIPanel has no clipping set. UIStick is not used.");
				return;
			}
			Vector2 elementSize = new Vector2(thisPan.clipRange.z, thisPan.clipRange.w);
			pos = GetContentPosition(containerRect, elementSize, side, pivotOffset);
		}
		else {
			pos = GetContentPosition(containerRect, transform.localScale, side, pivotOffset);
		}
		
		// Top and Bottom keep the current x, Left and Right keep the current y, while corners and
		// Center set both.
		if(!forceCenter) {
			if(side == UIAnchor.Side.Top || side == UIAnchor.Side.Bottom) {
				pos.x = transform.localPosition.x;
			}
			if(side == UIAnchor.Side.Left || side == UIAnchor.Side.Right) {
				pos.y = transform.localPosition.y;
			}
		}
		
		// Without a panel, alterSizeInsteadOfPosition leaves the object untouched.
		if(!alterSizeInsteadOfPosition) {
			transform.localPosition = new Vector3(pos.x, pos.y, transform.localPosition.z);
		}
		else if(thisPan != null) {
			// With a panel, the distance the element would have moved is added to the clip width and height, and
			// the position is left as is.
			thisPan.clipRange = new Vector4(
				thisPan.clipRange.x, 
				thisPan.clipRange.y, 
				thisPan.clipRange.z + (pos.x - transform.localPosition.x), 
				thisPan.clipRange.w + (pos.y - transform.localPosition.y));
		}
	}
	
	/// <summary>
	/// Gets the position of the content positioned inside the rect, with desired side placed towards that side
	/// </summary>
	static Vector2 GetContentPosition(Rect stickTo, Vector2 contentSize, UIAnchor.Side side, Vector2 pivotOffset) {
		Vector2 result = Vector2.zero;
		
		// Horizontal
		switch(side) {
			case UIAnchor.Side.BottomLeft:
			case UIAnchor.Side.Left:
			case UIAnchor.Side.TopLeft:
				result.x = stickTo.x+stickTo.width*pivotOffset.x; break;
			case UIAnchor.Side.Top:
			case UIAnchor.Side.Bottom:
			case UIAnchor.Side.Center:
				// Example: x 10, width 400, content 100 gives 0.5*(20+400-100) = 160, leaving 150
				// free on each side.
				result.x = 0.5f*(stickTo.x*2+stickTo.width-contentSize.x) + stickTo.width*pivotOffset.x; break;
			case UIAnchor.Side.TopRight:
			case UIAnchor.Side.Right:
			case UIAnchor.Side.BottomRight:
				result.x = stickTo.x+stickTo.width-contentSize.x + stickTo.width*pivotOffset.x; break;
		}
		
		// Vertical
		switch(side) {
			case UIAnchor.Side.TopLeft:
			case UIAnchor.Side.Top:
			case UIAnchor.Side.TopRight:
				// Local y grows upward while the rectangle's y grows downward, so top sides place
				// the content's top at -stickTo.y.
				result.y = -stickTo.y+stickTo.height*pivotOffset.y; break;
			case UIAnchor.Side.Left:
			case UIAnchor.Side.Right:
			case UIAnchor.Side.Center:
				result.y = -0.5f*(stickTo.height-contentSize.y) + stickTo.height*pivotOffset.y - stickTo.y; break;
			case UIAnchor.Side.BottomLeft:
			case UIAnchor.Side.BottomRight:
			case UIAnchor.Side.Bottom:
				// Example: y 10, height 300, content 50 gives -260, so the content's bottom lands
				// at -310, the rectangle's bottom.
				result.y = -(stickTo.y+stickTo.height-contentSize.y) + stickTo.height*pivotOffset.y; break;
		}
		
		return result;
	}
}
