using UnityEngine;

/// <summary>
/// Holds inspector references to objects and materials; nothing here reads them.
/// </summary>
public class Quality_ReferenceContainer : MonoBehaviour {

	public GameObject[] gameObjects;
	public Material[] materials;

	// Use this for initialization
	void Start () {
	}
}
