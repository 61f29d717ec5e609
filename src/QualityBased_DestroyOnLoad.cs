using UnityEngine;

/// <summary>
/// This will destroy the game object if the game is running at a quality level 
/// included in the array.
/// </summary>
public class QualityBased_DestroyOnLoad : MonoBehaviour {

	/// <summary>
	/// The quality levels at which the object is destroyed.  If not specified, or set to an empty array, the object is kept at ALL quality levels.
	/// </summary>
	public GameManager.QualityLevel[] qualitiesIncluded;

	/// <summary>
	/// Runs in Awake so a listed quality level removes the object before any Start on it runs.
	/// </summary>
	private void Awake() {
		// Only destroy if there are items listed int the array.
		if ( qualitiesIncluded != null && qualitiesIncluded.Length > 0 ) {
			for ( int i = 0; i < qualitiesIncluded.Length; i++ ) {
				if ( qualitiesIncluded[i] == GameManager.Quality ) {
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
