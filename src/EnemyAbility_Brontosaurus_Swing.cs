/*
 * Runs the owner's basic swing. Activation sets the clip's playback speed, restarts or crossfades
 * the animation, scales the trigger delay and attaches a weapon trail particle. When the delay
 * runs out, ActiveTick applies one range-and-facing hit test and then ends the ability near the
 * end of the clip. OnEnemyHit applies damage and plays blood and contact effects.
 */
using UnityEngine;

public class EnemyAbility_Brontosaurus_Swing : EnemyAbility_Active
{
	public EnemyAbility_Brontosaurus_Swing(Enemy owner) : base()
	{
		this._owner = owner;
		this._abilityStat = AbilStat.STRENGTH;
		this._damageType = DmgType.PHYSICAL;
		this._name = "Attack";
		this._description = "Basic melee strike.";
		this._triggerDelay = 0.45f;
		// OnActivate never rescales this zero cooldown, so the swing can be reused as soon as it
		// finishes.
		this._cooldown = 0f;
		this._wpnDmgMod = 1.5f;
		this._animationName = "Attack";
		this._atkSpdCoeff = 1f;
	    this._triggerParticleReference = "Particles/JungleBoss_WeaponTrail";
	    this._impactParticleReference = null;
	}

    public override void OnActivate()
    {
        base.OnActivate();

        // Playback speed and trigger delay both scale with AbilitySpeed, which keeps the hit in
        // step with the animation. At speed 1.5 the delay is 0.45 / 1.5 = 0.3 seconds.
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

	    // The cast requires the owner to be a MeleeEnemy_Jungle_Boss; any other Enemy throws
	    // InvalidCastException here. The trail is spawned at weaponFront and attached to it.
	    ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, ((MeleeEnemy_Jungle_Boss)_owner).weaponFront.position, Quaternion.identity, true, ((MeleeEnemy_Jungle_Boss)_owner).weaponFront);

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

                if (_owner.GetTarget() == null) { return; } //Check to see that target still exists for sanity.

                float distanceToTarget = _owner.DistanceToTarget;
                // Any target within 3 units is hit. From 3 to 10 units, the target is hit only if
                // it is not behind the owner.
                if (distanceToTarget <= 3f)
                {
					OnEnemyHit(_owner.GetTarget());
                }
				else if (distanceToTarget <= 10f)
				{
					float dot = Vector3.Dot(_owner.transform.forward, _owner.DirectionToTarget);
					if (dot >= 0)
					{
						OnEnemyHit(_owner.GetTarget());
					}
				}
            }
            else
            {
                // Finishing at 90% of normalized time, or once the clip has stopped, lets the next
                // action begin before the swing fully plays out.
                if (_owner.AnimationComponent[_animationName].normalizedTime >= 0.9f || !_owner.AnimationComponent.IsPlaying(_animationName)) { _isFinished = true; }
			}
		}
		else
		{
			_currentTriggerDelay -= deltaTime;
		}
	}

    protected void OnEnemyHit(CombatActor actor)
    {
		if (actor != null)
		{
			bool isCrit;
			int dmg = CalculateDamage(out isCrit);

			if (actor.WillTakeDamage(_owner, dmg, true, true))
			{
				actor.TakeDamage(_owner, dmg, _damageType, isCrit);
				_owner.OnTargetHit();

				// A hit plays two sounds: the weapon contact at the player's transform and a
				// randomly numbered bloody hit sound at the target.
				ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
				AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_weaponContact_01"));

				int rand = NGUITools.RandomRange(1, 2);
			    AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + rand), 1f, Random.Range(0.85f, 1.15f));
			}
        }
    }
}
