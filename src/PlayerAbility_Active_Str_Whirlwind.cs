/*
 * Implements a channelled strength ability. While it is active, the owner spins in place, drains
 * energy every frame, and at intervals damages enemies and breakables within a fixed radius. Equip
 * spawns one reusable particle with the owner as parent and stops it. OnActivate plays it, sets
 * immunities, the animation and a looping sound, and primes the hit and minimum-duration timers
 * from AbilitySpeed. ActiveTick spins, drains energy and hits until energy fails or the ability is
 * no longer queued. OnDeactivate reverses each owner change and stops the effects, and Unequip
 * destroys the particle.
 */
using UnityEngine;

// <summary>
// PlayerAbility_Active_Whirlwind.
// </summary>
public class PlayerAbility_Active_Str_Whirlwind : PlayerAbility_Active
{
    /// <summary>
    /// Radius used for both the enemy query and the breakable query.
    /// </summary>
    private const float _hitRange = 6;
    /// <summary>
    /// Hits come 1.5 times per 1/AbilitySpeed seconds. The damage multiplier per hit is divided by
    /// the same factor, so over one base interval the multipliers add up to the table value.
    /// </summary>
    private const float _tickIntervalCoefficient = 1.5f;
    /// <summary>
    /// Degrees per second at AbilitySpeed 1, which is two full turns per second.
    /// </summary>
    private const float BASE_SPIN_SPEED = 720;
    private float _spinSpeed;
    /// <summary>
    /// Countdown in seconds until the next round of hits.
    /// </summary>
    private float _currentTickInterval;
    /// <summary>
    /// Created once in Equip, reused across activations, and destroyed in Unequip.
    /// </summary>
    private ReuseableParticle _particle;

    public PlayerAbility_Active_Str_Whirlwind(PlayerActor owner)
    {
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;

        _owner = owner;
        _minimumLevelRequired = 1;
        _name = Localization.instance.Get("whirlwind_name");
        _key = "Whirlwind";
        _iconName = "pylon_GUI_icon_whirlwind";

        _triggerDelay = 0;
        // Whirlwind has no cooldown, which is why Header7 shows the localized "none" label.
        _cooldown = 0;
        // A 1.2 movement-speed modifier matches the "20%" shown in Header3.
        _mvmtSpdMod = 1.2f;
        _atkSpdCoeff = 1;

        _triggerParticleReference = "Particles/Jane_Whirlwind";
        _impactParticleReference = null;
    }

    /// <summary>
    /// The ability can start with only enough energy for one hit interval, not a full second of
    /// spinning. At level 0 and AbilitySpeed 1, the cost is 15 × (1 / 1.5) = 10.
    /// </summary>
    public override bool CanUseAbility
    { get { return _owner.GetCurrentEnergy() >= _CostPerSpin; } }

    /// <summary>
    /// Cost per second multiplied by the time between hits.
    /// </summary>
    private float _CostPerSpin
    { get { return GetEnergyCost(CurrentLevel) * (_TickInterval / _tickIntervalCoefficient); } }

    /// <summary>
    /// Seconds per base cycle. A higher AbilitySpeed shortens it; for example, 1.25 gives 0.8 s.
    /// </summary>
    private float _TickInterval
    { get { return (1 / AbilitySpeed); } }

    public override string Description
    { get { return Localization.instance.Get("whirlwind_desc"); } }

    public override string ModifiedByAmount
    { get { return "(+" + _owner.Stats.Strength.ToString("N0") + "%)"; } }

    public override string Header1_Title
    { get { return Localization.instance.Get("abilityWeaponDmg"); } }

    /// <summary>
    /// The multiplier is shown as a percentage, so 0.85 displays as "85%".
    /// </summary>
    public override string Header1_Current
    { get { return _unlocked ? (GetDamageAmount(CurrentLevel) * 100).ToString("N0") + "%" : "---"; } }

