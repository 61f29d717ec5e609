/*
 * Every frame, also in the editor, stretches this object to fill the screen or a container, less
 * padding. The size comes from the screen, from the container panel's clip size, or from the
 * container's local scale. It goes into this object's panel clip range or into its local scale.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIFill : MonoBehaviour
{
	
	void Update ()
	{
		float w = -1, h = -1;
		if(!container) {
			w = Screen.width-padding.horizontal;
			h = Screen.height-padding.vertical;
		}
		else {
			UIPanel pan = container.GetComponent<UIPanel>();
			if(pan) {
				// A container panel without clipping has no usable size, so the whole update is
				// skipped with a warning.
				if(pan.clipping == UIDrawCall.Clipping.None) {
					Debug.LogWarning("Container UIPanel has no clipping set. UIFill is not used.");
					return;
				}
				w = pan.clipRange.z-padding.horizontal;
				h = pan.clipRange.w-padding.vertical;
			}
			else {
				w = container.localScale.x-padding.horizontal;
				h = container.localScale.y-padding.vertical;
			}
		}
		
		UIPanel thisPan = GetComponent<UIPanel>();
		if(thisPan) {
			if(thisPan.clipping == UIDrawCall.Clipping.None) {
				Debug.LogWarning("Space filling UIPanel has no clipping set. UIFill is not used.");
				return;
			}
			Vector3 pos = thisPan.transform.localPosition;
			Vector4 clip = thisPan.clipRange;
			
			if(fillHorizontally) {
				pos.x = padding.left;
				// Centering the clip at half the size makes it start at the panel origin: width
				// 400 gives center 200, spanning 0 to 400, and vertically the clip extends
				// downward.
				clip.x = w/2f;
				clip.z = w;
			}
			if(fillVertically) {
				pos.y = -padding.top;
				clip.y = -h/2f;
				clip.w = h;
			}
			transform.localPosition = pos;
			thisPan.clipRange = clip;
		}
		else {
			Vector3 pos = transform.localPosition;
			Vector3 scale = transform.localScale;
			
			if(fillHorizontally) {
				pos.x = padding.left;
				scale.x = w;
			}
			if(fillVertically) {
				pos.y = -padding.top;
				scale.y = h;
			}
			transform.localPosition = pos;
			transform.localScale = scale;
		}
	}
	
	public Transform container;
	public RectOffset padding;
	public bool fillVertically = true;
	public bool fillHorizontally = true;
}
