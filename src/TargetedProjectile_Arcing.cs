using UnityEngine;

public class TargetedProjectile_Arcing : TargetedProjectile {

	protected float _maxY;
	protected Vector3 _modOrigin;
	protected Vector3 _modEnd;
	protected Vector3 _modCenter;

	public TargetedProjectile_Arcing () {
	}

	public void Launch( Vector3 startPos, Vector3 endPos, float speed, float maxHeight,
		DelegateBank.Void_GameObject triggerEnter, DelegateBank.Void_Vector3 onReachedDestination,
		bool legacyParticles ) {

		base.Launch( startPos, endPos, speed, triggerEnter, onReachedDestination, legacyParticles );
		_maxY = maxHeight;

		// modOrigin and modEnd will alter y values, normalized to zero, to calculate normal trajectory, and
		// theb feed back in original values for arc calculations.
		_modOrigin = _origPos;
		_modOrigin.y = 0;

		_modEnd = _endPos;
		_modEnd.y = 0;

		// Midpoint of the flattened path, found as half the ground distance along the unit
		// direction. If start and end share x and z, Normalize returns zero and the center is the
		// origin.
		_modCenter = _modOrigin + Vector3.Normalize( _modEnd - _modOrigin ) * ( Vector3.Distance( _modOrigin, _modEnd ) / 2f );
	}

	public override void Tick( float deltaTime ) {
		// Movement is done on the ground plane only; height is recomputed each tick from the arc,
		// so the previous height never feeds into the step.
		Vector3 newPos = Vector3.MoveTowards( new Vector3( transform.position.x, 0, transform.position.z ), _modEnd, _speed * deltaTime );
		newPos.y = SoldaTia.GetArcHeight( _modOrigin, _modEnd, _modCenter, newPos, _maxY, _origPos.y, _endPos.y );
		transform.position = newPos;

		// Flattened again so the arrival test compares ground distances only, matching how _modEnd
		// was built.
		newPos.y = 0;

		// There can be weirdness where the distance is so small relative to speed*deltatime that it fires multiple times.
		if ( Vector3.Distance( _modOrigin, newPos ) >= Vector3.Distance( _modOrigin, _modEnd ) ) {
			// Uses >= rather than equality so an overshoot or a step landing exactly on the end
			// both finish the flight.
			Kill();
		}
	}
}