    public override string Header1_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetDamageAmount(NextLevel) > GetDamageAmount(CurrentLevel))
                {
                    return "[00FF00]" + (GetDamageAmount(NextLevel) * 100).ToString("N0") + "%[-]";
                }
                else
                {
                    return (GetDamageAmount(NextLevel) * 100).ToString("N0") + "%";
                }
            }
            else
            {
                return "N/A";
            }
        }
    }

    public override string Header2_Title
    { get { return Localization.instance.Get("abilityRadius"); } }

    public override string Header2_Current
    { get { return _unlocked ? Localization.instance.Get("abilRadius_small") : "---"; } }

    public override string Header2_Upgrade
    { get { return !IsFullyUpgraded ? Localization.instance.Get("abilRadius_small") : "N/A"; } }

    public override string Header3_Title
    { get { return Localization.instance.Get("abilityMovSpeed"); } }

    public override string Header3_Current
    { get { return _unlocked ? "20%" : "---"; } }

    public override string Header3_Upgrade
    { get { return !IsFullyUpgraded ? "20%" : "N/A"; } }

    public override string Header6_Title
    { get { return Localization.instance.Get("abilityEnergyCostPerSecond"); } }

    public override string Header6_Current
    { get { return _unlocked ? GetEnergyCost(CurrentLevel).ToString("N0") : "---"; } }

    public override string Header6_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetEnergyCost(NextLevel) < GetEnergyCost(CurrentLevel))
                {
                    return "[00FF00]" + GetEnergyCost(NextLevel).ToString("N0") + "[-]";
                }
                else
                {
                    return GetEnergyCost(NextLevel).ToString("N0");
                }
            }
            else
            {
                return "N/A";
            }
        }
    }

    public override string Header7_Current
    { get { return _unlocked ? Localization.instance.Get("noneLabel") : "---"; } }

    /// <summary>
    /// Weapon-damage multiplier per breakpoint: 0.85 rising by 0.10 to 1.25 at level 4, then
    /// jumping to 1.5 at level 5. Unknown values get 0.85.
    /// </summary>
    private float GetDamageAmount(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0: return 0.85f;
            case 1: return 0.95f;
            case 2: return 1.05f;
            case 3: return 1.15f;
            case 4: return 1.25f;
            case 5: return 1.5f;
            default: return 0.85f;
        }
    }

    /// <summary>
    /// Energy drained per second while spinning, falling from 15 to 10. Unknown breakpoints get 15.
    /// </summary>
    private int GetEnergyCost(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0: return 15;
            case 1: return 14;
            case 2: return 13;
            case 3: return 12;
            case 4: return 11;
            case 5: return 10;
            default: return 15;
        }
    }

    public override void Equip()
    {
        base.Equip();

        // The particle is spawned only when none exists. It is placed at the dead-zone position
        // with the owner's transform passed as parent, then stopped at once, so it stays out of
        // sight until OnActivate plays it.
        if (!_particle)
        {
            GameObject obj = ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, Constants.Instance.deadZone.position,
                                                                         Quaternion.identity, false, _owner.transform, true);

            // If spawning fails, _particle stays null, and every later Play or Stop call is
            // skipped by its null check.
            _particle = (obj != null) ? obj.GetComponent<ReuseableParticle>() : null;
            if (_particle)
            {
                _particle.Stop();
            }
        }
    }

    public override void Unequip()
    {
        base.Unequip();

        if (_particle)
        {
            GameObject.Destroy(_particle.gameObject);
            _particle = null;
        }
    }

    public override void OnActivate()
    {
        // Each owner change made here is undone in OnDeactivate. Any new change needs a matching
        // reversal there. Energy is not charged up front: regen is turned off and ActiveTick
        // drains energy per frame.
        CameraManager.GetInstance().DisableOffset();
        _owner.DrawWeapons();
        _owner.FreezeRotation(true);
        _owner.DisableEnergyRegen(true);
        _owner.SetSlowImmunity(true);
        _owner.SetStunImmunity(true);

        // Both timers start at one hit interval. The first hits land after that delay, and
        // releasing the ability cannot end it before the same delay has passed.
        _currentTickInterval = _TickInterval / _tickIntervalCoefficient;
        _currentTriggerDelay = _TickInterval / _tickIntervalCoefficient;

        // Spin speed scales with AbilitySpeed; for example, 1.5 gives 1080 degrees per second.
        _spinSpeed = BASE_SPIN_SPEED * AbilitySpeed;

        if (_owner.PlayerStats.IsDualWielding)
        { _animationName = "DW_Whirlwind"; }
        else if (_owner.PlayerStats.IsUsingSwordAndShield)
        { _animationName = "1H_Whirlwind"; }
        else if (_owner.PlayerStats.IsUsingTwoHander)
        { _animationName = "2H_Whirlwind"; }

        // The clip speed is reset to 1 before cross-fading, so the clip plays at normal rate
        // whatever speed it was last given.
        _owner.AnimationComponent[_animationName].speed = 1;
        _owner.AnimationComponent.CrossFade(_animationName, 0.2f);

        AudioManager.GetInstance().PlaySound_Looping(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Str Abilities/Jane_Ability_sfx_whirlwind_01"),
                                                     0.4f, 1.0f);
        if (_particle)
        {
            _particle.Play(_owner.transform, Vector3.zero);
        }

        _isFinished = false;
    }

    public override void OnDeactivate()
    {
        // The base runs first, and then every owner change made in OnActivate is reversed.
        base.OnDeactivate();
        _triggered = false;

        CameraManager.GetInstance().EnableOffset();
        _owner.FreezeRotation(false);
        _owner.DisableEnergyRegen(false);

        // The owner returns to the movement or idle animation depending on current speed.
        // PlayMode.StopAll also stops the whirlwind clip.
        if (_owner.Speed > 0)
        {
            _owner.AnimationComponent.CrossFade(_owner.MovementAnim, 0.2f, PlayMode.StopAll);
        }
        else
        {
            _owner.AnimationComponent.CrossFade(_owner.IdleAnim, 0.2f, PlayMode.StopAll);
        }

        _owner.SetSlowImmunity(false);
        _owner.SetStunImmunity(false);
        // The owner is turned to face the HUD joystick direction, because the spin leaves them at
        // whatever heading the last frame reached.
        _owner.SetRotation(Quaternion.LookRotation(InterfaceManager.GetInstance().HUD.Joystick.StickDirection), false, true);

        // The looping sound is stopped by clip name, which matches the clip started in OnActivate.
        AudioManager.GetInstance().StopSound_Looping("Jane_Ability_sfx_whirlwind_01");

        if (_particle)
        {
            _particle.Stop();
        }
    }

    public override void ActiveTick(float deltaTime)
    {
        // Once finished, ticks do nothing until the next OnActivate clears the flag.
        if (_isFinished)
        { return; }

        Vector3 rotation = _owner.transform.rotation.eulerAngles;
        // Turns the owner about the vertical axis by spin speed times frame time.
        _owner.SetRotation(Quaternion.Euler(rotation.x, rotation.y + _spinSpeed * deltaTime, rotation.z), true, true);

        // Energy drains every frame at the table's per-second rate. At 15 per second and 60 fps,
        // that is 0.25 per frame. If ConsumeEnergy fails, the ability dequeues itself and ends
        // before dealing hits this frame.
        if (!_owner.ConsumeEnergy(GetEnergyCost(CurrentLevel) * deltaTime))
        {
            _owner.DequeueAbility();
            _isFinished = true;
            return;
        }

        // Hits fire once the countdown reaches zero or below, then the countdown resets to a full
        // interval. Any overshoot past zero is dropped, not carried into the next interval.
        if (_currentTickInterval <= 0)
        {
            HitEnemies();
            HitObjects();
            _currentTickInterval = _TickInterval / _tickIntervalCoefficient;
        }
        else
        {
            _currentTickInterval -= deltaTime;
        }

        if (_currentTriggerDelay > 0)
        {
            _currentTriggerDelay -= deltaTime;
        }
        else
        {
            // After the minimum delay, the ability ends on the first tick where it is no longer
            // queued.
            if (!_owner.AbilityIsQueued(this))
            {
                _isFinished = true;
                return;
            }
        }
    }

    private void HitEnemies()
    {
        // Enemies are gathered in a sphere around the owner. A null or empty result skips both the
        // hits and the hit sound.
        CombatActor[] enemies = ActorManager.GetInstance().GetAllEnemiesInRange(_owner.transform.position, _hitRange);

        if ((enemies != null) && (enemies.Length > 0))
        {
            for (int i = 0; i < enemies.Length; i++)
            {
                OnEnemyHit(enemies[i]);
            }
            // NGUITools.RandomRange includes both ends, so sound variant 1 or 2 is chosen. The
            // pitch is randomized between 0.85 and 1.15.
            int index = NGUITools.RandomRange(1, 2);
            AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + index),
                                                 1.0f, Random.Range(0.85f, 1.15f), 0.0f);
        }
    }

    protected void OnEnemyHit(CombatActor actor)
    {
        if ((actor != null) && !actor.IsDead())
        {
            bool wasCrit = false;
            // The multiplier is split per hit. At level 0 each hit uses 0.85 / 1.5 ≈ 0.567.
            int dmg = CalculateDamage(GetDamageAmount(CurrentLevel) / _tickIntervalCoefficient, out wasCrit);

            // Damage is reported, and blood spawned for Enemy actors, only when the target accepts
            // it. OnDamageInflicted receives dmg by reference and may change it.
            if (actor.WillTakeDamage(_owner, dmg, true, true))
            {
                _owner.OnDamageInflicted(actor, this, ref dmg, wasCrit, 1f);

                if (actor is Enemy)
                {
                    ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position, (Enemy)actor);
                }
            }
        }
    }

    private void HitObjects()
    {
        // Breakables are queried with the same centre and radius as enemies and passed to the
        // owner to smash.
        _owner.SmashBreakables(ObjectManager.GetInstance().GetAllBreakablesInRange(_owner.transform.position, _hitRange));
    }
}
