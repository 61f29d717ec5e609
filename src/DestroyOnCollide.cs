/*
 * Destroys _target and this component on any trigger or collision; at Start, a missing target
 * removes only this component, and a missing collider destroys both at once.
 */
using UnityEngine;

public class DestroyOnCollide: MonoBehaviour 
{
	public GameObject _target;
	
	// Use this for initialization
	void Start() 
	{
		if ( !_target )
			Destroy( this );
		else if ( collider == null )
		{
			Destroy( _target );
			Destroy( this );
		}
	}
	
	void OnTriggerEnter()
	{
		Destroy( _target );
		Destroy( this );
	}
	
	void OnCollisionEnter()
	{
		Destroy( _target );
		Destroy( this );
	}
}
