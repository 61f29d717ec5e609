/*
 * Runs a two-hit melee swipe. OnActivate sets the animation speed, restarts the animation, scales
 * the trigger delay by AbilitySpeed and attaches claw trails to both hands. ActiveTick then counts
 * the delay down and lands a main-hand hit based on distance and facing. After a further 0.3 s it
 * lands an off-hand hit based on facing alone, and the ability finishes near the end of the
 * animation. OnDeactivate resets both hit flags for the next activation.
 */
using UnityEngine;

/// <summary>
/// Strong Melee Attack.
/// </summary>
public class EnemyAbility_Desert_Boss_Swipe : EnemyAbility_Active
{
	/// <summary>
	/// Set once the second, off-hand hit has been attempted during this activation.
	/// </summary>
	private bool _offHandHit;

	public EnemyAbility_Desert_Boss_Swipe(Enemy owner)
	{
		_owner = owner;
		_abilityStat = AbilStat.DEXTERITY;
		_damageType = DmgType.PHYSICAL;
		_name = "Attack";
		_description = "Basic melee strike.";
		_triggerDelay = 0.45f;
		_cooldown = 0.0f;
		_wpnDmgMod = 1.0f;
		_animationName = "Swipe";
		_atkSpdCoeff = 1.5f;
		_triggerParticleReference = "Particles/DesertBoss_ClawTrail";
		_impactParticleReference = null;
	}

	public override void OnActivate()
	{
		base.OnActivate();

		// Update speed
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;

		// Restart the animation to make sure the trigger time is accurate
		if( _owner.AnimationComponent.IsPlaying( _animationName ) )
			_owner.AnimationComponent[_animationName].time = 0.0f;
		else
			_owner.AnimationComponent.CrossFade( _animationName, 0.2f, PlayMode.StopAll );

		// A faster ability reaches its hit sooner; for example, with AbilitySpeed 1.5 the delay is
		// 0.45 / 1.5 = 0.3 s.
		_currentTriggerDelay = _triggerDelay / AbilitySpeed;

		// Play claw trail effects and sound
		ParticleManager.GetInstance().SpawnParticle( _triggerParticleReference, _owner.mainHand.position, Quaternion.identity, true, _owner.mainHand, true );
		ParticleManager.GetInstance().SpawnParticle( _triggerParticleReference, _owner.offHand.position, Quaternion.identity, true, _owner.offHand, true );
		Object attackSound = ResourceManager.GetResource( "Sounds/Desert/desert_boss_sfx_clawSwipe" );
		AudioManager.GetInstance().PlaySound( ActorManager.Player.transform, (AudioClip)attackSound, 1.0f, 1.0f, 0.0f );

		_isFinished = false;
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();

		_triggered = false;
		_offHandHit = false;
	}

	public override void ActiveTick( float deltaTime )
	{
		if( _isFinished )
			return;

		if( _currentTriggerDelay <= 0.0f )
		{
			if( !_triggered )
			{
				// This is set before the target check, so the main hit is never retried. With no
				// target, the return skips the 0.3 s reset, and the off-hand branch runs on the
				// next tick.
				_triggered = true;

				// Defensive
				if( _owner.GetTarget() == null )
					return;

				float distToTarget = _owner.DistanceToTarget;

				// Close enough for auto hit
				if( distToTarget <= 3.0f )
				{
					// Within 3 units the hit always lands. From 3 to 10 units it lands only when
					// the dot product is at least 0; for example, a target directly behind gives
					// -1 and misses.
					OnEnemyHit( _owner.GetTarget() );
				}
				// Else determine by direction
				else if( distToTarget <= 10.0f )
				{
					float dp = Vector3.Dot( _owner.transform.forward, _owner.DirectionToTarget );

					if( dp >= 0.0f )
						OnEnemyHit( _owner.GetTarget() );
				}

				// The gap before the off-hand hit is fixed and is not scaled by AbilitySpeed.
				_currentTriggerDelay = 0.3f;
			}
			else if( !_offHandHit )
			{
				// The off-hand hit checks facing only and applies no distance limit.
				float dp = Vector3.Dot( _owner.transform.forward, _owner.DirectionToTarget );

				if( dp >= 0.0f )
					OnEnemyHit( _owner.GetTarget() );

				_offHandHit = true;
			}
			else if( _owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying( _animationName ) )
			{
				// The ability finishes at 90% of the clip or when the clip stops playing.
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

				int soundIndex = NGUITools.RandomRange( 1, 2 );
				// The index is appended after "_0", so index 1 loads the "_01" clip.
				Object bloodyHitSound = ResourceManager.GetResource( "Sounds/Global/all_action_sfx_bloodyHitSound_0" + soundIndex );
				AudioManager.GetInstance().PlaySound( actor.transform, (AudioClip)bloodyHitSound, 1.0f, Random.Range( 0.85f, 1.15f ), 0.0f );
			}
		}
	}
}
