/*
 * Runs the boss's spinning attack. On activation it picks a spin time of 2 to 6 seconds and
 * freezes the owner's own rotation and movement. Each ActiveTick then turns the owner about its Y
 * axis, with a speed that ramps up over the first tick interval, and pushes it along a heading
 * taken from its current facing every 0.3 to 0.7 seconds. After the short trigger delay, a sphere
 * trigger parented to the owner is registered with AoEManager under this instance's id, together
 * with OnDotHit and the 0.2 s tick interval, while AoEEnter and AoEExit keep its victim list
 * current. Each hit heals the owner for a quarter of the damage dealt.
 */
using UnityEngine;
using AI;

public class EnemyAbility_Arctic_Boss_Whirlwind : EnemyAbility_Active
{
    const float _healPercentage = 0.25f;
    const float _maxRotateSpeed = 1500.0f;
    const float _aoeDiameter = 10f;
    const float _tickInterval = 0.2f;

    /// <summary>
    /// Shared by every instance. Each constructor takes the current value for its AoE id and then
    /// increments it, so the first whirlwind uses "arctic_boss_whirlwind_0" and the second
    /// "arctic_boss_whirlwind_1", which keeps their AoEManager entries apart.
    /// </summary>
    static int _instanceNum = 0;
    string _aoeId;

    ReuseableParticle _particle;

    /* Whirlwind Values */
    float _originalSpinTime;
    /// <summary>
    /// Counts down from _originalSpinTime on every tick; once it is at or below zero, the ability
    /// is marked finished.
    /// </summary>
    float _spinTime;
    /// <summary>
    /// Starts at _tickInterval and counts down; FuzzyLogic turns what is left into the ramp that
    /// sets _rotateSpeed between 0 and _maxRotateSpeed.
    /// </summary>
    float _spinUpTime;

    /// <summary>
    /// Seconds left until _direction is taken again from the owner's facing.
    /// </summary>
    float _dirTime;
    Vector3 _direction;

    float _rotateSpeed;

    public EnemyAbility_Arctic_Boss_Whirlwind (Enemy owner)
    {
        _owner = owner;
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;

        _name = "Whirlwind";
        _description = "Whirlwinds randomly around the battlefield, healing himself for 25% of the damage he deals while whirlwinding.";

        _triggerDelay = .1f;
        _cooldown = 4f;
        _wpnDmgMod = .6f;
        _animationName = "Whirlwind";
        _atkSpdCoeff = 1f;

        _triggerParticleReference = "Particles/Arctic_Boss_Whirlwind";
        _impactParticleReference = null;

        _aoeId = "arctic_boss_whirlwind_" + _instanceNum;
        ++_instanceNum;
    }

    public override void   OnActivate ()
    {
        base.OnActivate();

        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
        _owner.AnimationComponent.CrossFade(_animationName, ANIMATION_CROSSFADE_TIME);
        // Both the clip speed and the trigger delay scale with AbilitySpeed. For example, at
        // AbilitySpeed 2 the clip plays twice as fast and the collider appears after 0.1 / 2 =
        // 0.05 s.
        _currentTriggerDelay = _triggerDelay / AbilitySpeed;

        /* Activate Trail Renderers */
        ((MeleeEnemy_Arctic_Boss)_owner).trailRenderer_leftHand.SetActive(true);
        ((MeleeEnemy_Arctic_Boss)_owner).trailRenderer_rightHand.SetActive(true);

        /* Whirlwind Stuff */
        _originalSpinTime = Random.Range(2f, 6f);
        // The spin timer starts now, not when the trigger fires, so the trigger delay counts as
        // part of the spin.
        _spinTime = _originalSpinTime;
        _spinUpTime = _tickInterval;

        _dirTime = Random.Range(.3f, .7f);
        _direction = _owner.transform.forward;

        // Rotation and movement stay frozen until OnDeactivate; during that time ActiveTick turns
        // and moves the owner itself through SetRotation and MoveNavAgent.
        _owner.FreezeRotation(true);
        _owner.FreezeMovement(true);

        _isFinished = false;
    }
    public override void    OnDeactivate ()
    {
        base.OnDeactivate();

        // Cleared so the next activation spawns the collider and particle again.
        _triggered = false;
        _owner.FreezeRotation(false);
        _owner.FreezeMovement(false);
        _owner.AnimationComponent.Stop(_animationName);

        /* Deactivate Trail Renderers */
        ((MeleeEnemy_Arctic_Boss)_owner).trailRenderer_leftHand.SetActive(false);
        ((MeleeEnemy_Arctic_Boss)_owner).trailRenderer_rightHand.SetActive(false);

        // _particle is only set once the trigger has fired. Stopping it and dropping the reference
        // keeps a later deactivation from stopping it a second time.
        if(_particle)
        {
            _particle.Stop();
            _particle = null;
        }
    }

