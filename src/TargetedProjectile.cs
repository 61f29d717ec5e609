/*
 * Projectile that moves from a start point to an end point at a fixed speed, reports the end point
 * through a callback and is destroyed rather than returned to the pool.
 */
using UnityEngine;

public class TargetedProjectile : Projectile
{
	#region Members:
	
	protected	Vector3 						_endPos;
	protected	Vector3 						_center;
	
	protected   DelegateBank.Void_Vector3       _onReachedDestination;
	
	#endregion
	
	#region Public Functions:
	
	/// <summary>
	/// Unlike the base Launch, it does not activate the object, start effects, detach it or clear
	/// isFree.
	/// </summary>
	public virtual void Launch(Vector3 startPos, Vector3 endPos, float speed, DelegateBank.Void_GameObject triggerEnter, DelegateBank.Void_Vector3 onReachedDestination, bool legacyParticles)
	{
		this._triggerEnter			= triggerEnter;
		this._onReachedDestination	= onReachedDestination;

		this._speed	= speed;
		_origPos 	= startPos;
		_endPos		= endPos;
		_center		= startPos + Vector3.Normalize(endPos - startPos)*(Vector3.Distance(startPos,endPos)/2f);
		transform.position = _origPos;
	}
	
	public override void Tick(float deltaTime)
	{
		// MoveTowards never overshoots, so with a distance of 10, speed 4 and ticks of 1 the
		// positions are 4, 8 and 10, and the kill happens on the third tick.
		transform.position = Vector3.MoveTowards(transform.position, _endPos, _speed*deltaTime);
		
		if (Vector3.Distance(_origPos,transform.position) >= Vector3.Distance(_origPos,_endPos))
		{
			Kill();
		}
	}
	
	#endregion
	
	#region Death Functions:

	protected override void Kill()
	{
		ProjectileManager.RemoveActiveProjectile(this);

	    if (_onReachedDestination != null) {
	        _onReachedDestination(_endPos);
	    }
		
		Destroy(gameObject);
	}
	
	#endregion
}
