/*
 * Steers a pooled projectile's direction toward a target each tick while the target lies ahead,
 * then lets the base Tick move it and apply the distance limit.
 */
using UnityEngine;

public class HomingProjectile : Projectile
{
	#region Member:

	protected float						_homingFactor;
	
	protected Transform					_target;
	public 	  Transform					target {
		get { return _target; }
	}

	protected float						_turnSpeed;

	#endregion

	#region Public Functions:

	public void Launch(Vector3 dir, float speed, float homingFactor,
					   Transform target, DelegateBank.Void_GameObject triggerEnter, bool legacyParticles)
	{
		Launch(dir, speed, triggerEnter, legacyParticles);
		
		_homingFactor			= homingFactor;
		
		_target					= target;
		// Derived from _speed, so the base Launch above must run first to set it.
		_turnSpeed				= AI.FuzzyLogic.IsItMax(_speed,
														0f,
														12f,
														false);
	}

	public override void Tick(float deltaTime)
	{
		// A dot product of zero or less means the target is 90 degrees or more off the facing, so
		// steering stops.
		if (_target && _homingFactor > 0f &&
			Vector3.Dot(transform.forward, Vector3.Normalize(_target.position-transform.position)) > 0f)
		{
			_direction = Vector3.MoveTowards(_direction,
											 Vector3.Normalize(_target.position-transform.position),
											 _turnSpeed*deltaTime*_homingFactor);
			
			transform.rotation = Quaternion.LookRotation(_direction);
		}

		base.Tick(deltaTime);
	}

	#endregion
}
