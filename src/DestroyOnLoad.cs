/*
 * Destroys its GameObject as soon as it loads, in Awake or in Start as whenToDestroy selects.
 */
using UnityEngine;

public class DestroyOnLoad : MonoBehaviour 
{
	
	public enum WhenToDestroy
	{
		AWAKE,
		START
	}
	public WhenToDestroy whenToDestroy;

	private void Awake ()
	{
		if ( whenToDestroy == WhenToDestroy.AWAKE )
			Destroy( gameObject );
	}

	private void Start () 
	{
		if ( whenToDestroy == WhenToDestroy.START )
			Destroy( gameObject );
	}
}
