/*
 * Triceraboss melee punch. OnActivate picks the left or right arm at random, adds a trail effect
 * to that hand, and restricts the attack clips to the character center while moving fast. It then
 * plays the clip at attack speed and scales the trigger delay. ActiveTick waits out the delay and
 * makes one hit attempt, then marks the ability finished once the clip stops. OnDeactivate resets
 * the trigger flag and the cooldown.
 */
using UnityEngine;

public class EnemyAbility_Triceraboss_Punch : EnemyAbility_Active {
    /// <summary>
    /// Tracks whether the mixing transforms are currently on the two attack clips, so each add or
    /// remove runs only once per change.
    /// </summary>
    private bool _addedMixingTransform;

    public EnemyAbility_Triceraboss_Punch(Enemy owner) {
        _owner = owner;

        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;

        _name = "Punch";
        _description = "Basic melee strike.";

        // 10/30 seconds (about 0.333) before it is divided by AbilitySpeed.
        _triggerDelay = 10f/30f;
        _cooldown = 0.5f;
        _wpnDmgMod = 1.3f;
        _atkSpdCoeff = 1f;

        _triggerParticleReference = "Particles/Global_Alpha_Trail";
        _impactParticleReference = null;
    }

    //  Functions

    public override void OnActivate() {
        base.OnActivate();

        // The cooldown is recomputed on every activation from the current speed; for example, an
        // attack speed of 1.25 gives 0.4 seconds, which the base OnDeactivate then applies.
        _cooldown = 0.5f / AbilitySpeed;

        // The integer Random.Range excludes its upper bound, so rand is 0 or 1.
        int rand = Random.Range(0, 2);

        if (rand == 0) {
            _animationName = "Attack_Right";
            //Particles
            ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.mainHand.position, Quaternion.identity, true, _owner.mainHand);
        } else if (rand == 1) {
            _animationName = "Attack_Left";
            //Particles
            ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.offHand.position, Quaternion.identity, true, _owner.offHand);
        }

        // Above a nav speed of 5, both attack clips are limited by AddMixingTransform to
        // characterCenter and its children; at lower speeds the limit is removed again.
        if (_owner.NavAgentSpeed > 5f) {
            if (!_addedMixingTransform) {
                _addedMixingTransform = true;
                _owner.AnimationComponent["Attack_Left"].AddMixingTransform(_owner.characterCenter);
                _owner.AnimationComponent["Attack_Right"].AddMixingTransform(_owner.characterCenter);
            }
        } else {
            if (_addedMixingTransform) {
                _addedMixingTransform = false;
                _owner.AnimationComponent["Attack_Left"].RemoveMixingTransform(_owner.characterCenter);
                _owner.AnimationComponent["Attack_Right"].RemoveMixingTransform(_owner.characterCenter);
            }
        }

        // Playback speed follows AbilitySpeed, matching the scaled trigger delay.
        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;

        // A clip that is already playing is rewound to the start instead of cross-faded.
        if (_owner.AnimationComponent.IsPlaying(_animationName)) {
            _owner.AnimationComponent[_animationName].time = 0f;
        } else {
            _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        }

        // For example, 0.333 / 1.25 gives about 0.267 seconds until the hit check.
        _currentTriggerDelay = _triggerDelay/AbilitySpeed;
        _isFinished = false;
    }

    public override void OnDeactivate() {
        base.OnDeactivate();
        // Clearing _triggered lets the next activation attempt a hit again.
        _triggered = false;
    }

    public override void ActiveTick(float deltaTime) {
        if (_isFinished) {
            return;
        }

        if (_currentTriggerDelay <= 0f) {
            if  (!_triggered) {
                // Set before the target check, so a missing target uses up this activation's only
                // hit attempt.
                _triggered = true;

                if (_owner.GetTarget() == null) {
                    return;
                }

                float distanceToTarget = _owner.DistanceToTarget;
                // Within 1 unit the hit always lands. Out to MaxRange it lands only if the dot
                // product is not negative, meaning the target is not behind the owner; the
                // vector's length does not change the sign.
                if (distanceToTarget <= 1f) {
                    OnEnemyHit(_owner.GetTarget());
                } else if (distanceToTarget <= _owner.MaxRange) {
                    float dot = Vector3.Dot(_owner.transform.forward, _owner.DirectionToTarget);
                    if (dot >= 0f) {
                        OnEnemyHit(_owner.GetTarget());
                    }
                }
            } else {
                // After the single attempt, the ability reports finished once the clip stops
                // playing.
                if (!_owner.AnimationComponent.IsPlaying(_animationName)) {
                    _isFinished = true;
                }
            }
        } else {
            _currentTriggerDelay -= deltaTime;
        }
    }

    protected void OnEnemyHit(CombatActor actor) {
        if (actor != null) {
            bool isCrit;
            int damage = CalculateDamage(out isCrit);

            if (actor.WillTakeDamage(_owner, damage)) {
                actor.TakeDamage(_owner, damage, _damageType, isCrit);
                // The owner is notified only when the damage is accepted.
                _owner.OnTargetHit();
                ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
                // The blunt hit sound plays at the player's transform, not at the struck actor's.
                AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bluntHitSound_02"), 1f, 1f, 0f);

                // The index becomes the numeric suffix of the bloody-hit clip path, which plays at
                // the struck actor with a pitch between 0.85 and 1.15.
                int index = NGUITools.RandomRange(1, 2);
                AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + index), 1f, Random.Range(0.85f, 1.15f), 0f);
            }
        }
    }
}