    public override void    ActiveTick   (float deltaTime)
    {
        if (_isFinished) { return; }

        if(_currentTriggerDelay <= 0f)
        {
            // _triggered limits the collider and particle to one spawn per activation.
            if(!_triggered)
            {
                _triggered = true;
                CreateCollider();
                _particle = ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.transform.position, Quaternion.identity, true, _owner.transform, true).GetComponent<ReuseableParticle>();
            }
        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }

        if(_spinTime <= 0f)
        {
            _isFinished = true;
        }
        else
        {
            /* Whirlwind Stuff */
            _spinTime -= deltaTime;

            // The ramp timer stops at or just below zero instead of running further negative.
            if (_spinUpTime > 0f) { _spinUpTime -= deltaTime; }

            float spinUpFuzzy = FuzzyLogic.IsItMin(_spinUpTime, 0f, _tickInterval);

            _rotateSpeed = FuzzyLogic.Defuzzify(spinUpFuzzy, 0f, _maxRotateSpeed);

            Vector3 currentRotation = _owner.transform.rotation.eulerAngles;
            // Yaw grows by speed × deltaTime; for example, at full speed a 0.02 s frame adds 1500
            // × 0.02 = 30 degrees.
            currentRotation.y += _rotateSpeed * deltaTime;

            _owner.SetRotation(Quaternion.Euler(currentRotation));

            // Because the owner is spinning, its forward at re-sample time is a fresh, effectively
            // arbitrary heading, which produces the wandering path.
            if(_dirTime <= 0f)
            {
                _direction = _owner.transform.forward;
                _dirTime = Random.Range(.3f, .7f);
            }
            else
            {
                _dirTime -= deltaTime;
            }

            // Step length is the default speed scaled by the stat as a percentage. For example, a
            // default of 5, MovementSpeed 120 and deltaTime 0.02 give 5 × 1.2 × 0.02 = 0.12 units.
            _owner.MoveNavAgent(_direction * _owner.DefaultMovementSpeed * (_owner.Stats.MovementSpeed / 100f) * deltaTime);
        }
    }

    void    CreateCollider ()
    {
        /* Create AoE Trigger */
        GameObject trigger = Object.Instantiate(_sphereTrigger, _owner.transform.position, Quaternion.identity) as GameObject;
        // Parented so the AoE follows the owner as it wanders.
        trigger.transform.parent = _owner.transform;
        // The trigger's lifetime is the spin time left at the moment it is created, so it ends
        // together with the spin.
        trigger.GetComponent<AbilityTrigger>().Activate(
            AoEEnter,
            null,
            AoEExit,
            new Vector3 (_aoeDiameter, _aoeDiameter, _aoeDiameter),
            new Vector3 (_aoeDiameter, _aoeDiameter, _aoeDiameter),
            _spinTime,
            Constants.ENEMY_ATTACK_LAYER
        );

        AoEManager.GetInstance().AddAoE(_aoeId, OnDotHit, _tickInterval, true);
        AoEManager.GetInstance().AddColliderToAoE(_aoeId, trigger);
    }

    protected void OnDotHit (CombatActor actor)
    {
        bool isCrit = false;
        int dmg = CalculateDamage(out isCrit);

        if(actor.WillTakeDamage(_owner, dmg, true, true))
        {
            int thp_dmg = actor.TakeDamage(_owner, dmg, _damageType, isCrit);

            // Heals for a quarter of what TakeDamage returned, rounded; for example, 37 → 9.25 →
            // 9. The crit flag is passed through.
            _owner.ReceiveHealing(_owner, Mathf.RoundToInt(thp_dmg * _healPercentage), isCrit);
            ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true, actor.chest, true);
        }
    }

    protected void AoEEnter (GameObject obj)
    {
        // Only objects that carry a CombatActor are added as victims; others are ignored.
        if(obj == null) { return; }

        CombatActor victim = obj.GetComponent<CombatActor>();
        if(victim)
        {
            AoEManager.GetInstance().AddVictimToAoE(_aoeId, victim, true);
        }
    }
    protected void AoEExit (GameObject obj)
    {
        // Mirrors AoEEnter: only a CombatActor is removed from this instance's AoE.
        if(obj == null) { return; }

        CombatActor victim = obj.GetComponent<CombatActor>();
        if(victim)
        {
            AoEManager.GetInstance().RemoveVictimFromAoE(_aoeId, victim);
        }
    }
}
