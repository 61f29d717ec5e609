/*
 * Copies one value from another transform, a panel, the screen or a label into one property of
 * this object, as value times multiplier plus offset. Tick does all the work and the class never
 * calls it itself, so the component acts only when Tick is invoked. Panel references are looked up
 * on first need and then cached.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIHook : MonoBehaviour {
	public enum Param {
		LocalPosX,
		LocalPosY,
		LocalPosZ,
		LocalScaleX,
		LocalScaleY,
		LocalScaleZ,
		PanelW,
		PanelH,
		ScreenW,
		ScreenH,
		UISliderH,
		LineWidth,
		WorldPosX,
		WorldPosY,
		WorldPosZ
	}
	
	public Transform hookTo;
	public Param hookToParam;
	
	public Param localParamToChange;
	
	public float multiplier = 1;
	public float offset;
	
	public int updateOrder = 0;
	
	private UIPanel hookToPanel;
	private UIPanel thisPanel;
	private UISlider thisSlider;
	
	/// <summary>
	/// Without hookTo only the screen size can be read, so every other source returns early.
	/// </summary>
	public void Tick() {
		if(hookTo == null && 
			hookToParam != Param.ScreenW && 
			hookToParam != Param.ScreenH) {
			return;
		}
		// Lookups run only when a panel parameter is involved, so a cached panel stays null for
		// non-panel sources and targets.
		if(hookToPanel == null && hookTo != null) {
			if(hookToParam == Param.PanelH || hookToParam == Param.PanelW) {
				hookToPanel = hookTo.GetComponent<UIPanel>();
			}
		}
		if(thisPanel == null) {
			if(localParamToChange == Param.PanelH || localParamToChange == Param.PanelW) {
				thisPanel = GetComponent<UIPanel>();
			}
		}
		float val = 0;
		switch(hookToParam) {
		case Param.LocalPosX:
			val = hookTo.localPosition.x;
			break;
		case Param.LocalPosY:
			val = hookTo.localPosition.y;
			break;
		case Param.LocalPosZ:
			val = hookTo.localPosition.z;
			break;
		case Param.WorldPosX:
			val = hookTo.position.x;
			break;
		case Param.WorldPosY:
			val = hookTo.position.y;
			break;
		case Param.WorldPosZ:
			val = hookTo.position.z;
			break;
		case Param.LocalScaleX:
			val = hookTo.localScale.x;
			break;
		case Param.LocalScaleY:
			val = hookTo.localScale.y;
			break;
		case Param.LocalScaleZ:
			val = hookTo.localScale.z;
			break;
		case Param.PanelW:
			val = hookToPanel.clipRange.z;
			break;
		case Param.PanelH:
			val = hookToPanel.clipRange.w;
			break;
		case Param.ScreenW:
			// Screen size is read from the shared Constants UI camera when that instance exists,
			// otherwise from the nearest UICamera among this object's parents.
			if(Constants.Instance)
				val = (float)Constants.Instance.uiCamera.ScreenSize.x;
			else
				val = (float)NGUITools.FindInParents<UICamera>(gameObject).ScreenSize.x;
			break;
		case Param.ScreenH:
			if(Constants.Instance)
				val = (float)Constants.Instance.uiCamera.ScreenSize.y;
			else
				val = (float)NGUITools.FindInParents<UICamera>(gameObject).ScreenSize.y;
			break;
		case Param.LineWidth:
			val = hookTo.GetComponent<UILabel>().lineWidth;
			break;
		// UISliderH has no source case, so val stays 0 and the result is just the offset.
		default:
			break;
		}
		// Example: a source of 300 with multiplier 0.5 and offset 10 gives 160.
		val *= multiplier;
		val += offset;
		
		Vector3 pos = transform.localPosition;
		Vector3 worldpos = transform.position;
		Vector3 scale = transform.localScale;
		// All current values are read before the switch, so each case changes one component and
		// writes the whole vector back.
		Vector4 panel = ( thisPanel != null ? thisPanel.clipRange : Vector4.zero );
		
		switch(localParamToChange) {
		case Param.LocalPosX:
			pos.x = val;
			transform.localPosition = pos;
			break;
		case Param.LocalPosY:
			pos.y = val;
			transform.localPosition = pos;
			break;
		case Param.LocalPosZ:
			pos.z = val;
			transform.localPosition = pos;
			break;
		case Param.WorldPosX:
			worldpos.x = val;
			transform.position = worldpos;
			break;
		case Param.WorldPosY:
			worldpos.y = val;
			transform.position = worldpos;
			break;
		case Param.WorldPosZ:
			worldpos.z = val;
			transform.position = worldpos;
			break;
		case Param.LocalScaleX:
			scale.x = val;
			transform.localScale = scale;
			break;
		case Param.LocalScaleY:
			scale.y = val;
			transform.localScale = scale;
			break;
		case Param.LocalScaleZ:
			scale.z = val;
			transform.localScale = scale;
			break;
		case Param.PanelW:
			// The width is truncated to an integer and kept at least 1, so 0.7 or a negative
			// result becomes 1.
			panel.z = Mathf.Max(1, (int)val);
			thisPanel.clipRange = panel;
			break;
		case Param.PanelH:
			panel.w = Mathf.Max(1, (int)val);
			thisPanel.clipRange = panel;
			break;
		case Param.UISliderH:
			if(thisSlider == null) {
				thisSlider = GetComponent<UISlider>();
			}
			BoxCollider col = collider as BoxCollider;
			// The slider's full height and the box collider follow the value, and the collider
			// center sits at half the height: 80 gives center y 40, so the collider spans 0 to 80.
			thisSlider.fullSize = new Vector2(thisSlider.fullSize.x, val);
			col.size = new Vector3(col.size.x, val, col.size.z);
			col.center = new Vector3(col.center.x, val/2f, col.center.z);
			break;
		case Param.LineWidth:
			UILabel l = GetComponent<UILabel>();
			l.lineWidth = (int)val;
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Removes only this component and leaves the game object in place; Unity destroys it after the
	/// current update.
	/// </summary>
	public void Kill() {
		Destroy(this);
	}
}
