using UnityEngine;

/// <summary>
/// Limits player movement to a single point, and requires the player to flee a small area to release themself.
/// </summary>
public class EnemyAbility_Desert_Boss_Web : EnemyAbility_Active
{
	public EnemyAbility_Desert_Boss_Web( Enemy owner )
	{
		_abilityStat = AbilStat.INTELLIGENCE;
		_damageType = DmgType.NONE;
		_owner = owner;
		_name = "Web Attack";
		_animationName = "Web";
		// Delay given as 17 animation frames at 60 frames per second, about 0.283 seconds; unlike
		// the melee abilities it is not scaled by speed.
		_triggerDelay = 17.0f / 60.0f;
		_cooldown = 6.5f;
		_wpnDmgMod = 1.2f;
		_atkSpdCoeff = 1.0f;
		_triggerParticleReference = "Particles/Web_Ball";
		_impactParticleReference = "Particles/Web_Mesh";
	}

	public override void OnActivate()
	{
		_isFinished = false;

		// The animation speed is not set here, so the fixed trigger delay lines up only at normal
		// playback speed.
		_owner.AnimationComponent.CrossFade( _animationName, 0.2f );

		_currentTriggerDelay = _triggerDelay;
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
				// Spit at players predicted destination (up to 4 units in front of player, scaled by speed)
				if( _owner.GetTarget() != null )
					Spit( _owner.GetTarget().transform.position + _owner.GetTarget().transform.forward * AI.FuzzyLogic.Defuzzify( AI.FuzzyLogic.IsItMax( _owner.GetTarget().Speed, 0.0f, ( Constants.playerRunSpeed * ( _owner.GetTarget().Stats.MovementSpeed / 100.0f ) ), true ), 0.0f, 4.0f ) );

				_triggered = true;
			}
			else if( !_owner.AnimationComponent.IsPlaying( _animationName ) )
			{
				_isFinished = true;
				return;
			}
		}
		else { _currentTriggerDelay -= deltaTime; }
	}

	private void Spit( Vector3 pos )
	{
		// Flatten to the target height
		Vector3 lp = _owner.head.position;
		lp.y = pos.y;

		float spiderHeadHeight = _owner.head.position.y;

		// The arc starts at the head height; the flattened point lp is not passed on.
		ProjectileManager.LaunchTargetProjectile_Arcing( _triggerParticleReference, _owner.head.position, Quaternion.identity, pos, 25.0f, spiderHeadHeight, null, OnSpitLand, false );

		// Play sound
		Object resource = ResourceManager.GetResource( "Sounds/Desert/desert_boss_sfx_webSpit" );
		AudioManager.GetInstance().PlaySound( ActorManager.Player.transform, (AudioClip)resource, 1.0f, 1.0f, 0.0f );
	}

	protected void OnSpitLand( Vector3 worldPos )
	{
		// Play impact sound
		Object resource = ResourceManager.GetResource( "Sounds/Desert/desert_boss_sfx_webImpact" );
		AudioManager.GetInstance().PlaySound( ActorManager.Player.transform, (AudioClip)resource, 1.0f, 1.0f, 0.0f );

		// Check for player
		if( Vector3.Distance( worldPos, ActorManager.Player.transform.position ) <= 3.0f )
		{
			// Apply debuff
			StatusEffectManager.GetInstance().AddDebuff( ActorManager.Player, Debuff.DebuffType.ROOT, _impactParticleReference, null );
		}
	}
}
