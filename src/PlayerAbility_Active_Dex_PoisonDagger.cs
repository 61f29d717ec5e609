/*
 * Implements a one-shot dexterity throw that launches one, two or three homing poison daggers
 * depending on level. Each dagger applies weapon damage plus a poison debuff to the CombatActor it
 * strikes. OnActivate loads the level's energy cost before the base activation, starts a fast
 * throw animation and arms a zero trigger delay. ActiveTick therefore fires the whole volley on
 * its first tick and marks the ability finished. Each projectile reports collisions to
 * OnTriggerCollision, which sends actors to OnDartImpact and anything else to the owner's
 * breakable smashing. OnDeactivate sets the level's cooldown before the base deactivation.
 */
using UnityEngine;

public class PlayerAbility_Active_Dex_PoisonDagger : PlayerAbility_Active
{
    /// <summary>
    /// Poison length shown in the tooltip. The debuff itself is given 0.05 s more.
    /// </summary>
    private const float POISON_DURATION = 5f;

    /// <summary>
    /// Homing strength passed to every LaunchHomingProjectile call in this class.
    /// </summary>
    private float _homingFactor;
    /// <summary>
    /// Spawn offset ahead of the chest along the facing, used by SpawnPos.
    /// </summary>
    private float _fireDist;
    private float _speed;

    public PlayerAbility_Active_Dex_PoisonDagger(PlayerActor owner)
    {
        _abilityStat = AbilStat.DEXTERITY;
        _damageType = DmgType.PHYSICAL;

        _owner = owner;
        _minimumLevelRequired = 8;
        _name = Localization.instance.Get("poisonDagger_name");
        _key = "Poison Dagger";
        _iconName = "pylon_GUI_icon_poisonDagger";
        _animationName = "Throw";
        _triggerDelay = 0f;
        // Starting value equal to level 0 in GetEnergyCost. OnActivate replaces it with the
        // current level's cost.
        _energyCost = 50;
        _mvmtSpdMod = 1f;
        _atkSpdCoeff = 1f;
        _triggerParticleReference = "Particles/PoisonDagger";
        _impactParticleReference = "Particles/PoisonDmgEffect";
        _homingFactor = 2f;
        _fireDist = 1f;
        _speed = 24f;
    }

    /// <summary>
    /// Every dagger in a volley starts from this one point, 1 unit ahead of the chest, whatever its
    /// aim.
    /// </summary>
    private Vector3 SpawnPos
    {
        get { return _owner.chest.position + _owner.transform.forward * _fireDist; }
    }

    public override string Description
    {
        get { return Localization.instance.Get("poisonDagger_desc"); }
    }

    public override string ModifiedByAmount
    {
        get { return "(+" + _owner.Stats.Dexterity.ToString("N0") + "%)"; }
    }

    public override string Header1_Title
    {
        get { return Localization.instance.Get("abilityWeaponDmg"); }
    }

    public override string Header1_Current
    {
        get { return _unlocked ? (GetDamageAmount(CurrentLevel) * 100).ToString("N0") + "%" : "---"; }
    }

