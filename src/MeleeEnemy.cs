using UnityEngine;
using AI;

/// <summary>
/// Base class for melee enemies; subclasses call base.Initialize first and then override these
/// defaults.
/// </summary>
public abstract class MeleeEnemy : Enemy {

	/// <summary>
	/// The following values have default settings to allow for easier addition of
	/// new Enemy types.
	/// </summary>
	override public void Initialize( ) {
		base.Initialize();

		// The state is re-evaluated every half second, and the first check is also half a second
		// away.
		_checkStateInterval = 0.5f;
		_currentCheckStateInterval = 0.5f;
		
		_rotateSpeed = 5.0f;
		
		// Health is initialized after base.Initialize.
		InitializeHealth();
	}
}
