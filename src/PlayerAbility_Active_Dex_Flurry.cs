/*
 * Implements a channelled dexterity ability. While its button stays queued and energy lasts, it
 * throws daggers alternately to the right and left of the player's facing. Every half second it
 * damages and slows all enemies in a forward cone and smashes breakables in the same cone.
 * ActiveTick runs its steps in a fixed order: energy drain, the startup trigger delay, the throw
 * timer, then the hit timer. OnActivate primes the countdowns and suspends energy regeneration,
 * and OnDeactivate restores regeneration, the idle animation and silence. The Header properties
 * turn the per-level tables into tooltip strings.
 */
using UnityEngine;

public class PlayerAbility_Active_Dex_Flurry : PlayerAbility_Active
{
    /// <summary>
    /// Duration and strength passed to the slow debuff on every hit. The same constants feed
    /// Header3 and Header4, so the tooltip always shows what is applied.
    /// </summary>
    private const float SLOW_DURATION = 5f;
    private const float MOVEMENT_SPEED_REDUCTION = 80f;
    private const float DAGGER_SPEED = 24f;
    /// <summary>
    /// Base seconds between dagger throws, divided by AbilitySpeed each time the throw timer is
    /// reset.
    /// </summary>
    private const float _throwInterval = 0.3f;

    /// <summary>
    /// Countdown to the next cone hit, reset to _tickInterval each time it fires.
    /// </summary>
    private float _currentTickInterval;
    /// <summary>
    /// Countdown to the next dagger throw. It is set to zero on activation, so the first dagger
    /// leaves on the first tick.
    /// </summary>
    private float _currentThrowInterval;

    /// <summary>
    /// Serves two purposes: the cone threshold for the enemy and breakable queries, and the lowest
    /// random weight drawn in ThrowDagger.
    /// </summary>
    private float _minConeDot;

    /// <summary>
    /// Either 1 or -1. It is flipped after each throw, so successive daggers alternate sides.
    /// </summary>
    private int _posOrNeg;

    public PlayerAbility_Active_Dex_Flurry(PlayerActor owner)
    {
        _abilityStat = AbilStat.DEXTERITY;
        _damageType = DmgType.PHYSICAL;

        _owner = owner;
        _minimumLevelRequired = 5;
        _name = Localization.instance.Get("flurry_name");
        _key = "Flurry";
        _iconName = "pylon_GUI_icon_flurry";
        _animationName = "Flurry";
        _cooldown = 0;
        _mvmtSpdMod = 0f;
        _atkSpdCoeff = 1f;
        _triggerParticleReference = "Particles/Flurry";
        _impactParticleReference = null;

        _posOrNeg = 1;
        _minConeDot = 0.5f;
    }

    /// <summary>
    /// Range by level: 0–1 short, 2–3 medium, 4 and above long. For levels 0–5 this matches the
    /// labels GetRange shows.
    /// </summary>
    private float _hitRange
    {
        get 
        {
            if (CurrentLevel >= 4)
                return DISTANCE_LONG;
            else if (CurrentLevel >= 2)
                return DISTANCE_MEDIUM;
            else
                return DISTANCE_SHORT;
        }
    }

    /// <summary>
    /// Only one tick's worth of energy is needed to start, for example 15 × 0.5 = 7.5 at level 0.
    /// The rest is drained every frame in ActiveTick.
    /// </summary>
    public override bool CanUseAbility
    {
        get { return _owner.GetCurrentEnergy() >= _CostPerTick; }
    }

    private float _CostPerTick
    {
        // The cost table is read as energy per second (ActiveTick multiplies it by deltaTime), so
        // this is the energy for one 0.5 s tick.
        get { return GetEnergyCost(CurrentLevel) * _tickInterval; }
    }

    private float _tickInterval
    {
        get { return 0.5f; }
    }

    private Vector3 _SpawnPos
    {
        // Dagger spawn point, 0.8 units ahead of the chest along the facing.
        get { return _owner.chest.position + _owner.transform.forward * 0.8f; }
    }

    public override string Description
    {
        get { return Localization.instance.Get("flurry_desc"); }
    }

    public override string ModifiedByAmount
    {
        // Shows Dexterity as a whole-number percent, for example 12.4 becomes "(+12%)".
        get { return "(+" + _owner.Stats.Dexterity.ToString("N0") + "%)"; }
    }

    public override string Header1_Title
    {
        get { return Localization.instance.Get("abilityWeaponDmg"); }
    }

    public override string Header1_Current
    {
        // The multiplier is shown as a percent, for example 1.15 at level 1 becomes "115%".
        get { return _unlocked ? (GetDamageAmount(CurrentLevel) * 100).ToString("N0") + "%" : "---"; }
    }

