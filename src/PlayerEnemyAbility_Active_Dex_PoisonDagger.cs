/*
 * Throws a one-shot volley of poisoned homing daggers for an AI-controlled enemy. OnActivate loads
 * this level's energy cost and plays a triple-speed throw. With a zero trigger delay, the first
 * ActiveTick launches one, two or three daggers by level, plays the toss sound and finishes at
 * once. Each dagger reports collisions to OnTriggerCollision, which deals level-scaled damage and
 * adds poison when the damage is accepted. OnDeactivate stores this level's cooldown before the
 * base teardown.
 */
using UnityEngine;

public class PlayerEnemyAbility_Active_Dex_PoisonDagger : PlayerEnemyAbility_Active
{


    public PlayerEnemyAbility_Active_Dex_PoisonDagger(PlayerEnemy owner)
    {
        _abilityStat = BaseAbility.AbilStat.DEXTERITY;
        _damageType = BaseAbility.DmgType.PHYSICAL;
        _owner = owner;
        _name = Localization.instance.Get("poisonDagger_name");
        _key = "Poison Dagger";
        _iconName = "pylon_GUI_icon_poisonDagger";
        _animationName = "Throw";
        _triggerDelay = 0.0f;
        _energyCost = 50;
        _mvmtSpdMod=1.0f;
        _atkSpdCoeff = 1.0f;
        _triggerParticleReference = "Particles/PoisonDagger";
        _impactParticleReference = "Particles/PoisonDmgEffect";
        _homingFactor = 2.0f;
        // Distance ahead of the chest along facing where SpawnPos places each dagger.
        _fireDist = 1.0f;
        _speed = 24.0f;
    }





    /// <summary>
    /// Base poison length in seconds, the same at every level.
    /// </summary>
    const float POISON_DURATION = 5f;
    private float _homingFactor;
    private float _fireDist;
    private float _speed;
    private Vector3 SpawnPos
    {
        get 
        {
            return _owner.chest.position+_owner.transform.forward*_fireDist;
        }
    }

    /// <summary>
    /// Fixed ranges that don't change with level.
    /// </summary>
    public override float MaxRange
    {
        get { return 28.0f; }
    }

    public override float DesiredRange
    {
        get { return 15.0f; }
    }

