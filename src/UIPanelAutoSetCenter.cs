/*
 * Each frame keeps this panel's clip anchored at its top-left corner and at least minWidth wide,
 * reporting any shortfall before widening it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIPanelAutoSetCenter : MonoBehaviour
{
	
	UIPanel panel;
	
	public int minWidth = 0;
	public GameObject minWidthEventReceiver;
	public string minWidthEventMethod = "OnMinWidth";
	
	void OnEnable() {
		panel = GetComponent<UIPanel>();
	}
	
	void Update ()
	{
		if(panel != null && panel.clipping != UIDrawCall.Clipping.None) {
			panel.clipRange = new Vector4(
				panel.clipRange.z/2f, 
				-panel.clipRange.w/2f, 
				panel.clipRange.z, 
				panel.clipRange.w);
		}
		
		if(panel.clipRange.z < minWidth) {
			Vector4 clip = panel.clipRange;
			
			if(minWidthEventReceiver != null) {
				// The sent value is the negative shortfall: clip width 150 with minWidth 200 sends
				// -50.
				minWidthEventReceiver.SendMessage(minWidthEventMethod, clip.z-minWidth, SendMessageOptions.DontRequireReceiver);
			}
			
			clip.z = minWidth;
			panel.clipRange = clip;
		}
	}
}
