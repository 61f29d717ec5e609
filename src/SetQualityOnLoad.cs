using UnityEngine;

/// <summary>
/// This will load the Quality_AssetList prefab matching the current graphics settings
/// and initialize its assets.
/// </summary>
public class SetQualityOnLoad : MonoBehaviour {

	// These contain the full strings of the respective assets
	public string standardDefRef;
	/// <summary>
	/// Both strings are Resources.Load paths; a path that does not resolve to a GameObject with a
	/// Quality_AssetList throws here.
	/// </summary>
	public string highDefRef;

	// Use this for initialization
	void Awake () {
		// Any quality other than HighRez, including unknown values, falls through to the standard
		// list.
		if ( GameManager.Quality == GameManager.QualityLevel.HighRez ) {
			(Resources.Load(highDefRef) as GameObject).GetComponent<Quality_AssetList>().InitializeAssets();
		} else {
			(Resources.Load(standardDefRef) as GameObject).GetComponent<Quality_AssetList>().InitializeAssets();
		}
	}
}