    public override float ShouldBeUsed
    {
        get
        {
            // Scores 1 only when energy is within 5 of this level's cost, at most 2 seconds of
            // cooldown remain and the target isn't already poisoned. For example, level 2 costs
            // 40, so 35 energy passes. Every other case scores 0.
            if(_owner.GetCurrentEnergy()>=GetEnergyCost(CurrentLevel)-5 && _currentCooldown<=2.0f)
            {
                if (!StatusEffectManager.GetInstance().ActorHasDebuff(_owner.Target, Debuff.DebuffType.POISON))
                    return 1.0f;
                else
                    return 0.0f;
            }
            else
            {
                return 0.0f;
            }
        }
    }
    /// <summary>
    /// Damage multiplier by level, 0.75 up to 1.5; other levels use 0.75.
    /// </summary>
    private float GetDamageAmount(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 0.75f;
            case 1:
                return 0.8f;
            case 2:
                return 0.85f;
            case 3:
                return 1f;
            case 4:
                return 1.25f;
            case 5:
                return 1.5f;
            default:
                return 0.75f;
        }
    }
    /// <summary>
    /// Levels 0-1 throw one dagger, 2-3 throw two and 4-5 throw three; other levels throw one.
    /// </summary>
    private int GetNumProjectiles(int breakpoint)
    {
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
    /// Energy cost by level, 50 down to 25 in steps of 5; other levels cost 50.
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
    /// Cooldown seconds by level, 10 down to 5; other levels get 10.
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

    public override void OnActivate()
    {
        // Refreshed before the base call and replaces the constructor's 50, so any use of
        // _energyCost in that call sees this level's cost.
        _energyCost = GetEnergyCost(CurrentLevel);
        base.OnActivate();
        _owner.AnimationComponent[_animationName].speed = 3.0f;
        _owner.AnimationComponent.CrossFade(_animationName, 0.2f);
        _currentTriggerDelay = _triggerDelay;
        _isFinished = false;
    }

    public override void OnDeactivate()
    {
        // Same order on the way out: this level's cooldown is in the field before
        // base.OnDeactivate runs.
        _cooldown = GetCooldown(CurrentLevel);
        base.OnDeactivate();
        _triggered = false;
    }

    public override void ActiveTick(float deltaTime)
    {
        if (!_isFinished)
        {
            if (_currentTriggerDelay <= 0.0f)
            {
                if (!_triggered)
                {
                    // GetNumProjectiles only returns 1 to 3, so the default branch is a fallback
                    // to a single dagger.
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
                    AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_sleepingDart_toss_01"));
                    _triggered = true;
                    // Finishing on the throw tick means the ability lasts exactly one tick once
                    // the delay has passed.
                    _isFinished = true;
                    return;
                }
            }
            else
            {
                _currentTriggerDelay -= deltaTime;
            }
        }
    }

    private void Fire1Projectile()
    {
        // Homes only if the target is within the 0.5 dot cone ahead; otherwise a null target is
        // passed.
        CombatActor _homingTarget = _owner.TargetDotProduct >= 0.5f ? _owner.Target : null;
        HomingProjectile proj = ProjectileManager.LaunchHomingProjectile(_homingTarget, _homingFactor, SpawnPos, Quaternion.LookRotation(_owner.transform.forward), _triggerParticleReference, _owner.transform.forward, _speed, OnTriggerCollision, false, Constants.ENEMY_ATTACK_LAYER);
        proj.gameObject.layer = Constants.ENEMY_ATTACK_LAYER;
    }
    private void Fire2Projectiles()
    {
        // The direction is 1.2 * forward + 0.2 * right, about 9.5 degrees to the right and not
        // normalised. Its length of about 1.217 lets the 0.5 dot test accept targets up to about
        // 66 degrees off this line.
        Vector3 launchDir = _owner.transform.forward + ( _owner.transform.forward + _owner.transform.right)*0.2f;
        // Reads _owner.Target.transform, so the two- and three-dagger volleys need a non-null
        // target.
        CombatActor _homingTarget = Vector3.Dot(launchDir, Vector3.Normalize(_owner.Target.transform.position - (SpawnPos))) >= 0.5f ? _owner.Target : null;
        HomingProjectile proj = ProjectileManager.LaunchHomingProjectile(_homingTarget, _homingFactor, SpawnPos, Quaternion.LookRotation(launchDir), _triggerParticleReference, launchDir, _speed, OnTriggerCollision, false, Constants.ENEMY_ATTACK_LAYER);
        proj.gameObject.layer = Constants.ENEMY_ATTACK_LAYER;

        // Mirror image on the left: 1.2 * forward - 0.2 * right.
        launchDir = _owner.transform.forward + (_owner.transform.forward - _owner.transform.right) * 0.2f;
        _homingTarget = Vector3.Dot(launchDir, Vector3.Normalize(_owner.Target.transform.position - (SpawnPos))) >= 0.5f ? _owner.Target : null;
        proj = ProjectileManager.LaunchHomingProjectile(_homingTarget, _homingFactor, SpawnPos, Quaternion.LookRotation(launchDir), _triggerParticleReference, launchDir, _speed, OnTriggerCollision, false, Constants.ENEMY_ATTACK_LAYER);
        proj.gameObject.layer = Constants.ENEMY_ATTACK_LAYER;
    }
    private void Fire3Projectiles()
    {

        Vector3 launchDir = _owner.transform.forward + (_owner.transform.forward + _owner.transform.right) * 0.2f;
        CombatActor _homingTarget = Vector3.Dot(launchDir, Vector3.Normalize(_owner.Target.transform.position - (SpawnPos))) >= 0.5f ? _owner.Target : null;
        HomingProjectile proj = ProjectileManager.LaunchHomingProjectile(_homingTarget, _homingFactor, SpawnPos, Quaternion.LookRotation(launchDir), _triggerParticleReference, launchDir, _speed, OnTriggerCollision, false, Constants.ENEMY_ATTACK_LAYER);
        proj.gameObject.layer = Constants.ENEMY_ATTACK_LAYER;

        launchDir = _owner.transform.forward + (_owner.transform.forward - _owner.transform.right) * 0.2f;
        _homingTarget = Vector3.Dot(launchDir, Vector3.Normalize(_owner.Target.transform.position - (SpawnPos))) >= 0.5f ? _owner.Target : null;
        proj = ProjectileManager.LaunchHomingProjectile(_homingTarget, _homingFactor, SpawnPos, Quaternion.LookRotation(launchDir), _triggerParticleReference, launchDir, _speed, OnTriggerCollision, false, Constants.ENEMY_ATTACK_LAYER);
        proj.gameObject.layer = Constants.ENEMY_ATTACK_LAYER;

        // The third dagger flies straight ahead; forward is unit length, so its test is the plain
        // 60-degree cone.
        launchDir = _owner.transform.forward;
        _homingTarget = Vector3.Dot(launchDir, Vector3.Normalize(_owner.Target.transform.position - (SpawnPos))) >= 0.5f ? _owner.Target : null;
        proj = ProjectileManager.LaunchHomingProjectile(_homingTarget, _homingFactor, SpawnPos, Quaternion.LookRotation(launchDir), _triggerParticleReference, launchDir, _speed, OnTriggerCollision, false, Constants.ENEMY_ATTACK_LAYER);
        proj.gameObject.layer = Constants.ENEMY_ATTACK_LAYER;
    }

    protected void OnTriggerCollision(GameObject obj)
    {
        // Objects without a CombatActor component are ignored.
        if (obj.GetComponent<CombatActor>())
        {
            OnDartImpact(obj.GetComponent<CombatActor>());
        }
    }

    void OnDartImpact(CombatActor actor)
    {
        if (actor)
        {
            bool wasCrit;
            int dmgAmount;
            // Each dagger rolls its own damage and crit, so a three-dagger volley can hit the same
            // actor three times.
            dmgAmount = CalculateDamage(GetDamageAmount(CurrentLevel), out wasCrit);
            if (actor.WillTakeDamage(_owner, dmgAmount))
            {
                _owner.OnDamageInflicted(actor, this, ref dmgAmount, wasCrit);
                // Blood and poison follow only when the damage is accepted.
                ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
                // The duration gets an extra 0.05 seconds; the poison strength grows
                // with dexterity and magic damage, e.g. 0.5 + 30/100 + 20/100 = 1.0.
                StatusEffectManager.GetInstance().AddDebuff(_owner, actor, Debuff.DebuffType.POISON, POISON_DURATION+0.05f, (0.5f+_owner.Stats.Dexterity/100.0f + _owner.PlayerEnemyStats.MagicDamage / 100.0f));
                AudioManager.GetInstance().PlaySound(actor.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_poisonDagger"));
            }
        }
    }
}