    public override string Header1_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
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
        get { return Localization.instance.Get("abilityPoisonDmg"); }
    }

    public override string Header2_Current
    {
        // The poison damage label is a fixed 20% at every level. It is not derived from the debuff
        // strength formula in OnDartImpact.
        get { return _unlocked ? 20f.ToString("N0") + "%" : "---"; }
    }

    public override string Header2_Upgrade
    {
        get { return !IsFullyUpgraded ? 20f.ToString("N0") + "%" : "N/A"; }
    }

    public override string Header3_Title
    {
        get { return Localization.instance.Get("abilityPoisonDuration"); }
    }

    public override string Header3_Current
    {
        // F1 shows one decimal, so 5 appears as "5.0".
        get { return _unlocked ? POISON_DURATION.ToString("F1") : "---"; }
    }

    public override string Header3_Upgrade
    {
        get { return !IsFullyUpgraded ? POISON_DURATION.ToString("F1") : "N/A"; }
    }

    public override string Header4_Title
    {
        get { return Localization.instance.Get("abilityRange"); }
    }

    public override string Header4_Current
    {
        // The range label is fixed at long for every level.
        get { return _unlocked ? Localization.instance.Get("abilRange_long") : "---"; }
    }

    public override string Header4_Upgrade
    {
        get { return !IsFullyUpgraded ? Localization.instance.Get("abilRange_long") : "N/A"; }
    }

    public override string Header5_Title
    {
        get { return Localization.instance.Get("abilityProjectiles"); }
    }

    public override string Header5_Current
    {
        // Number of daggers per throw at the current level.
        get { return _unlocked ? GetNumProjectiles(CurrentLevel).ToString("N0") : "---"; }
    }

    public override string Header5_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                // Highlighted only when the count rises, which happens going from level 1 to 2 and
                // from level 3 to 4.
                if (GetNumProjectiles(NextLevel) > GetNumProjectiles(CurrentLevel))
                    return "[00FF00]" + GetNumProjectiles(NextLevel).ToString("N0") + "[-]";
                else
                    return GetNumProjectiles(NextLevel).ToString("N0");
            }
            else
                return "N/A";
        }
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
        // Cooldown in seconds for the current level, as applied in OnDeactivate.
        get { return _unlocked ? GetCooldown(CurrentLevel).ToString("N0") : "---"; }
    }

    public override string Header7_Upgrade
    {
        get 
        {
            if (!IsFullyUpgraded)
            {
                if (GetCooldown(NextLevel) < GetCooldown(CurrentLevel))
                    return "[00FF00]" + GetCooldown(NextLevel).ToString("N0") + "[-]";
                else
                    return GetCooldown(NextLevel).ToString("N0"); 
            }
            else
                return "N/A"; 
        }
    }

    /// <summary>
    /// Weapon-damage multiplier for CalculateDamage, rising from 0.75 to 1.5. Unknown levels fall
    /// back to 0.75.
    /// </summary>
    private float GetDamageAmount(int breakpoint)
    {
        // level 1 2 3 4 5 6
        switch(breakpoint)
        {
            case 0:
                return 0.75f;
            case 1:
                return 0.8f;
            case 2:
                return 0.85f;
            case 3:
                return 1.0f;
            case 4:
                return 1.25f;
            case 5:
                return 1.5f;
            default:
                return 0.75f;
        }
    }

    /// <summary>
    /// Daggers per throw, stepping up every two levels. ActiveTick also falls back to one dagger
    /// for any value other than 1 to 3.
    /// </summary>
    private int GetNumProjectiles(int breakpoint)
    {
        // level 1, 2 | 3, 4 | 5, 6
        switch (breakpoint)
        {
            case 0:
            case 1:
                return 1;
            case 2:
            case 3:
                return 2;
            case 4:
            case 5:
                return 3;
            default:
                return 1;
        }
    }

    /// <summary>
    /// Energy spent per throw, falling by 5 per level from 50 to 25. Unknown levels cost 50.
    /// </summary>
    public int GetEnergyCost(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 50;
            case 1:
                return 45;
            case 2:
                return 40;
            case 3:
                return 35;
            case 4:
                return 30;
            case 5:
                return 25;
            default:
                return 50;
        }
    }

    /// <summary>
    /// Cooldown seconds applied in OnDeactivate, falling by 1 per level from 10 to 5.
    /// </summary>
    private float GetCooldown(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 10f;
            case 1:
                return 9f;
            case 2:
                return 8f;
            case 3:
                return 7f;
            case 4:
                return 6f;
            case 5:
                return 5f;
            default:
                return 10f;
        }
    }

    ////

    public override void OnActivate()
    {
        // Refreshed from the level table before base.OnActivate, replacing the constructor's 50
        // once the level is above 0.
        _energyCost = GetEnergyCost(CurrentLevel);

        base.OnActivate();

        _owner.SheatheWeapons();

        // The throw animation runs at a fixed speed of 3, not scaled by AbilitySpeed.
        _owner.AnimationComponent[_animationName].speed = 3f;
        _owner.AnimationComponent.CrossFade(_animationName, 0.2f);

        // _triggerDelay is 0, so ActiveTick fires on its first call.
        _currentTriggerDelay = _triggerDelay;

        _isFinished = false;
    }

    public override void OnDeactivate()
    {
        // The cooldown is taken from the level at the moment the ability ends, before the base
        // deactivation runs.
        _cooldown = GetCooldown(CurrentLevel);

        base.OnDeactivate();
        // Cleared so the next activation can fire again.
        _triggered = false;
    }

    public override void ActiveTick(float deltaTime)
    {
        if (!_isFinished)
        {
            // The delay has expired. _triggered guards against a second volley, and _isFinished
            // stops any further ticks.
            if (_currentTriggerDelay <= 0f)
            {
                if (!_triggered)
                {
                    // Volley size comes from the level. For example, level 3 maps to 2, so
                    // Fire2Projectiles runs.
                    switch (GetNumProjectiles(CurrentLevel))
                    {
                        case 1:
                            Fire1Projectile();
                            break;
                        case 2:
                            Fire2Projectiles();
                            break;
                        case 3:
                            Fire3Projectiles();
                            break;
                        default:
                            Fire1Projectile();
                            break;
                    }

                    // One toss sound plays for the whole volley, whatever its size.
                    AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_sleepingDart_toss_01"), 1f, 1f, 0f);

                    _triggered = true;
                    _isFinished = true;
                    return;
                }
            }
            else
                _currentTriggerDelay -= deltaTime;
        }
    }

    private void Fire1Projectile()
    {
        // A single dagger straight ahead, homing on the enemy that GetEnemyBestLineOfSight picks
        // along the facing with threshold 0.5.
        ProjectileManager.LaunchHomingProjectile(ActorManager.GetInstance().GetEnemyBestLineOfSight(_owner.transform.position, _owner.transform.forward, 0.5f),
            _homingFactor, SpawnPos, Quaternion.LookRotation(_owner.transform.forward), _triggerParticleReference,
            _owner.transform.forward, _speed, new DelegateBank.Void_GameObject(OnTriggerCollision), false, Constants.PLAYER_ATTACK_LAYER);
        _isFinished = true;
    }

    private void Fire2Projectiles()
    {
        // The aim is forward + (forward + right) × 0.2 = 1.2·forward + 0.2·right. For example,
        // forward (0,0,1) and right (1,0,0) give (0.2, 0, 1.2), a slight veer to the right. The
        // second dagger mirrors this to the left.
        Vector3 _initialForward = _owner.transform.forward + (_owner.transform.forward + _owner.transform.right) * 0.2f;
        // Each dagger picks its own target along its own aim with threshold 0, so two daggers can
        // home on the same enemy.
        CombatActor _enemy = ActorManager.GetInstance().GetEnemyBestLineOfSight(_owner.transform.position, _initialForward, 0f);
        ProjectileManager.LaunchHomingProjectile(_enemy, _homingFactor, SpawnPos, Quaternion.LookRotation(_initialForward), _triggerParticleReference, _initialForward, _speed, new DelegateBank.Void_GameObject(OnTriggerCollision), false, Constants.PLAYER_ATTACK_LAYER);

        _initialForward = _owner.transform.forward + (_owner.transform.forward - _owner.transform.right) * 0.2f;
        _enemy = ActorManager.GetInstance().GetEnemyBestLineOfSight(_owner.transform.position, _initialForward, 0f);
        ProjectileManager.LaunchHomingProjectile(_enemy, _homingFactor, SpawnPos, Quaternion.LookRotation(_initialForward), _triggerParticleReference, _initialForward, _speed, new DelegateBank.Void_GameObject(OnTriggerCollision), false, Constants.PLAYER_ATTACK_LAYER);
    }

    private void Fire3Projectiles()
    {
        // Same right-hand dagger as in Fire2Projectiles.
        Vector3 _initialForward = _owner.transform.forward + (_owner.transform.forward + _owner.transform.right) * 0.2f;
        CombatActor _enemy = ActorManager.GetInstance().GetEnemyBestLineOfSight(_owner.transform.position, _initialForward, 0f);
        ProjectileManager.LaunchHomingProjectile(_enemy, _homingFactor, SpawnPos, Quaternion.LookRotation(_initialForward), _triggerParticleReference, _initialForward, _speed, new DelegateBank.Void_GameObject(OnTriggerCollision), false, Constants.PLAYER_ATTACK_LAYER);

        _initialForward = _owner.transform.forward + (_owner.transform.forward - _owner.transform.right) * 0.2f;
        _enemy = ActorManager.GetInstance().GetEnemyBestLineOfSight(_owner.transform.position, _initialForward, 0f);
        ProjectileManager.LaunchHomingProjectile(_enemy, _homingFactor, SpawnPos, Quaternion.LookRotation(_initialForward), _triggerParticleReference, _initialForward, _speed, new DelegateBank.Void_GameObject(OnTriggerCollision), false, Constants.PLAYER_ATTACK_LAYER);

        // The third dagger flies straight along the facing, between the two angled ones.
        _initialForward = _owner.transform.forward;
        _enemy = ActorManager.GetInstance().GetEnemyBestLineOfSight(_owner.transform.position, _initialForward, 0f);
        ProjectileManager.LaunchHomingProjectile(_enemy, _homingFactor, SpawnPos, Quaternion.LookRotation(_initialForward), _triggerParticleReference, _initialForward, _speed, new DelegateBank.Void_GameObject(OnTriggerCollision), false, Constants.PLAYER_ATTACK_LAYER);
    }

    /// <summary>
    /// Collision callback for every dagger. Objects with a CombatActor take damage and poison.
    /// Anything else has its BreakableObject component handed to SmashBreakable.
    /// </summary>
    protected void OnTriggerCollision(GameObject obj)
    {
        if (obj.GetComponent<CombatActor>())
        {
            OnDartImpact(obj.GetComponent<CombatActor>());
        }
        else
        {
            OnBreakableObjectHit(obj.GetComponent<BreakableObject>());
        }
    }

    private void OnDartImpact(CombatActor actor)
    {
        if (actor)
        {
            bool wasCrit;
            // Damage uses the level's multiplier, and CalculateDamage fills wasCrit.
            int _newDamage = CalculateDamage(GetDamageAmount(CurrentLevel), out wasCrit);
            // Blood, poison and sound follow only when WillTakeDamage accepts the hit.
            if (actor.WillTakeDamage(_owner, _newDamage, true, true))
            {
                _owner.OnDamageInflicted(actor, this, ref _newDamage, wasCrit, 1f);

                if (actor is Enemy)
                {
                    ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position, (Enemy)actor);
                }

                // Poison lasts 5.05 s. Its strength is 0.5 + Dexterity/100 + MagicDamage/100, so
                // Dexterity 20 and MagicDamage 10 give 0.5 + 0.2 + 0.1 = 0.8.
                StatusEffectManager.GetInstance().AddDebuff(_owner, actor,
                                                            Debuff.DebuffType.POISON,
                                                            POISON_DURATION + 0.05f,
                                                            0.5f + (_owner.Stats.Dexterity / 100f) + (_owner.PlayerStats.MagicDamage / 100f),
                                                            null, null);

                // The impact sound plays at the struck actor, only for accepted hits.
                AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_poisonDagger"), 1f, 1f, 0f);
            }
        }
    }

    /// <summary>
    /// Hands the object to the owner's SmashBreakable.
    /// </summary>
    protected void OnBreakableObjectHit(BreakableObject obj)
    {
        _owner.SmashBreakable(obj);
    }
}
