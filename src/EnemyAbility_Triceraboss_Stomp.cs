/*
 * Performs a ground slam that shakes the camera and spawns a short-lived sphere trigger ahead of
 * the owner. Every actor the trigger reports is resolved through OnEnemyHit instead of a direct
 * range test. Animation speed is set on Equip and again on each activation, and the cooldown and
 * trigger delay scale with AbilitySpeed. Each actor hit gets its own damage roll, a blood particle
 * and a chance of a stun.
 */
using UnityEngine;

public class EnemyAbility_Triceraboss_Stomp : EnemyAbility_Active
{
	public EnemyAbility_Triceraboss_Stomp(Enemy owner) : base()
	{
		this._owner = owner;
		this._abilityStat = AbilStat.STRENGTH;
		this._damageType = DmgType.PHYSICAL;
		this._name = "Ground Slam";
		this._description = "Basic melee strike.";
		this._triggerDelay = 0.3333333f;
		this._cooldown = 3.0f;
		this._wpnDmgMod = 1.3f;
		this._animationName = "GroundSlam";
		this._atkSpdCoeff = 1f;
	    this._triggerParticleReference = "Particles/Global_Alpha_GroundSlam";
	    this._impactParticleReference = null;
	}



	public override void Equip()
	{
		base.Equip();
		// OnActivate sets this again, so the speed in effect at each activation is the one that
		// applies.
		_owner.AnimationComponent[_animationName].speed = AbilitySpeed;
	}
	public override void OnActivate()
	{
		base.OnActivate();

		_cooldown = 3.0f / AbilitySpeed;
        
        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
        if (_owner.AnimationComponent.IsPlaying(_animationName))
        {
            //Reset it if already playing
            _owner.AnimationComponent[_animationName].time = 0f;
        }
        else
        {
            _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        }
	    _currentTriggerDelay = _triggerDelay / AbilitySpeed;
		_isFinished = false;
	}
	public override void OnDeactivate()
	{
		base.OnDeactivate();
		_triggered = false;
	}

	public override void ActiveTick(float deltaTime)
	{
		if (_isFinished) { return; }

		if (_currentTriggerDelay <= 0)
        {
            if (!_triggered)
            {
                _triggered = true;
                // The shake comes before the target check, so it happens even when there is no
                // target. The trigger, particle and sound do not.
                CameraManager.GetInstance().ShakeCamera(4, 0.25f, 0.1f);

                if (_owner.GetTarget() == null) { return; } //Check to see that target still exists for sanity.

                // The trigger sits 4 units ahead of the owner and is parented to it, so it moves
                // with the owner while active.
                Vector3 triggerPos = _owner.transform.position + _owner.transform.forward * 4;
                GameObject trigger = (GameObject)Object.Instantiate(_sphereTrigger, triggerPos, Quaternion.identity);
                trigger.transform.parent = _owner.transform;
                // The last argument scales with AbilitySpeed: it is 0.2 at speed 1 and 0.1 at
                // speed 2.
                trigger.GetComponent<AbilityTrigger>().Activate(OnEnemyHit, null, null, new Vector3(10f, 10f, 10f), new Vector3(10f, 10f, 10f), 0.2f / AbilitySpeed);

                ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, triggerPos, Quaternion.identity);
                AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jungle/Alpha/jungle_alpha_sfx_groundSmash_01"));
            }
            else
            {
                if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying(_animationName)) { _isFinished = true; }
			}
		}
		else
		{
			_currentTriggerDelay -= deltaTime;
		}
	}

    protected void OnEnemyHit(GameObject obj)
    {
		if (obj == null) { return; }

        CombatActor actor = obj.GetComponent<CombatActor>();
        if (actor != null)
        {
			bool isCrit;
			// Damage is rolled per actor, so two actors inside the sphere get separate damage and
			// crit results.
			int dmg = CalculateDamage(out isCrit);

			if (actor.WillTakeDamage(_owner, dmg, true, true))
			{
				actor.TakeDamage(_owner, dmg, _damageType, isCrit);

				ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);

				_owner.OnTargetHit();

				//Stun debuff
				if (SoldaTia.RollForSuccess(0.5f))
				{
					// The stun roll happens only after an accepted hit, so refused hits never
					// stun.
					StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.STUN, 2f);
				}
			}
        }
    }
}
