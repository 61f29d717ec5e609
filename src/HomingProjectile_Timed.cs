/*
 * Homing projectile whose life ends after a set duration instead of at the base distance limit,
 * since its Tick moves the object itself and never calls the base Tick.
 */
using UnityEngine;

public class HomingProjectile_Timed : HomingProjectile
{
	#region Member:

	protected float _duration;

	private   float _currentDuration;
	
	#endregion
	
	#region Public Functions:
	
	public void Launch(Vector3 dir, float speed, float homingFactor, float duration,
					   Transform target, DelegateBank.Void_GameObject triggerEnter, bool legacyParticles)
	{
		Launch(dir, speed, homingFactor, target, triggerEnter, legacyParticles);

		_duration = duration;

		_currentDuration = duration;
	}
	
	public override void Tick(float deltaTime)
	{
		if (_target && _homingFactor > 0f &&
			Vector3.Dot(transform.forward, Vector3.Normalize(_target.position-transform.position)) > 0f)
		{
			_direction = Vector3.MoveTowards(_direction,
											 Vector3.Normalize(_target.position-transform.position),
											 _turnSpeed*deltaTime*_homingFactor);
			
			transform.rotation = Quaternion.LookRotation(_direction);
		}
		
		transform.position += _direction * (_speed*deltaTime);
		
		// Checked before decrementing, so with a duration of 1 and ticks of 0.5 the countdown goes
		// 0.5, then 0, and Kill runs on the third tick.
		if (_currentDuration <= 0f)
        {
			Kill();
		}
		else
        {
			_currentDuration -= deltaTime;
		}
	}
	
	#endregion
}
