/*
 * Implements an archer active ability that teleports the player behind an enemy and strikes it.
 * OnActivate picks a target in line of sight within MAX_RANGE, or ends at once with zero cooldown
 * if there is none. Otherwise it locks the player, chooses the animation for the weapon style and
 * freezes the target. ActiveTick then runs three stages gated by _triggered and _hitTarget: warp
 * and animate, strike once after the trigger delay, and finish when the animation stops.
 * OnDeactivate lifts the locks, and the property getters build panel text from the per-level
 * tables.
 */
using UnityEngine;

/// <summary>
/// Active ability #2 for the Archer
/// * Quickly teleports you to the back of an enemy and damages them
/// </summary>
public class PlayerAbility_Active_Dex_Backstab : PlayerAbility_Active
{
    /// <summary>
    /// Maximum distance for the line-of-sight target search.
    /// </summary>
    private const float MAX_RANGE = 20f;

    /// <summary>
    /// Set once the strike stage has run, whether or not it connected, so each use attempts only
    /// one hit.
    /// </summary>
    private bool _hitTarget;

    /// <summary>
    /// The enemy chosen in OnActivate. OnDeactivate clears it after lifting its freeze.
    /// </summary>
    private CombatActor _target;

    public PlayerAbility_Active_Dex_Backstab(PlayerActor owner)
    {
        _abilityStat                = BaseAbility.AbilStat.DEXTERITY;
        _damageType                 = BaseAbility.DmgType.PHYSICAL;
        _owner                      = owner;
        _minimumLevelRequired       = 1;
        _name                       = Localization.instance.Get("backstab_name");
        _key                        = "Backstab";
        _iconName                   = "pylon_GUI_icon_BackStab";
        _triggerDelay               = 0.433333333333f;
        // These are starting values only. OnActivate replaces _energyCost with the level's cost,
        // and _cooldown is rewritten during and after each use.
        _cooldown                   = 5f;
        _wpnDmgMod                  = 2f;
        _energyCost                 = 40;
        _mvmtSpdMod                 = 1.0f;
        _atkSpdCoeff                = 1f;
        _triggerParticleReference   = "Particles/Jane_Backstab";
        _impactParticleReference    = null;
    }

    #region Properties

    public override string Description
    {
        get                         { return Localization.instance.Get("backstab_desc"); }
    }

    public override string ModifiedByAmount
    {
        // Shows Dexterity as a whole-number percentage; for example, 45 gives "(+45%)".
        get                         { return "(+" + _owner.Stats.Dexterity.ToString("N0") + "%)"; }
    }

    public override string Header1_Title
    {
        get                         { return Localization.instance.Get("abilityWeaponDmg");}
    }

    public override string Header1_Current
    {
        // Shows the damage multiplier as a percentage; level 2 gives 2 × 100 = "200%". Locked
        // abilities show dashes.
        get                         { return (_unlocked ? ((GetDamageAmount(CurrentLevel) * 100f).ToString("N0") + "%") : "---"); }
    }

