/*
 * Runs a channelled dagger barrage for an AI-controlled enemy. OnActivate starts the animation,
 * the looping sound and the timers, and it turns off energy regeneration. Each ActiveTick then
 * drains energy by frame time, throws a dagger on the throw timer and tries to hit the current
 * target every half second. The thrown daggers get no hit callback, so all damage and slowing come
 * from HitEnemies. The channel ends when a payment fails or, after a half-second grace, when the
 * target is out of range. OnDeactivate then restores regeneration, returns to idle and stops the
 * loop.
 */
using UnityEngine;
using AI;

public class PlayerEnemyAbility_Active_Dex_Flurry : PlayerEnemyAbility_Active
{
    public PlayerEnemyAbility_Active_Dex_Flurry(PlayerEnemy owner)
    {
        _abilityStat = BaseAbility.AbilStat.DEXTERITY;
        _damageType = BaseAbility.DmgType.PHYSICAL;
        _owner = owner;
        _name = Localization.instance.Get("flurry_name");
        _key = "Flurry";
        _iconName = "pylon_GUI_icon_flurry";
        _animationName = "Flurry";
        _cooldown = 0.0f;
        _mvmtSpdMod = 0.0f;
        _atkSpdCoeff = 1.0f;
        _triggerParticleReference = "Particles/Flurry";
        _impactParticleReference = null;
        // Starting side for thrown daggers; ThrowDagger flips the sign after each throw, so
        // daggers alternate right and left.
        _posOrNeg = 1;
        // Front-cone limit used for dagger spread and for the hit test; with unit vectors a dot of
        // 0.5 means 60 degrees either side of forward.
        _minConeDot = 0.5f;
    }

    const float SLOW_DURATION = 5.0f;
    const float MOVEMENT_SPEED_REDUCTION = 80.0f;
    const float DAGGER_SPEED = 24.0f;

    /// <summary>
    /// Reach grows with level: levels 0-1 short, 2-3 medium, 4 and up long. It feeds MaxRange,
    /// DesiredRange, dagger travel and the hit check.
    /// </summary>
    private float _hitRange
    {
        get
        {
            if (CurrentLevel >= 4)
            {
                return DISTANCE_LONG;
            }
            else if (CurrentLevel >= 2)
            {
                return DISTANCE_MEDIUM;
            }
            else
            {
                return DISTANCE_SHORT;
            }
        }
    }


    const float _throwInterval = 0.3f;  
    float _currentTickInterval;
    float _currentThrowInterval;
    float _minConeDot;
    int _posOrNeg;

    public override float MaxRange
    {
        get { return _hitRange; }
    }

    public override float DesiredRange
    {
        // Sits 3 units inside the hit reach, which leaves a margin before the range check in
        // ActiveTick ends the channel.
        get { return _hitRange - 3.0f; }
    }

    public override float ShouldBeUsed
    {
        get
        {
            // Scores zero unless one tick can be paid and the target is in range; otherwise
            // FuzzyLogic.IsItMax scores current energy between one tick's cost and max energy.
            if (OwnerHasEnoughEnergy && TargetIsInRange)
                return FuzzyLogic.IsItMax(_owner.GetCurrentEnergy(), _CostPerTick, _owner.PlayerEnemyStats.MaxEnergy, true);
            else
                return 0.0f;
        }
    }

    public override bool CanUseAbility
    {
        get
        {
            // Starting needs only one half-second tick of energy, e.g. level 0 needs 15 * 0.5 =
            // 7.5.
            return _owner.GetCurrentEnergy() >= _CostPerTick;
        }
    }

    private float _CostPerTick
    {
        get
        {
            return GetEnergyCost(CurrentLevel)*_tickInterval;
        }
    }

    private float _tickInterval
    {
        get
        {
            return 0.5f;
        }
    }

