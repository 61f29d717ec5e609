using UnityEngine;

/// <summary>
/// Channels two beams from the hands for up to 4 seconds; only the main-hand beam carries the
/// damage area.
/// </summary>
public class EnemyAbility_Desert_Magic_Laser : EnemyAbility_Active
{
	private const int numLinePoints = 15;
	public const float _maxDistance = 10.0f;
	private const float _channelTime = 4.0f;

	/// <summary>
	/// Shared across instances so each laser gets its own area id, e.g. the first is
	/// desertMagic_beam_0, the next desertMagic_beam_1.
	/// </summary>
	private static int _instanceNum;
	private float _currentChannelTime;
	/// <summary>
	/// Range is 0.05 to 0.3, set each tick from the main beam length in ActiveTick.
	/// </summary>
	private float _laserJitter = 0.3f; // Random offset of the laser points
	private string _aoeId;
	private bool _addedPlayer;

	private GameObject _mainLaserBegin;
	private GameObject _offLaserBegin;

	private LineRenderer _mainLaser;
	private LineRenderer _offLaser;
	private ParticleSystem _laserEnd; // Confusing because it looks like a beginning

	private Vector3[] _laserPoints;
	private Vector3 _laserHitLocation;

	private Object _laserBeginEffect { get { return ResourceManager.GetResource( "Particles/LaserBeginEffect" ); } }

	private Vector3 MainLaserDirection
	{
		get { return Vector3.Normalize( _laserHitLocation - _owner.mainHand.position ); }
	}

	private Vector3 OffLaserDirection
	{
		get { return Vector3.Normalize( _laserHitLocation - _owner.offHand.position ); }
	}

	/// <summary>
	/// Both branches compute the same thing. When facing within about 18 degrees (dot of at least
	/// 0.95) it aims at the target center; otherwise it aims forward, tilted down by the
	/// head-to-target height gap over 10 units.
	/// </summary>
	private Vector3 OwnerLookDir
	{
		get
		{
			// Aim straight at the target when facing it closely
			if( _owner.difficulty == Enemy.EnemyDifficulty.Normal )
			{
				if( _owner.TargetDotProduct >= 0.95f )
					return Vector3.Normalize( _owner.GetTarget().characterCenter.position - _owner.head.position );

				Vector3 lookTarget = _owner.head.position + _owner.transform.forward * _maxDistance;
				lookTarget.y -= Mathf.Abs( _owner.head.position.y - _owner.GetTarget().characterCenter.position.y );

				return Vector3.Normalize( lookTarget - _owner.head.position );
			}
				
			if( _owner.TargetDotProduct >= 0.95f )
				return Vector3.Normalize( _owner.GetTarget().characterCenter.position - _owner.head.position );

			Vector3 lt = _owner.head.position + _owner.transform.forward * _maxDistance;
			lt.y -= Mathf.Abs( _owner.head.position.y - _owner.GetTarget().characterCenter.position.y );

			return Vector3.Normalize( lt - _owner.head.position );
		}
	}

	public EnemyAbility_Desert_Magic_Laser( Enemy owner )
	{
		_owner = owner;
		_abilityStat = AbilStat.INTELLIGENCE;
		_damageType = DmgType.MAGICAL;
		_name = "Laser Beam";
		_description = "Basic ranged beam attack.";
		_triggerDelay = 0.2f;
		_cooldown = 0.0f;
		_wpnDmgMod = 1.0f;
		_animationName = null;
		_atkSpdCoeff = 1.0f;

		_triggerParticleReference = "Particles/Laser";
		_impactParticleReference = "Particles/LaserEndEffect";

		// Id must be unique per instance, since two casters with the same id would share one area.
		_aoeId = "desertMagic_beam_" + _instanceNum;
		++_instanceNum;
	}

	public override void Equip()
	{
		base.Equip();
		// One buffer of 15 points, reused for both beams within each loop step.
		_laserPoints = new Vector3[numLinePoints];
	}

	public override void Unequip()
	{
		base.Unequip();
		_laserPoints = null;
	}

