/*
 * Marks its GameObject to survive scene loads, then removes this component.
 */
using UnityEngine;

public class DontDestroyOnLoad : MonoBehaviour 
{
	void Awake ()
	{
		DontDestroyOnLoad (gameObject);
		Destroy (this);
	}
}