    Vector3 _SpawnPos
    {
        get
        {
            return _owner.chest.position + _owner.transform.forward * 0.8f;
        }
    }
    /// <summary>
    /// Damage multiplier for CalculateDamage at levels 0-5; any other level falls back to 1.0.
    /// </summary>
    private float GetDamageAmount(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 1.0f;
            case 1:
                return 1.15f;
            case 2:
                return 1.3f;
            case 3:
                return 1.45f;
            case 4:
                return 1.55f;
            case 5:
                return 1.75f;
            default:
                return 1.0f;
        }
    }
    /// <summary>
    /// Energy per second of channelling, 15 at level 0 down to 10 at level 5; other levels cost 15.
    /// </summary>
    private int GetEnergyCost(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 15;
            case 1:
                return 14;
            case 2:
                return 13;
            case 3:
                return 12;
            case 4:
                return 11;
            case 5:
                return 10;
            default:
                return 15;
        }
    }

    public override void OnActivate()
    {
        _isFinished = false;
        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
        _owner.AnimationComponent.CrossFade(_animationName, 0.2f);
        AudioManager.GetInstance().PlaySound_Looping(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_flurry_01"), 1.0f, 1.0f);
        // A zero throw timer sends the first dagger on the first tick, while the hit timer and the
        // range grace both start at a half second.
        _currentThrowInterval = 0.0f;
        _currentTriggerDelay = _tickInterval;
        _currentTickInterval = _tickInterval;
        // Regeneration stays off for the whole channel until OnDeactivate turns it back on.
        _owner.DisableEnergyRegen(true);
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        _triggered = false;
        _owner.DisableEnergyRegen(false);
        _owner.AnimationComponent.CrossFade(_owner.IdleAnim, 0.2f, PlayMode.StopAll);
        // Stops the loop by clip name, which must match the clip started in OnActivate.
        AudioManager.GetInstance().StopSound_Looping("Jane_Ability_sfx_flurry_01");

    }

    public override void ActiveTick(float deltaTime)
    {
        if (!_isFinished)
        {
            // Cost scales with frame time, so level 0 drains 15 energy per second at any frame
            // rate; a failed payment ends the channel before anything fires.
            if (!_owner.ConsumeEnergy(GetEnergyCost(CurrentLevel)*deltaTime))
            {
                _isFinished = true;
                return;
            }
            if (_currentThrowInterval <= 0.0f)
            {
                // The throw gap shrinks with ability speed, e.g. 0.3 / 1.5 = 0.2 seconds. The
                // timer is reset rather than carrying over leftover time, and it is not counted
                // down on the frame it fires.
                _currentThrowInterval = _throwInterval / AbilitySpeed;
                ThrowDagger();
            }
            else
            {
                _currentThrowInterval -= deltaTime;
            }
            // Hit attempts use the same pattern every 0.5 seconds, regardless of ability speed.
            if (_currentTickInterval <= 0.0f)
            {
                HitEnemies();
                _currentTickInterval = _tickInterval;
            }
            else
            {
                _currentTickInterval -= deltaTime;
            }
            // Both timers start at 0.5 and count down alike, so the hit attempt runs in the same
            // frame the grace ends, before the range check can finish the channel.
            if (_currentTriggerDelay > 0.0f)
            {
                _currentTriggerDelay -= deltaTime;
            }
            else if (!TargetIsInRange)
            {
                _isFinished = true;
                return;
            }
        }
    }

    private void ThrowDagger()
    {
        // A random dot in [0.5, 1] goes to FuzzyLogic.Defuzzify with the side and forward
        // components of each axis, so one random weight shapes the whole direction.
        float dot = Random.Range(_minConeDot, 1.0f);
        Vector3 toLaunch = Vector3.zero;
        Vector3 sideDir = _owner.transform.right * (float)_posOrNeg;
        toLaunch.x = FuzzyLogic.Defuzzify(dot, sideDir.x, _owner.transform.forward.x);
        toLaunch.y = FuzzyLogic.Defuzzify(dot, sideDir.y, _owner.transform.forward.y);
        toLaunch.z = FuzzyLogic.Defuzzify(dot, sideDir.z, _owner.transform.forward.z);
        // No hit callback is passed and travel is capped at the current reach; this class deals
        // damage only in HitEnemies.
        ProjectileManager.LaunchProjectile(_triggerParticleReference, _SpawnPos, Quaternion.LookRotation(toLaunch), toLaunch, DAGGER_SPEED, null, legacyParticles: false, layer: Constants.PARTICLE_LAYER, isPenetratingShot: true, maxDistance: _hitRange);
        _posOrNeg *= -1;
    }

    private void HitEnemies()
    {
        // Only the owner's current target can be hit, and only when it is within reach and inside
        // the 0.5 dot cone.
        if (_owner.DistanceToTarget <= _hitRange)
        {
            if (_owner.TargetDotProduct >= _minConeDot)
            {
                OnEnemyHit(_owner.Target);
            }
        }
    }

    void OnEnemyHit(CombatActor actor)
    {
        if (actor)
        {
            if (actor.IsDead())
            {
                return;
            }
            bool wasCrit;
            int dmgAmount;
            dmgAmount = CalculateDamage(GetDamageAmount(CurrentLevel), out wasCrit);
            // Slow, sound and blood follow only when the target accepts the damage.
            if (actor.WillTakeDamage(_owner, dmgAmount))
            {
                _owner.OnDamageInflicted(actor, this, ref dmgAmount, wasCrit);
                // Each accepted hit adds a 5-second slow of strength 80, with at most one hit
                // every half second.
                StatusEffectManager.GetInstance().AddDebuff(_owner, actor, Debuff.DebuffType.SLOW, SLOW_DURATION, MOVEMENT_SPEED_REDUCTION);
                int soundnum = NGUITools.RandomRange(1, 2);
                AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + soundnum), 1.0f, Random.Range(0.85f, 1.15f));

                //Spawn particles
                if (actor is Enemy)
                {
                    ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position, actor as Enemy);
                }
            }
        }
    }

}