	public override void OnActivate()
	{
		base.OnActivate();

		// Play animation
		_owner.AnimationComponent.CrossFade( "ChannelEnter", 0.2f );
		_owner.AnimationComponent.CrossFadeQueued( "ChannelLoop", 0.2f );

		// Set trigger counter
		_currentTriggerDelay = _triggerDelay;
		// Channel timing starts only after the trigger delay ends, so the whole cast is about 4.2
		// seconds.
		_currentChannelTime = _channelTime;
		_isFinished = false;
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();
		_triggered = false;

		_owner.AnimationComponent.CrossFade( "ChannelExit", 0.2f );

		// Remove player from aoe if still added
		if( _addedPlayer )
		{
			AoEManager.GetInstance().RemoveVictimFromAoE( _aoeId, ActorManager.Player );
			_addedPlayer = false;
		}

		// The loop is stopped by clip name, which must match the looping sound started in
		// ActiveTick.
		AudioManager.GetInstance().StopSound_Looping( "desert_magic_sfx_electric_01" );

		// Cleanup lasers and effects
		if( _mainLaser )
		{
			GameObject.Destroy( _mainLaser.gameObject );
			_mainLaser = null;
		}

		if( _offLaser )
		{
			GameObject.Destroy( _offLaser.gameObject );
			_offLaser = null;
		}

		if( _mainLaserBegin )
		{
			GameObject.Destroy( _mainLaserBegin );
			_mainLaserBegin = null;
		}

		if( _offLaserBegin )
		{
			GameObject.Destroy( _offLaserBegin );
			_offLaserBegin = null;
		}

		if( _laserEnd )
		{
			GameObject.Destroy( _laserEnd.gameObject );
			_laserEnd = null;
		}
	}

