/*
 * Runs a short-range bite. Activation sets the animation speed, restarts or crossfades the clip,
 * scales the trigger delay and cooldown by AbilitySpeed, and plays the attack sound. ActiveTick
 * waits out the delay, makes one range-and-facing hit test, and ends once the clip is nearly done
 * or has stopped. A landed bite deals damage and plays a bite particle and a bloody hit sound at
 * the target.
 */
using UnityEngine;

public class EnemyAbility_Meleesaurus_Bite : EnemyAbility_Active
{
	public bool _addedMixingTransform;

	public EnemyAbility_Meleesaurus_Bite(Enemy owner) : base()
	{
		this._owner = owner;
		this._abilityStat = AbilStat.STRENGTH;
		this._damageType = DmgType.PHYSICAL;
		this._name = "Attack";
		this._description = "Basic melee strike.";
		this._triggerDelay = 0.3333333f;
		this._cooldown = 0.5f;
		this._wpnDmgMod = 1.3f;
		this._animationName = "Attack";
		this._atkSpdCoeff = 1f;
		this._triggerParticleReference = null;
	    this._impactParticleReference = "Particles/JungleMelee_Bite";
	}

	public override void OnActivate()
    {
        base.OnActivate();

        // Cooldown and trigger delay both divide by AbilitySpeed. At speed 2 the cooldown is 0.5 /
        // 2 = 0.25 seconds and the delay is about 0.167 seconds.
        _cooldown = 0.5f / AbilitySpeed;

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
	    // The attack sound plays on every activation, whether or not the bite later connects.
	    AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jungle/Melee/jungle_melee_sfx_attack_01"));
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

                // _triggered is already set, so with no target this activation hits nothing and
                // just waits for its animation to end.
                if (_owner.GetTarget() == null) { return; } //Check to see that target still exists for sanity.

                float distanceToTarget = _owner.DistanceToTarget;

                // The bite hits within 1 unit regardless of facing. Up to 6 units, it hits only
                // when the target is not behind the owner.
                if (distanceToTarget <= 1f)
                {
                    OnEnemyHit(_owner.GetTarget());
                }
                else if (distanceToTarget <= 6f)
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

			// The particle, sound and OnTargetHit follow only an accepted hit, so a refused hit
			// produces no effects.
			if (actor.WillTakeDamage(_owner, dmg, true, true))
			{
				actor.TakeDamage(_owner, dmg, _damageType, isCrit);
				_owner.OnTargetHit();
				
				ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity);

				int rand = NGUITools.RandomRange(1, 2);
                AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + rand), 1f, Random.Range(0.85f, 1.15f));
			}
        }
    }
}
