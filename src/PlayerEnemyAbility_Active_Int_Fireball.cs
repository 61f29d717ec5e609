/*
 * Casts a homing fireball. OnActivate picks the stance's cast clip, restarts or cross-fades it and
 * sets the trigger delay, and ActiveTick launches the projectile once when the delay runs out. On
 * contact the projectile calls OnTriggerCollision, which damages any CombatActor it hits and
 * spawns the explosion. The ability finishes when the clip is 90% through or stopped.
 */
using UnityEngine;
using AI;

/// <summary>
/// This ability launches a homing fireball that explodes when it hits something.
/// </summary>
public class PlayerEnemyAbility_Active_Int_Fireball : PlayerEnemyAbility_Active_Primary
{
	/// <summary>
	/// Never read or written.
	/// </summary>
	private float lastActivateTime;

	public PlayerEnemyAbility_Active_Int_Fireball(PlayerEnemy owner)
    {
		_abilityStat = AbilStat.INTELLIGENCE;
		_damageType = DmgType.MAGICAL;

		_owner = owner;
		_name = Localization.instance.Get("fireball_name");
		_key = "Fireball";
		_iconName = "pylon_GUI_icon_Fireball_circle";
		_animationName = "DW_Cast";
		_triggerDelay = 0.5f;
		_cooldown = 0.0f;
		_wpnDmgMod = 0.6f;
		_energyCost = 0;
		_mvmtSpdMod = 0.0f;
		_atkSpdCoeff = 2.0f;
		_triggerParticleReference = "Particles/Jane_Fireball";
		_impactParticleReference = "Particles/Explosion";
    }

	public override float DesiredRange { get { return 12.0f; } }
	public override float MaxRange { get { return 25.0f; } }

	public override void OnActivate()
	{
		base.OnActivate();

		// If no stance check matches, the clip name from the constructor or the previous cast is
		// kept.
		if(_owner.PlayerEnemyStats.IsDualWielding)
		{
			_animationName = "DW_Cast";
		}
		else if(_owner.PlayerEnemyStats.IsUsingSwordAndShield)
		{
			_animationName = "1H_Cast";
		}
		else if(_owner.PlayerEnemyStats.IsUsingTwoHander)
		{
			_animationName = "2H_Cast";
		}

		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
		// A clip still playing from the previous cast is rewound rather than cross-faded, so quick
		// repeat casts restart the animation.
		if(_owner.AnimationComponent.IsPlaying(_animationName))
		{
			_owner.AnimationComponent[_animationName].time = 0.0f;
		}
		else
		{
			_owner.AnimationComponent.CrossFade(_animationName, 0.2f);
		}

		AudioManager.GetInstance().PlaySound(_owner.transform, ResourceManager.GetResource("Sounds/Jane/Int Abilities/Jane_Ability_sfx_fireball_01") as AudioClip, 1.0f, 1.0f, 0.0f);

		// Scaled by AbilitySpeed: with the 0.5-second base and a speed of 2, the launch comes 0.25
		// seconds after activation.
		_currentTriggerDelay = _triggerDelay / AbilitySpeed;
		_isFinished = false;
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();

		// Cleared so the next activation launches a new fireball.
		_triggered = false;
	}

	public override void ActiveTick(float deltaTime)
	{
		if(_currentTriggerDelay <= 0.0f)
		{
			if(!_triggered)
			{
				_triggered = true;
				// Launched once per activation from 2 units ahead of the owner's chest along its
				// facing. It homes on _owner.Target on the enemy attack layer, with
				// OnTriggerCollision as the hit callback.
				ProjectileManager.LaunchHomingProjectile(_owner.Target, 1.0f, _owner.chest.position + _owner.transform.forward * 2.0f, Quaternion.LookRotation(_owner.transform.forward), _triggerParticleReference, _owner.transform.forward, 24.0f, new DelegateBank.Void_GameObject(OnTriggerCollision), false, Constants.ENEMY_ATTACK_LAYER);
			}
			else if(_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying(_animationName))
			{
				// Rewinds and stops the clip so the next cast starts from its first frame.
				_owner.AnimationComponent[_animationName].time = 0.0f;
				_owner.AnimationComponent.Stop(_animationName);
				_isFinished = true;
			}
		}
		else
		{
			_currentTriggerDelay -= deltaTime;
		}
	}

	protected void OnTriggerCollision(GameObject obj)
    {
        // Objects without a CombatActor get no damage and no explosion.
        if (obj.GetComponent<CombatActor>())
        {
            OnEnemyHit(obj.GetComponent<CombatActor>());
        }
    }

    /// <summary>
    /// Applies the fireball's damage to the hit actor and spawns the impact explosion.
    /// </summary>
    /// <param name="actor">Actor that got hit.</param>
    protected void OnEnemyHit(CombatActor actor)
    {
        bool isCrit = false;
        int calculatedDamage = CalculateDamage(out isCrit);

        if (actor.WillTakeDamage(_owner, calculatedDamage, true, true))
        {
            _owner.OnDamageInflicted(actor, this, ref calculatedDamage, isCrit, 1.0f);
            // The explosion is spawned at the hit actor's chest position.
            ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true, null, true);
        }
    }
}
