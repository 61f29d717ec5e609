using UnityEngine;

/// <summary>
/// Weaker melee attack, _atkSpd increased
/// </summary>
public class EnemyAbility_Desert_Melee_Bite : EnemyAbility_Active
{
	private bool _addedMixingTransform;

	public EnemyAbility_Desert_Melee_Bite( Enemy owner )
	{
		_owner = owner;
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.PHYSICAL;
		_name = "Attack";
		_description = "Basic melee strike.";
		_triggerDelay = 0.3333333f;
		_cooldown = 0.5f;
		_wpnDmgMod = 1.0f;
		_animationName = "Attack";
		_atkSpdCoeff = 1.0f;
		_triggerParticleReference = null;
		_impactParticleReference = null;
	}

	public override void OnActivate()
	{
		base.OnActivate();

		// (Base cd) divided by ability speed (so a increased Active speed value = a shorter cd)
		_cooldown = 0.5f / AbilitySpeed;

		// Restart the animation to make sure the trigger time is accurate
		_owner.AnimationComponent[_animationName].time = 0.0f;
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;

		_owner.AnimationComponent.CrossFade( _animationName, 0.2f );
		// Trigger delay scales with speed like the animation, e.g. 0.333 / 2 ≈ 0.167 seconds.
		_currentTriggerDelay = _triggerDelay / AbilitySpeed;

		// Play attack sound
		Object biteSound = ResourceManager.GetResource( "Sounds/Cave/Melee/cave_melee_sfx_bite01" );
		AudioManager.GetInstance().PlaySound( ActorManager.Player.transform, (AudioClip)biteSound, 1.0f, 1.0f, 0.0f );

		_isFinished = false;
	}

	public override void OnDeactivate()
	{
		// Cleanup
		base.OnDeactivate();
		_triggered = false;
	}

	public override void ActiveTick( float deltaTime )
	{
		if( _isFinished )
			return;

		if( _currentTriggerDelay <= 0.0f )
		{
			if( !_triggered )
			{
				// Set before the null check, so the bite makes at most one hit attempt per cast.
				_triggered = true;

				// Defensive
				if( _owner.GetTarget() == null )
					return;

				float distToTarget = _owner.DistanceToTarget;

				// Close enough for auto hit
				if( distToTarget <= 1.0f )
				{
					OnEnemyHit( _owner.GetTarget() );
				}
				// Else determine by direction
				else if( distToTarget <= 6.0f )
				{
					float dp = Vector3.Dot( _owner.transform.forward, _owner.DirectionToTarget );

					if( dp >= 0.0f )
						OnEnemyHit( _owner.GetTarget() );
				}
			}
			else if( _owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying( _animationName ) )
			{
				_isFinished = true;
			}
		}
		else { _currentTriggerDelay -= deltaTime; }
	}

	protected void OnEnemyHit( CombatActor actor )
	{
		if( actor != null )
		{
			// Have to check this before TakeDamage, because it can kill the target
			bool isCriticalHit = false;
			// Computed before the WillTakeDamage check, so the check sees the rolled amount
			// including any critical hit.
			int damageDelt = CalculateDamage( out isCriticalHit );

			// If the target will take threat from the damage done
			if( actor.WillTakeDamage( _owner, damageDelt, true, true ) )
			{
				// Do damage
				actor.TakeDamage( _owner, damageDelt, _damageType, isCriticalHit, false, 0.0f );

				// Particles effects and sound
				ParticleManager.GetInstance().SpawnBloodParticle( actor.chest.position );

				// Notify attack subscribers of damage
				_owner.OnTargetHit();

				// NGUITools.RandomRange includes both ends, so this picks clip 01 or 02.
				int soundIndex = NGUITools.RandomRange( 1, 2 );
				Object bloodyHitSound = ResourceManager.GetResource( "Sounds/Global/all_action_sfx_bloodyHitSound_0" + soundIndex );
				AudioManager.GetInstance().PlaySound( actor.transform, (AudioClip)bloodyHitSound, 1.0f, Random.Range( 0.85f, 1.15f ), 0.0f );
			}
		}
	}
}
