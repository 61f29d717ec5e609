/*
 * Heals the ally in range with the lowest health fraction. OnActivate restarts the Heal animation
 * at AbilitySpeed, scales the trigger delay and spawns cast effects on both hands. When the delay
 * runs out, ActiveTick scans every enemy-side actor within 10 units of the owner. It picks the one
 * with the smallest current-to-max health ratio and heals it through OnAllyHit if that actor is
 * below max health. The ability then finishes near the end of the animation, or right away if the
 * chosen actor is already at full health.
 */
using UnityEngine;

/// <summary>
/// Medium Heal with quick cooldown that heals the most wounded ally in range
/// </summary>
public class EnemyAbility_Desert_Magic_Heal : EnemyAbility_Active
{
	public EnemyAbility_Desert_Magic_Heal( Enemy owner )
	{
		_owner = owner;
		_abilityStat = AbilStat.INTELLIGENCE;
		_damageType = DmgType.MAGICAL;
		_name = "Heal";
		_description = "Basic Heal.";
		_triggerDelay = 0.3333333f;
		_cooldown = 4.0f;
		_wpnDmgMod = 1.3f;
		_animationName = "Heal";
		_atkSpdCoeff = 1.0f;

		_triggerParticleReference = "Particles/DesertMagic_HealCast";
		_impactParticleReference = "Particles/DesertMagic_Heal";
	}

	public override void OnActivate()
	{
		base.OnActivate();

		// Restart the animation to make sure the trigger time is accurate
		_owner.AnimationComponent[_animationName].time = 0.0f;
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;

		// Play animation
		_owner.AnimationComponent.CrossFade( _animationName, 0.2f );

		// Set trigger counter
		_currentTriggerDelay = _triggerDelay / AbilitySpeed;

		// Play particle effect
		ParticleManager.GetInstance().SpawnParticle( _triggerParticleReference, _owner.mainHand.position, Quaternion.identity, true, _owner.mainHand, true );
		ParticleManager.GetInstance().SpawnParticle( _triggerParticleReference, _owner.offHand.position, Quaternion.identity, true, _owner.offHand, true );
		_isFinished = false;
	}

	public override void OnDeactivate()
	{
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
				// Setting this before the scan means the target is chosen and healed only once per
				// activation.
				_triggered = true;

				CombatActor[] enemies = ActorManager.GetInstance().GetAllEnemiesInRange( _owner.transform.position, 10.0f );
				// A null or empty result heals no one, and later ticks simply wait for the
				// animation to end.
				if( enemies != null && enemies.Length > 0 )
				{
					// Keeps the lowest current-to-max health ratio; ties keep the earlier entry.
					CombatActor lowestRatio = null;
					for( int i = 0; i < enemies.Length; ++i )
					{
						if( i == 0 )
						{
							lowestRatio = enemies[i];
						}
						else
						{
							// The float casts avoid integer division, which would turn 30/50 into
							// 0. For example, 40/100 = 0.4 beats 30/50 = 0.6, so the first actor
							// is kept.
							lowestRatio = ( (float)enemies[i].GetCurrentHealth() / enemies[i].Stats.MaxHealth < (float)lowestRatio.GetCurrentHealth() / lowestRatio.Stats.MaxHealth ) ? enemies[i] : lowestRatio;
						}
					}

					// The lowest ratio is at full health only when every actor in range is full,
					// so nothing is healed and the ability ends at once.
					if( lowestRatio.GetCurrentHealth() < lowestRatio.Stats.MaxHealth )
					{
						OnAllyHit( lowestRatio );
						Object healSound = ResourceManager.GetResource( "Sounds/Desert/desert_magic_sfx_heal_01" );
						AudioManager.GetInstance().PlaySound( ActorManager.Player.transform, (AudioClip)healSound, 2.0f, 1.0f, 0.0f );
					}
					else
					{
						_isFinished = true;
					}
				}
			}
			else if( _owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying( _animationName ) )
			{
				_isFinished = true;
			}
		}
		else { _currentTriggerDelay -= deltaTime; }
	}

	protected void OnAllyHit( CombatActor actor )
	{
		if( actor != null )
		{
			// Calc
			bool isCriticalHit = false;
			// The heal amount comes from the same calculation that attacks use for damage, and the
			// critical flag is passed on to ReceiveHealing.
			int healAmount = CalculateDamage( out isCriticalHit );

			// Apply
			actor.ReceiveHealing( _owner, healAmount, isCriticalHit );

			// Play Particle on target
			ParticleManager.GetInstance().SpawnParticle( _impactParticleReference, actor.transform.position, Quaternion.identity, true, actor.transform, true );

			// Tell owner attack has occured
			_owner.OnTargetHit();
		}
	}
}