	public override void ActiveTick( float deltaTime )
	{
		// Defensive
		if( _owner == null || _owner.GetTarget() == null )
		{
			_isFinished = true;
			return;
		}

		if( _currentTriggerDelay <= 0.0f )
		{
			if( !_triggered )
			{
				_triggered = true;

				// Init lasers
				_mainLaser = ParticleManager.GetInstance().SpawnParticle( _triggerParticleResource, _owner.mainHand.position, Quaternion.LookRotation( _owner.transform.forward ), null ).GetComponent<LineRenderer>();
				if( _mainLaser )
				{
					// The line points below are world positions, so the renderer must use world
					// space.
					_mainLaser.useWorldSpace = true; // Necessary

					_mainLaserBegin = ParticleManager.GetInstance().SpawnParticle( _laserBeginEffect, _mainLaser.transform.position, Quaternion.LookRotation( _owner.transform.forward ), _mainLaser.transform );

					/* Confusing because it looks like an effect at the beginning of a laser */
					_laserEnd = ParticleManager.GetInstance().SpawnParticle( _impactParticleResource, _mainLaser.transform.position, Quaternion.LookRotation( _owner.transform.forward ), _mainLaser.transform ).GetComponent<ParticleSystem>();
					if( _laserEnd )
					{
						// Set to max distance away from its parent ( the line rendering object )
						_laserEnd.transform.localPosition = new Vector3( 0.0f, 0.0f, 1.0f );

						// Start with emission off, a check in Tick turns it on
						_laserEnd.enableEmission = false;
					}

					// Create Aoe at hit location convex collider, additively sets victims though
					AoEManager.GetInstance().AddAoE( _aoeId, OnEnemyHit, 1.0f, true );
					AoEManager.GetInstance().AddColliderToAoE( _aoeId, _mainLaser.gameObject );
				}

				_offLaser = ParticleManager.GetInstance().SpawnParticle( _triggerParticleResource, _owner.offHand.position, Quaternion.LookRotation( _owner.transform.forward ), null ).GetComponent<LineRenderer>();
				if( _offLaser )
				{
					_offLaser.useWorldSpace = true;
					_offLaserBegin = ParticleManager.GetInstance().SpawnParticle( _laserBeginEffect, _offLaser.transform.position, Quaternion.LookRotation( _owner.transform.forward ), _offLaser.transform );
				}

                AudioManager.GetInstance().PlaySound_Looping( _owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Desert/desert_magic_sfx_electric_01"), 0.5f, 1.0f );
			}
			else if( _currentChannelTime > 0.0f )
			{
				if( _owner.GetTarget().IsDead() )
				{
					// Zeroing the channel time makes the next tick finish the ability.
					_currentChannelTime = 0.0f;
					return;
				}

				_currentChannelTime -= deltaTime;

				// Cast for hit
				RaycastHit hitInfo;
				// The raycast starts at the head, but the miss fallback starts at the chest.
				if( Physics.Raycast( _owner.head.position, OwnerLookDir, out hitInfo, _maxDistance, 1 << Constants.VEGETATION_LAYER | 1 << Constants.PLAYER_LAYER | 1 << Constants.ARCHITECTURE_LAYER ) )
				{
					_laserHitLocation = hitInfo.point;

					// Include player in damage aoe
					if( hitInfo.collider.gameObject.GetComponent<PlayerActor>() != null )
					{
						if( !_addedPlayer )
						{
							AoEManager.GetInstance().AddVictimToAoE( _aoeId, ActorManager.Player, false );
							_addedPlayer = true;
						}
					}
					else
					{
						if( _addedPlayer )
						{
							AoEManager.GetInstance().RemoveVictimFromAoE( _aoeId, ActorManager.Player );
							_addedPlayer = false;
						}
					}

					// End laser at hit location
					if( _laserEnd )
					{
						_laserEnd.transform.position = _laserHitLocation;
						_laserEnd.transform.rotation = Quaternion.LookRotation( _owner.transform.forward );
						_laserEnd.enableEmission = true;
					}
				}
				else
				{
					// Send out to "max distance", after virtually lifting the eyes back to the actual max distance
					_laserHitLocation = _owner.chest.position + OwnerLookDir * _maxDistance;

					// Don't include player though
					if( _addedPlayer )
					{
						AoEManager.GetInstance().RemoveVictimFromAoE( _aoeId, ActorManager.Player );
						_addedPlayer = false;
					}

					if( _laserEnd )
					{
						_laserEnd.enableEmission = false;
					}
				}

				// Update main laser
				if( _mainLaser )
				{
					_mainLaser.transform.position = _owner.mainHand.position + _owner.transform.forward * 0.3f;
					_mainLaser.transform.rotation = Quaternion.LookRotation( MainLaserDirection );

					// Using scale.z as the length because of world space
					_laserJitter = AI.FuzzyLogic.Defuzzify( AI.FuzzyLogic.IsItMax( _mainLaser.transform.localScale.z, 0.0f, _maxDistance, true ), 0.05f, 0.3f );
				}

				// Update off laser
				if( _offLaser )
				{
					_offLaser.transform.position = _owner.offHand.position + _owner.transform.forward * 0.3f;
					_offLaser.transform.rotation = Quaternion.LookRotation( OffLaserDirection );
				}

				// Update line points
				for( int i = 0; i < numLinePoints; ++i )
				{
					if( _mainLaser )
					{
						// The buffer must hold exactly numLinePoints entries, or SetPosition and
						// the array index go out of range.
						if( i == 0 )
						{
							// Set the first point to the spawn position
							_laserPoints[i] = _mainLaser.transform.position;
						}
						else if( i == numLinePoints - 1 )
						{
							// Set the end point to the wall point
							_laserPoints[i] = _laserHitLocation;
						}
						else
						{
							// Initial unmodified point
							_laserPoints[i] = _mainLaser.transform.position + _mainLaser.transform.forward * ( Vector3.Distance( _mainLaser.transform.position, _laserHitLocation ) / numLinePoints * i );

							// Add random jitter
							_laserPoints[i].x += Random.Range( -_laserJitter, _laserJitter );
							_laserPoints[i].y += Random.Range( -_laserJitter, _laserJitter );
						}

						_mainLaser.SetPosition( i, _laserPoints[i] );
					}

					if( _offLaser )
					{
						if( i == 0 )
						{
							// Set the first point to the spawn position
							_laserPoints[i] = _offLaser.transform.position;
						}
						else if( i == numLinePoints - 1 )
						{
							// Set the end point to the wall point
							_laserPoints[i] = _laserHitLocation;
						}
						else
						{
							// Initial unmodified point
							_laserPoints[i] = _offLaser.transform.position + _offLaser.transform.forward * ( Vector3.Distance( _offLaser.transform.position, _laserHitLocation ) / numLinePoints * i );

							// Add random jitter
							_laserPoints[i].x += Random.Range( -_laserJitter, _laserJitter );
							_laserPoints[i].y += Random.Range( -_laserJitter, _laserJitter );
						}

						_offLaser.SetPosition( i, _laserPoints[i] );
					}
				}
			}
			else
			{
				_isFinished = true;
			}
		}
		else { _currentTriggerDelay -= deltaTime; }
	}

	protected void OnEnemyHit( CombatActor actor )
	{
		// Defensive
		if( actor != null && _owner != null )
		{
			// Have to check this before TakeDamage, because it can kill the target
			bool isCriticalHit = false;
			int damageDelt = CalculateDamage( out isCriticalHit );

			// If the target will take threat from the damage done
			if( actor.WillTakeDamage( _owner, damageDelt, true, true ) )
			{
				// Do damage
				actor.TakeDamage( _owner, damageDelt, _damageType, isCriticalHit, false, 0.0f );

				// Notify attack subscribers of damage
				_owner.OnTargetHit();
			}
		}
	}
}
