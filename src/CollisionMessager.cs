/*
 * Passes this object's trigger and collision events on to another GameObject by SendMessage, with
 * a separate configurable method name for each of the four events; an empty name means that event
 * is not sent.
 */
using UnityEngine;

public class CollisionMessager : MonoBehaviour {

	public GameObject target;
	
	public string collisionEnterMessage;
	public string collisionExitMessage;
	
	public string triggerEnterMessage;
	public string triggerExitMessage;

	private void OnTriggerEnter( Collider other )
	{
		if ( target && !string.IsNullOrEmpty( triggerEnterMessage ) )
		{
			// DontRequireReceiver lets the target lack a matching method without an error being
			// logged.
			target.SendMessage( triggerEnterMessage, other, SendMessageOptions.DontRequireReceiver );
		}
	}
	
	private void OnTriggerExit( Collider other )
	{
		if ( target && !string.IsNullOrEmpty( triggerExitMessage ) )
		{
			target.SendMessage( triggerExitMessage, other, SendMessageOptions.DontRequireReceiver );
		}
	}
	
	private void OnCollisionEnter( Collision collision )
	{
		if ( target && !string.IsNullOrEmpty( collisionEnterMessage ) )
		{
			// The argument sent is this component's collider property, not the Collision.
			target.SendMessage( collisionEnterMessage, collider, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	private void OnCollisionExit( Collision collision )
	{
		if ( target && !string.IsNullOrEmpty( collisionExitMessage ) )
		{
			target.SendMessage( collisionExitMessage, collider, SendMessageOptions.DontRequireReceiver );
		}
	}

}
