/*
 * Keeps one instance that survives scene loads and offers LogMemory, which logs counts of loaded
 * objects by type plus the managed heap size.
 */
using UnityEngine;

public class DetectLeaks : MonoBehaviour
{
	#region Singleton
	public static DetectLeaks Instance = null;
	private void Awake ()
	{
		if (Instance != null && Instance != this)
		{
			// Destroys only the earlier component, not its GameObject.
			Destroy (Instance);
		}
		Instance = this;
		
		DontDestroyOnLoad (gameObject);
		
	}
	#endregion

	public void LogMemory()
	{
		Debug.Log("All " + Resources.FindObjectsOfTypeAll(typeof(Object)).Length);
		Debug.Log("Textures " + Resources.FindObjectsOfTypeAll(typeof(Texture)).Length);
		Debug.Log("AudioClips " + Resources.FindObjectsOfTypeAll(typeof(AudioClip)).Length);
		Debug.Log("Meshes " + Resources.FindObjectsOfTypeAll(typeof(Mesh)).Length);
		Debug.Log("Materials " + Resources.FindObjectsOfTypeAll(typeof(Material)).Length);
		Debug.Log("GameObjects " + Resources.FindObjectsOfTypeAll(typeof(GameObject)).Length);
		Debug.Log("Components " + Resources.FindObjectsOfTypeAll(typeof(Component)).Length);

		// Passing false reads the managed heap size without forcing a garbage collection first.
		Debug.Log("Script bytes " + System.GC.GetTotalMemory (false));
	}
}
