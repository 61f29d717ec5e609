/*
 * Drives a desert alpha's melee punch with a random left or right hand. OnActivate picks the hand,
 * spawns a trail particle on it and sets how the clip blends while moving. It then starts the
 * animation and plays the punch sound. ActiveTick waits a speed-scaled wind-up, then checks range
 * and facing once to decide whether the target is hit. OnEnemyHit applies the damage, blood and
 * hit sounds.
 */
using UnityEngine;
public class EnemyAbility_Desert_Alpha_Punch : EnemyAbility_Active
{
    // -------------------- DEFINITIONS --------------------

    // ---------- PRIVATE ----------
    private bool _addedMixingTransform;
    // -------------------- METHODS --------------------
    // ---------- CREATION METHODS ----------
    public EnemyAbility_Desert_Alpha_Punch(Enemy owner)
    {
		//------- LOAD REFERNCES ---------
		_owner = owner;


        // ------- STATS ------
        _abilityStat = AbilStat.STRENGTH;
		_damageType = DmgType.PHYSICAL;
		_name = "Punch";
		_description = "Basic melee strike.";
		_triggerDelay = 10f/30f;
		_cooldown = 0.5f;
        _wpnDmgMod = 1.3f;

        _atkSpdCoeff = 1f;

        // ------ VISUALS & AUDIO -----
        _triggerParticleReference = "Particles/Global_Alpha_Trail";
		_impactParticleReference = null;
    }


	// ---------- CONTROL METHODS ----------
	public override void OnActivate()
	{

        base.OnActivate();

		// Cooldown shrinks with speed: AbilitySpeed 2 gives 0.5 / 2 = 0.25 s.
		_cooldown = 0.5f / AbilitySpeed;
        // A 50% roll picks the right hand; the trail particle is parented to the striking hand so
        // it follows the swing.
        if (SoldaTia.RollForSuccess(0.5f))
        {
            _animationName = "Attack_Right";
            ParticleManager.GetInstance().SpawnParticle(this._triggerParticleReference, _owner.mainHand.position, Quaternion.identity, true, _owner.mainHand);
        }
        else
        {
            _animationName = "Attack_Left";
            ParticleManager.GetInstance().SpawnParticle(this._triggerParticleReference, _owner.offHand.position, Quaternion.identity, true, _owner.offHand);
        }
        // Above nav speed 5, Unity's AddMixingTransform limits both attack clips to
        // characterCenter and its children, so other animations keep driving the rest of the body.
        if (_owner.NavAgentSpeed > 5)
        {
            if (!_addedMixingTransform)
            {
                _addedMixingTransform = true;
                _owner.AnimationComponent["Attack_Left"].AddMixingTransform(_owner.characterCenter);
                _owner.AnimationComponent["Attack_Right"].AddMixingTransform(_owner.characterCenter);
            }
        }
        else
        {
            // _addedMixingTransform keeps adds and removes paired, so the transform is never added
            // twice or removed when absent.
            if (_addedMixingTransform)
            {
                _addedMixingTransform = false;
                _owner.AnimationComponent["Attack_Left"].RemoveMixingTransform(_owner.characterCenter);
                _owner.AnimationComponent["Attack_Right"].RemoveMixingTransform(_owner.characterCenter);
            }
        }

        // Speed is set after _animationName is chosen, so it applies to whichever side was picked.
        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;

        // An already-playing clip is rewound instead of cross-faded, so back-to-back punches on
        // the same side restart cleanly.
        if(_owner.AnimationComponent.IsPlaying(_animationName))
			_owner.AnimationComponent[_animationName].time = 0;
		else
        	_owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME, PlayMode.StopAll);
        // Wind-up example: 10/30 ≈ 0.33 s, so AbilitySpeed 2 gives about 0.17 s.
        _currentTriggerDelay = _triggerDelay / AbilitySpeed;
        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, ResourceManager.GetResource("Sounds/Cave/Alpha/cave_alpha_sfx_punch") as AudioClip);
        _isFinished = false;
    }

	public override void OnDeactivate()
	{
		base.OnDeactivate();
		_triggered = false;
	}

    // ---------- TICK METHODS ----------
    public override void ActiveTick(float deltaTime)
    {
        if (_isFinished)
            return;

        if (_currentTriggerDelay <= 0)
        {
            if (!_triggered) // this is the first update after we hit the trigger delay
            {
                _triggered = true;

                // check to see if hit
                if (_owner.GetTarget() == null)
                {
                    return;
                }
                // distnace check
                float dist = _owner.DistanceToTarget;
                // Within 1 unit the punch always lands, whatever way the enemy faces.
                if (dist <= 1f)
                {
                    OnEnemyHit(_owner.GetTarget());
                }
                else if (dist <= _owner.MaxRange)
                {
                    // angle check
                    float angle = Vector3.Dot(_owner.transform.forward, _owner.DirectionToTarget);
                    // The dot product is non-negative when the target is within 90 degrees of
                    // forward, so out to MaxRange only targets in front get hit.
                    if (angle >= 0)
                    {
                        OnEnemyHit(_owner.GetTarget());

                    }
                }
            }
            else // this is every update after we've triggered the attack
            {
                // have we finished the animation?
                if (!_owner.AnimationComponent.IsPlaying(this._animationName))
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

    protected void OnEnemyHit(CombatActor actor)
    {
        if (actor != null)
        {
            bool wasCritical = false;
            int dmgAmount = CalculateDamage(out wasCritical);

            if (actor.WillTakeDamage(_owner, dmgAmount, true, true))
            {
                actor.TakeDamage(_owner, dmgAmount, _damageType, wasCritical);
                ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
                _owner.OnTargetHit();
                AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, ResourceManager.GetResource("Sounds/Global/all_action_sfx_bluntHitSound_02") as AudioClip);
                // Picks which of the numbered bloody-hit clips to play; for example, 2 gives
                // ..._bloodyHitSound_02.
                int mod = NGUITools.RandomRange(1, 2);
                AudioManager.GetInstance().PlaySound(actor.transform, ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + mod) as AudioClip, 1, Random.Range(0.85f, 1.15f));
            }
        }
    }
}
