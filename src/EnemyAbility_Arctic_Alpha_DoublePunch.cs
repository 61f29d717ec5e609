/*
 * Runs an enemy melee ability whose strike lands at the player's position rather than in front of
 * the enemy. OnActivate scales the cooldown, animation speed and trigger delay by AbilitySpeed and
 * restarts the animation. ActiveTick counts the delay down, then fires once: it shakes the camera,
 * spawns the spike particle at the player and starts a coroutine that damages and freezes the
 * player if still near that spot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An ability for the Arctic Alpha
/// </summary>
public class EnemyAbility_Arctic_Alpha_DoublePunch : EnemyAbility_Active
{
	public EnemyAbility_Arctic_Alpha_DoublePunch( Enemy owner )
	{
		_owner = owner;
		_abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.PHYSICAL;
		
		_name = "Ice Spikes";
		_description = "Basic melee strike.";
		
		_triggerDelay = 1.0f/3.0f;
		_cooldown = 3f;
		_wpnDmgMod = 2f;
		_animationName = "GroundSlam";
		
		_atkSpdCoeff = 1.0f;

		_triggerParticleReference = "Particles/Arctic_Alpha_IceSpikes";
		_impactParticleReference = null;
	}

	public override void Equip()
	{
		base.Equip();
		
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
	}
	
	public override void OnActivate()
	{
		base.OnActivate();

		// Derived from the constant 3 rather than _cooldown, so repeated activations don't
		// compound; at AbilitySpeed 1.5 the cooldown is 2 s and the trigger delay is (1/3)/1.5 ≈
		// 0.22 s.
		_cooldown = 3f / AbilitySpeed;
		
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		
		// Rewinds a swing already in progress so a new activation starts from the beginning.
		if( _owner.AnimationComponent.IsPlaying( _animationName ) )
		{
			_owner.AnimationComponent[_animationName].time = 0.0f;
		}
		
		_owner.AnimationComponent.CrossFade( _animationName, 0.2f, PlayMode.StopAll );
	
		_currentTriggerDelay = _triggerDelay / AbilitySpeed;
		_isFinished = false;
	}
	
	public override void OnDeactivate()
	{
		base.OnDeactivate();
		
		// Cleared so the next activation can trigger the strike again.
		_triggered = false;		
	}
	
	public override void ActiveTick( float deltaTime )
	{
		if( _isFinished ) return;

		// Wait for it to become the right time in the animation
		if( _currentTriggerDelay <= 0 )
		{
			if( !_triggered )
			{
				_triggered = true;
				
				CameraManager.GetInstance().ShakeCamera( 4, 0.25f, 0.1f );
				
				// trigger the particle which will deal the damage
				Vector3 particlePos = ActorManager.Player.transform.position;
				ParticleManager.GetInstance().SpawnParticle( _triggerParticleReference, particlePos, Quaternion.identity, true, null, true );
				
				ManagedCoroutine.Create( SpikeRoutine( particlePos ) );
			}
			else
			{
				// Ends the ability once 90% of the animation has played, or if it stopped early.
				if( _owner.AnimationComponent[ _animationName ].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying( _animationName ) )
				{
					_isFinished = true;
				}
			}
		}
		else
		{
			_currentTriggerDelay -= deltaTime;
		}
	}

	protected void OnEnemyHit( CombatActor actor )
	{
		if( actor != null )
		{
			bool criticalHit = false;
			int actualDamage = CalculateDamage( out criticalHit );
			
			// The freeze follows only when the damage is accepted.
			if( actor.WillTakeDamage( _owner, actualDamage, true, true ) )
			{
				actor.TakeDamage( _owner, actualDamage, _damageType, criticalHit, false, 0f );
				_owner.OnTargetHit();
				
				// Apply Freeze on-hit
				StatusEffectManager.GetInstance().AddDebuff( actor, Debuff.DebuffType.FROZEN, 1f, null, null );
			}
		}
	}

	private IEnumerator SpikeRoutine( Vector3 spikeLoc )
	{
		yield return 0.1f;
		
		// if player close enough, damage
		if( Vector3.Distance( ActorManager.Player.transform.position, spikeLoc ) <= 2.0f )
		{
			OnEnemyHit( ActorManager.Player );
		}
	}
}
