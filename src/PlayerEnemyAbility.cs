using UnityEngine;

/// <summary>
/// Assumptions:	The ability is currently assigned to a slot.
/// 				Only one ability can be active per actor at a time.
/// </summary>
public abstract class PlayerEnemyAbility : BaseAbility {
	/// <summary>
	/// Level tables cover 0 to MAX_LEVEL; the passive and active tables use the lowest value for
	/// any level outside that range.
	/// </summary>
	public const int MAX_LEVEL = 5;
	public const float DISTANCE_SHORT = 10.0f;
	public const float DISTANCE_MEDIUM = 15.0f;
	public const float DISTANCE_LONG = 20.0f;

	// PROTECTED
	protected PlayerEnemy _owner;
	protected string _iconName;
	protected int _currentLevel;
	protected float _statCoefficient;
	
	protected PlayerEnemyAbility() { }

	public int CurrentLevel { get { return _currentLevel; } }

	protected string _triggerParticleReference;
	protected string _impactParticleReference;

	protected Object _triggerParticleResource { get { return ResourceManager.GetResource(_triggerParticleReference); } }
	protected Object _impactParticleResource { get { return ResourceManager.GetResource(_impactParticleReference); } }

	public override void Equip() {
		base.Equip();

		// Loads the particle resources when the ability is equipped so they are ready when it is
		// first used.
		if(!string.IsNullOrEmpty(_triggerParticleReference)) {
			ResourceManager.GetResource(_triggerParticleReference);
		}
		if(!string.IsNullOrEmpty(_impactParticleReference)) {
			ResourceManager.GetResource(_impactParticleReference);
		}
	}

	/// <summary>
	/// Allows for the leveling up experience.
	/// </summary>
	/// <param name="level">Level.</param>
	public void SetLevel( int level ) {
		// The level is not clamped; callers keep it in the 0 to MAX_LEVEL range.
		_currentLevel = level;
	}
}
