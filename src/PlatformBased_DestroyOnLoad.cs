using UnityEngine;

/// <summary>
/// This will destroy the game object if the player is running on a platform 
/// included in the array.
/// </summary>
public class PlatformBased_DestroyOnLoad : MonoBehaviour {

	/// <summary>
	/// The platforms on which the object is destroyed.  If not specified, or set to an empty array, the object is kept on ALL platforms.
	/// </summary>
	public GameManager.DeviceType[] platformsIncluded;

	/// <summary>
	/// Runs in Awake so a listed platform removes the object before any Start on it runs.
	/// </summary>
	private void Awake() {
		// Only destroy if there are items listed int the array.
		if ( platformsIncluded != null && platformsIncluded.Length > 0 ) {
			for ( int i = 0; i < platformsIncluded.Length; i++ ) {
				if ( platformsIncluded[i] == GameManager.Device ) {
					// Returns immediately so the later Destroy(this) is not also queued on an
					// object already being removed.
					Destroy( gameObject );
					return;
				}
			}
		}

		// If nothing is destroyed by this point, we still don't need the script.  Just the game object.
		Destroy( this );
	}
}
