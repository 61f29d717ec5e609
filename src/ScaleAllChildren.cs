/*
 * On Awake, sets this object and every active descendant to one inspector-given local scale.
 */
using UnityEngine;

public class ScaleAllChildren : MonoBehaviour
{
	public Vector3 scale;
	
	// Use this for initialization
	void Awake()
	{
		Transform[] transforms = GetComponentsInChildren<Transform>();
		for(int i = 0; i < transforms.Length; i++)
		{
			transforms[i].localScale = scale;
		}
	}
}
