/*
 * Picks the loading background texture from the aspect ratio of the first camera found, then
 * refreshes the child UI hooks to fit it.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour {
	public GameObject background;
	
	private void Awake () {
		float aspect = ((Camera)FindObjectOfType(typeof(Camera))).aspect;
		// For example, 16:9 (1.78) takes the widescreen image, 960x640 (1.5) takes the iPhone one
		// and 4:3 (1.33) takes the iPad one.
		if(aspect >= 1.77)
			background.renderer.sharedMaterial.mainTexture = (Texture2D)Resources.Load("GUI/LoadingScreen/Loading_WS");
		else if(aspect >= 1.45f)
			background.renderer.sharedMaterial.mainTexture = (Texture2D)Resources.Load("GUI/LoadingScreen/Loading_iPhone");
		else
			background.renderer.sharedMaterial.mainTexture = (Texture2D)Resources.Load("GUI/LoadingScreen/Loading_ipad");

		//Update NGUI UI hooks since we changed the texture aspect ratio
		UIHook[] hooks = GetComponentsInChildren<UIHook>();
		
		if(hooks != null && hooks.Length > 0)
			for(int i=0;i<hooks.Length;i++)
				hooks[i].Tick();
	}
}