    public override string Header1_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                // The next value is wrapped in NGUI colour markup, making it green only when it is
                // higher than the current one. At full upgrade "N/A" is shown.
                if (GetDamageAmount(NextLevel) > GetDamageAmount(CurrentLevel))
                {
                    return ("[00FF00]" + (GetDamageAmount(NextLevel) * 100f).ToString("N0") + "%[-]");
                }
                else
                {
                    return ((GetDamageAmount(NextLevel) * 100f).ToString("N0") + "%");
                }
            }
            else
            {
                return ("N/A");
            }
        }
    }

    public override string Header2_Title
    {
        get                         { return Localization.instance.Get("abilityRange");}
    }

    public override string Header2_Current
    {
        // Range is the same label at every level.
        get                         { return (_unlocked ? Localization.instance.Get("abilRange_long") : "---"); }
    }

    public override string Header2_Upgrade
    {
        get                         { return (!IsFullyUpgraded ? Localization.instance.Get("abilRange_long") : "N/A"); }
    }

    public override string Header6_Current
    {
        get                         { return (_unlocked ? GetEnergyCost(CurrentLevel).ToString() : "---"); }
    }

    public override string Header6_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                // For energy cost and cooldown lower is better, so the green markup appears when
                // the next value is smaller, such as 40 after 45.
                if (GetEnergyCost(NextLevel) < GetEnergyCost(CurrentLevel))
                {
                    return ("[00FF00]" + GetEnergyCost(NextLevel).ToString() + "[-]");
                }
                else
                {
                    return GetEnergyCost(NextLevel).ToString();
                }
            }
            else
            {
                return ("N/A");
            }
        }
    }

    public override string Header7_Current
    {
        get                         { return (_unlocked ? GetCooldown(CurrentLevel).ToString() : "---"); }
    }

    public override string Header7_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetCooldown(NextLevel) < GetCooldown(CurrentLevel))
                {
                    return ("[00FF00]" + GetCooldown(NextLevel).ToString() + "[-]");
                }
                else
                {
                    return GetCooldown(NextLevel).ToString();
                }
            }
            else
            {
                return ("N/A");
            }
        }
    }
    #endregion

    #region Logic

    #region Leveling

    /// <summary>
    /// The three tables are indexed by level. Levels 0 to 5 are defined, and any other value falls
    /// back to the level 0 entry; level 3, for instance, gives 250% damage, 35 energy and a 6
    /// second cooldown.
    /// </summary>
    private float GetDamageAmount(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 1.25f;
            case 1:
                return 1.5f;
            case 2:
                return 2f;
            case 3:
                return 2.5f;
            case 4:
                return 3.0f;
            case 5:
                return 3.5f;
            default:
                return 1.25f;
        }
    }

    private int GetEnergyCost(int breakpoint)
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
                return 6f;
            case 4:
                return 4f;
            case 5:
                return 2f;
            default:
                return 10f;
        }
    }
    #endregion

    public override void Equip()
    {
        base.Equip();
    }

    public override void Unequip()
    {
        base.Unequip();
    }

    //Performs a backstab on the enemy best in line of sight within range
    public override void OnActivate()
    {

        _target                     = ActorManager.GetInstance().GetEnemyBestLineOfSight(_owner.transform.position, 
                                                                                        _owner.transform.forward, -1f, MAX_RANGE);
        
        // Without a target the ability ends before base.OnActivate runs and before anything is
        // frozen, with _cooldown set to 0.
        if (_target == null)
        {
            _cooldown               = 0f;
            _isFinished             = true;
            return;
        }

        // The level's cost replaces the constructor's 40 before base.OnActivate runs.
        _energyCost                 = GetEnergyCost(CurrentLevel);
        base.OnActivate();

        // OnDeactivate undoes these four locks, but only when _target is still non-null at that
        // point.
        _owner.FreezeMovement(true);
        _owner.DisableEnergyRegen(true);
        _owner.CannotBeHit          = true;
        _owner.LockLookDir(true);
        _owner.DrawWeapons();

        //Trigger the Correct Animation for the current weapons equipped
        if (_owner.PlayerStats.IsDualWielding)
        {
            // If none of the three weapon styles matches, _animationName keeps the value it
            // already had.
            _animationName          = "Backstab_DW";
        }
        else if (_owner.PlayerStats.IsUsingSwordAndShield)
        {
            _animationName          = "Backstab_1H";
        }
        else if (_owner.PlayerStats.IsUsingTwoHander)
        {
            _animationName          = "Backstab_2H";
        }

        //Freeze the target in place
        _target.FreezeMovement(true);
        _target.FreezeRotation(true);

        // Obstacle avoidance stays off while the target is frozen; OnDeactivate sets it back to
        // low quality.
        if (_target.NavAgent)
        {
            _target.NavAgent.obstacleAvoidanceType = UnityEngine.ObstacleAvoidanceType.NoObstacleAvoidance;
        }

        ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.chest.position, Quaternion.identity, true);

        // Resets the stage flags. A zero delay makes the next ActiveTick perform the warp
        // immediately.
        _triggered                  = false;
        _hitTarget                  = false;
        _currentTriggerDelay        = 0f;

        _isFinished                 = false;
    }

    public override void OnDeactivate()
    {
        // A null target here means no target was held, for example when OnActivate found none, so
        // only the cooldown is zeroed and nothing is unlocked.
        if (_target == null)
        {
            _cooldown               = 0f;
        }
        else
        {
            _owner.FreezeMovement(false);
            _owner.CannotBeHit      = false;
            _owner.DisableEnergyRegen(false);
            _owner.LockLookDir(false);
            
            //keep the cooldown track up to date
            _cooldown               = GetCooldown(CurrentLevel);

            if (_target.NavAgent)
            {
                _target.NavAgent.obstacleAvoidanceType = UnityEngine.ObstacleAvoidanceType.LowQualityObstacleAvoidance;
            }

            _target.FreezeMovement(false);
            _target.FreezeRotation(false);
            _target                 = null;
        }

        // Runs last in both branches, after the locks are handled.
        base.OnDeactivate();
    }

   public override void ActiveTick(float deltaTime)
    {
       // OnActivate resets _isFinished, so ticks stay idle until the next successful activation.
       if (_isFinished)
           { return; }

        // The stages run only when the delay has run out; until then each tick just counts it
        // down.
        if (_currentTriggerDelay <= 0f)
        {
            if (!_triggered)
            {
                //Stop if the target is gone or dead
                if (_target == null || _target.IsDead())
                {
                    _isFinished     = true;
                    return;
                }

                //Get the position behind the target to appear at
                Vector3 pos         = _target.transform.position - _target.transform.forward * 2f;
                
                // The target point is 2 units behind the target's facing; a target at the origin
                // facing +z gives (0, 0, -2). The warp is skipped when the player is already
                // within 1 unit of that point.
                if (Vector3.Distance(_owner.transform.position, pos) > 1f)
                {
                    _owner.NavAgent.Warp(pos);
                }

                // Faces along the target-to-player direction, that is away from the target. The
                // look reversal after the animation turns this around.
                _owner.SetRotation(Quaternion.LookRotation(Vector3.Normalize(_owner.transform.position - _target.transform.position)), true, true);
                _owner.AnimationComponent.CrossFade(_animationName, 0.2f);

                // The strike waits for the trigger delay divided by AbilitySpeed, so a speed of 2
                // halves it.
                _currentTriggerDelay = _triggerDelay / AbilitySpeed;
            
                ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.chest.position, Quaternion.identity, true);

                _triggered          = true;
            }
            else if (!_hitTarget)
            {
                //ensure the target is still within strike range
                if (_target != null && !_target.IsDead() && Vector3.Distance(_target.collider.ClosestPointOnBounds(_owner.transform.position), _owner.transform.position) <= 5f)
                {
                    // The target must still be alive, with its collider's closest point within 5
                    // units of the player.
                    OnEnemyHit(_target);
                }
                // Marked even on a miss, so the strike is not retried.
                _hitTarget          = true;
            }
            else
            {
                // The final stage waits for the chosen animation to stop playing.
                if (!_owner.AnimationComponent.IsPlaying(_animationName))
                {
                    //Set the correct Look rotation after the animation has finished 
                    _owner.SetLookDirection(-_owner.transform.forward, true);
                
                    _isFinished     = true;
                    // OnDeactivate, when it runs with a target, writes the level's cooldown to the
                    // same field, so whichever runs later sets the value.
                    _cooldown       = 5f;
                }
            }
        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }
    }
    #endregion

    #region Damage

    protected void OnEnemyHit(CombatActor actor)
    {
        if (actor != null)
        {
            bool isCrit;
            // Damage comes from CalculateDamage using the current level's multiplier, which also
            // fills isCrit.
            int dmg     = CalculateDamage(GetDamageAmount(CurrentLevel), out isCrit);
            if (actor.WillTakeDamage(_owner, dmg))
            {
                if (actor is Enemy)
                {
                    ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position, (Enemy) actor);
                }

                // The damage is handed by reference to the owner's OnDamageInflicted instead of
                // being applied to the actor here.
                _owner.OnDamageInflicted(actor, this, ref dmg, isCrit, 1f);
                AudioManager.GetInstance().PlaySound(_owner.transform, ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_backStab") as AudioClip);

                // RandomRange(1, 2) picks the suffix of the bloody hit sound clip, which plays
                // with a random 0.85 to 1.15 value.
                int rand    = NGUITools.RandomRange(1, 2);
                AudioManager.GetInstance().PlaySound(actor.transform, ResourceManager.GetResource("Sounds/Global/all_action_sfx_bloodyHitSound_0" + rand) as AudioClip, 1f, Random.Range(0.85f, 1.15f));

                // The right-hand trail is attempted whenever blood is enabled. The left-hand trail
                // follows only when dual wielding and the right trail spawned.
                if (Constants.ENABLE_BLOOD)
                {
                    GameObject particle = ParticleManager.GetInstance().SpawnParticle("Particles/Jane_Backstab_BloodTrail_Right", _owner.mainHand.position, Quaternion.identity, true, _owner.mainHand);
                    if (particle)
                    {
                        // Zeroing the local rotation and position pins the effect onto the hand it
                        // is parented to.
                        particle.transform.localRotation   = Quaternion.identity;
                        particle.transform.localPosition   = Vector3.zero;

                        //add the extra blood to the left hand as well
                        if (_owner.PlayerStats.IsDualWielding)
                        {
                            particle                       = ParticleManager.GetInstance().SpawnParticle("Particles/Jane_Backstab_BloodTrail_Left", _owner.offHand.position, Quaternion.identity, true, _owner.offHand);
                            particle.transform.localRotation = Quaternion.identity;
                            particle.transform.localPosition = Vector3.zero;
                        }
                    }
                }
            }
        }
    }
}
#endregion