    public override string Header1_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                // The [00FF00]…[-] markup colours the next value green only when it raises damage.
                if (GetDamageAmount(NextLevel) > GetDamageAmount(CurrentLevel))
                    return "[00FF00]" + (GetDamageAmount(NextLevel) * 100).ToString("N0") + "%[-]";
                else
                    return (GetDamageAmount(NextLevel) * 100).ToString("N0") + "%";
            }
            else
                return "N/A";
        }
    }

    public override string Header2_Title
    {
        get { return Localization.instance.Get("abilityRange"); }
    }

    public override string Header2_Current
    {
        get { return _unlocked ? GetRange(CurrentLevel) : "---"; }
    }

    public override string Header2_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                // The next range label is highlighted only when it differs from the current one,
                // for example going from level 1 (short) to level 2 (medium).
                if (GetRange(NextLevel) != GetRange(CurrentLevel))
                    return "[00FF00]" + GetRange(NextLevel) + "[-]";
                else
                    return GetRange(NextLevel);
            }
            else
                return "N/A";
        }
    }

    public override string Header3_Title
    {
        get { return Localization.instance.Get("abilitySlowDuration"); }
    }

    public override string Header3_Current
    {
        // Fixed at every level, so the upgrade column repeats the same value.
        get { return _unlocked ? SLOW_DURATION.ToString("N0") : "---"; }
    }

    public override string Header3_Upgrade
    {
        get { return !IsFullyUpgraded ? SLOW_DURATION.ToString("N0") : "N/A";  }
    }

    public override string Header4_Title
    {
        get { return Localization.instance.Get("abilityMovSpeedReduction"); }
    }

    public override string Header4_Current
    {
        get { return _unlocked ? MOVEMENT_SPEED_REDUCTION.ToString("N0") + "%" : "---"; }
    }

    public override string Header4_Upgrade
    {
        get { return !IsFullyUpgraded ? MOVEMENT_SPEED_REDUCTION.ToString("N0") + "%" : "N/A"; }
    }

    public override string Header6_Title
    {
        get { return Localization.instance.Get("abilityEnergyCost"); }
    }

    public override string Header6_Current
    {
        get { return _unlocked ? GetEnergyCost(CurrentLevel).ToString("N0") : "---"; }
    }

    public override string Header6_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                // Highlighted when the next cost is lower, which in the table is true for every
                // step up to level 5.
                if (GetEnergyCost(NextLevel) < GetEnergyCost(CurrentLevel))
                    return "[00FF00]" + GetEnergyCost(NextLevel).ToString("N0") + "[-]";
                else
                    return GetEnergyCost(NextLevel).ToString("N0");
            }
            else
                return "N/A";
        }
    }

    public override string Header7_Current
    {
        get { return _unlocked ? Localization.instance.Get("noneLabel") : "---"; }
    }

    /// <summary>
    /// Weapon-damage multiplier passed to CalculateDamage. Levels outside 0–5 fall back to the
    /// level-0 value.
    /// </summary>
    private float GetDamageAmount(int breakpoint)
    {
        // level 1 2 3 4 5 6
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

    private string GetRange(int breakpoint)
    {
        // level 1,2 | 3,4 | 5,6
        // optimal 10m, 15m, 20m
        switch (breakpoint)
        {
            case 0:
            case 1:
                return Localization.instance.Get("abilRange_short");
            case 2:
            case 3:
                return Localization.instance.Get("abilRange_medium");
            case 4:
            case 5:
                return Localization.instance.Get("abilRange_long");
            default:
                return Localization.instance.Get("abilRange_short");
        }
    }

    /// <summary>
    /// Energy per second drained while channelling, falling by 1 per level from 15 to 10. Unknown
    /// levels cost 15.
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

    ////

    public override void OnActivate()
    {
        _isFinished = false;

        _owner.SheatheWeapons();

        // The animation plays at AbilitySpeed, the same factor that shortens the throw interval,
        // so the motion and the dagger rate scale together.
        _owner.AnimationComponent[_animationName].speed = AbilitySpeed;
        _owner.AnimationComponent.CrossFade(_animationName, 0.2f);

        // This looping sound keeps playing until OnDeactivate stops it by clip name.
        AudioManager.GetInstance().PlaySound_Looping(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_flurry_01"), 1f, 1f);

        _currentThrowInterval = 0f;
        // The trigger delay and the hit timer both start at 0.5 s. The first cone hit falls due on
        // the same frame that the queued-button check starts to run.
        _currentTriggerDelay = _tickInterval;

        _currentTickInterval = _tickInterval;

        // Energy regeneration stays off for the whole channel. OnDeactivate turns it back on.
        _owner.DisableEnergyRegen(true);
    }

    public override void OnDeactivate()
    {
        base.OnDeactivate();
        _triggered = false;

        _owner.DisableEnergyRegen(false);

        // PlayMode.StopAll ends the flurry animation while crossfading to idle.
        _owner.AnimationComponent.CrossFade(_owner.IdleAnim, 0.2f, PlayMode.StopAll);

        AudioManager.GetInstance().StopSound_Looping("Jane_Ability_sfx_flurry_01");
    }

    public override void ActiveTick(float deltaTime)
    {
        if (!_isFinished)
        {
            // first drain the base energy cost, and end the ability if we don't have enough
            if (!_owner.ConsumeEnergy(GetEnergyCost(CurrentLevel) * deltaTime))
            {
                // Out of energy: the ability removes itself from the owner's queue and finishes at
                // once, skipping the throw and hit steps this frame.
                _owner.DequeueAbility();
                _isFinished = true;
                return;
            }

            // then manage the trigger delay (i.e. how are we delaying triggering the ability after the button is first pushed)
            if (_currentTriggerDelay > 0f)
                _currentTriggerDelay -= deltaTime;
            else
            {
                    // we only check this if the trigger delay is complete
                    if (!_owner.AbilityIsQueued(this))
                    {
                        // The button is no longer queued, so the ability ends. This check runs
                        // before the hit step, so if the release is seen on the frame the first
                        // hit falls due, the flurry ends without landing that hit.
                        _isFinished = true;
                        return;
                    }
            }

            // next manage the intervals between each actual hit of the flurry
            if (_currentThrowInterval <= 0f)
            {
                // The reset is scaled by speed. For example, AbilitySpeed 1.5 gives 0.3 / 1.5 =
                // 0.2 s between daggers.
                _currentThrowInterval = _throwInterval / AbilitySpeed;

                // throw dagger
                ThrowDagger();
            }
            else
                _currentThrowInterval -= deltaTime;

            // Hits come on the fixed 0.5 s tick, however many daggers have been thrown.
            if (_currentTickInterval <= 0f)
            {
                // hit enemies and hit breakables
                HitEnemies();
                HitObjects();

                _currentTickInterval = _tickInterval;
            }
            else
                _currentTickInterval -= deltaTime;
        }
    }

    private void ThrowDagger()
    {
        // Random weight between _minConeDot and 1. AI.FuzzyLogic.Defuzzify uses it on each axis to
        // combine the side vector with forward.
        float _randomYaw = Random.Range(_minConeDot, 1f);

        Vector3 _spawnForward = Vector3.zero;
        // The owner's right vector, negated on alternate throws.
        Vector3 _rightOrLeft = _owner.transform.right * _posOrNeg;

        _spawnForward.x = AI.FuzzyLogic.Defuzzify(_randomYaw, _rightOrLeft.x, _owner.transform.forward.x);
        _spawnForward.y = AI.FuzzyLogic.Defuzzify(_randomYaw, _rightOrLeft.y, _owner.transform.forward.y);
        _spawnForward.z = AI.FuzzyLogic.Defuzzify(_randomYaw, _rightOrLeft.z, _owner.transform.forward.z);

        // No collision callback is passed, so damage comes only from HitEnemies. The dagger
        // receives the same _hitRange used by the cone queries.
        ProjectileManager.LaunchProjectile(_triggerParticleReference,_SpawnPos,
                                        Quaternion.LookRotation(_spawnForward), 
                                        _spawnForward, DAGGER_SPEED, null, 
                                        false, Constants.PARTICLE_LAYER, true, _hitRange);
        // Flip the side for the next dagger.
        _posOrNeg *= -1;
    }

    private void HitEnemies()
    {
        // Enemies in front of the owner within _hitRange and the cone threshold. A null or empty
        // result does nothing.
        CombatActor[] _enemiesHit = ActorManager.GetInstance().GetEnemiesInFrontOfActor(_owner.transform.position, _owner.transform.forward, _hitRange, _minConeDot);
        if (_enemiesHit != null && _enemiesHit.Length > 0)
        {
            for (int i = 0; i < _enemiesHit.Length; i++)
                OnEnemyHit(_enemiesHit[i]);
        }
    }

    private void OnEnemyHit(CombatActor actor)
    {
        if (actor)
        {
            // Dead actors are skipped, so they get no damage, slow or sound.
            if (actor.IsDead())
                return;

            bool wasCrit;
            // CalculateDamage fills wasCrit, which is forwarded to OnDamageInflicted.
            int _newDamage = CalculateDamage(GetDamageAmount(CurrentLevel), out wasCrit);

            // The slow, sound and blood follow only when WillTakeDamage accepts the hit.
            if (actor.WillTakeDamage(_owner, _newDamage, true, true))
            {
                // _newDamage is passed by ref, so OnDamageInflicted may alter it.
                _owner.OnDamageInflicted(actor, this, ref _newDamage, wasCrit, 1f);

                // The slow is applied again on every 0.5 s tick while an enemy stays in the cone.
                StatusEffectManager.GetInstance().AddDebuff(_owner, actor, Debuff.DebuffType.SLOW, SLOW_DURATION, MOVEMENT_SPEED_REDUCTION, null, null);

                // The random number becomes the suffix of the hit sound's resource path.
                int rand = NGUITools.RandomRange(1, 2);
                AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + rand.ToString()), 1f, Random.Range(0.85f, 1.15f), 0f);

                if (actor is Enemy)
                {
                    // Blood is spawned only for the Enemy subclass, which the cast requires.
                    ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position, (Enemy)actor);
                }
            }
        }
    }

    private void HitObjects()
    {
        // Breakables are queried with the same origin, facing, cone threshold and range as
        // enemies, although the argument order differs.
        _owner.SmashBreakables(ObjectManager.GetInstance().GetAllBreakablesInLineOfSight(_owner.transform.position, _owner.transform.forward, _minConeDot, _hitRange));
    }
}
