/*
 * Intelligence-based magical ability that fires a projectile, which turns into a pulling area and
 * then explodes. Each activation spends the level's energy cost, marks the ability finished at
 * once, and hands the rest to a new VortexContainer kept in a static list. Each frame, the
 * container's routine eases a projectile 10 units toward an enemy, or straight ahead, over 0.5 s.
 * It then spawns an area effect and a trigger sphere that stuns and pulls non-boss enemies, grows
 * the area over 0.3 s, holds it for 2 s in all, and shrinks it over 0.3 s. Finally it explodes:
 * stuns are released, enemies within 10 units are damaged through the ability's OnEnemyHit and
 * knocked in a random direction, and breakables are smashed. The container then destroys its
 * trigger and removes itself from the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AI;
using UnityEngine;

public class PlayerAbility_Active_Int_Vortex : PlayerAbility_Active
{
    #region Variables
    /// <summary>
    /// Shared by every instance of the ability, so vortexes from repeated casts run side by side;
    /// each container removes itself when its routine ends.
    /// </summary>
    private static List<VortexContainer> _activeVortexes = new List<VortexContainer>();
    #endregion

    #region Constructor
    /// <summary>
    /// No animation name is set here. Both particle references are null, so Equip and Unequip skip
    /// them, and the container gets its own particle paths instead.
    /// </summary>
    public PlayerAbility_Active_Int_Vortex(PlayerActor owner)
    {
        _abilityStat = AbilStat.INTELLIGENCE;
        _damageType = DmgType.MAGICAL;
        _owner = owner;
        _minimumLevelRequired = 10;
        _name = Localization.instance.Get("vortex_name");
        _key = "Vortex";
        _iconName = "pylon_GUI_icon_Vortex";
        _triggerDelay = 0.2f;
        _mvmtSpdMod = 1f;
        _atkSpdCoeff = 1f;
        _triggerParticleReference = null;
        _impactParticleReference = null;
    }
    #endregion

    #region Properties
    public override string Description
    {
        get
        {
            return Localization.instance.Get("vortex_desc");
        }
    }

    public override string ModifiedByAmount
    {
        get
        {
            {
                return "(+" + _owner.Stats.Intelligence.ToString("N0") + "%)";
            }
        }
    }

    public override string Header1_Title
    {
        get
        {
            return Localization.instance.Get("abilityWeaponDmg");
        }
    }
    public override string Header1_Current
    {
        get
        {
            // The multipliers are large because they are applied once per enemy in the final
            // explosion; level 0's 7.5 shows as 750%.
            return _unlocked ? (GetDamageAmount(CurrentLevel) * 100f).ToString("N0") + "%" : "---";
        }
    }
    public override string Header1_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetDamageAmount(NextLevel) > GetDamageAmount(CurrentLevel))
                {
                    return "[00FF00]" + (GetDamageAmount(NextLevel) * 100f).ToString("N0") + "%[-]";
                }

                return (GetDamageAmount(NextLevel) * 100f).ToString("N0") + "%";
            }

            return "N/A";
        }
    }

    public override string Header2_Title
    {
        get
        {
            return Localization.instance.Get("abilityRange");
        }
    }

    public override string Header2_Current
    {
        get
        {
            return _unlocked ? Localization.instance.Get("abilRange_long") : "---";
        }
    }
    public override string Header2_Upgrade
    {
        get
        {
            return !IsFullyUpgraded ? Localization.instance.Get("abilRange_long") : "N/A";
        }
    }

    public override string Header3_Title
    {
        get
        {
            return Localization.instance.Get("abilityRadius");
        }
    }
    public override string Header3_Current
    {
        get
        {
            return _unlocked ? Localization.instance.Get("abilRadius_medium") : "---";
        }
    }

    public override string Header3_Upgrade
    {
        get
        {
            return !IsFullyUpgraded ? Localization.instance.Get("abilRadius_medium") : "N/A";
        }
    }

    public override string Header6_Current
    {
        get
        {
            return _unlocked ? GetEnergyCost(CurrentLevel).ToString() : "---";
        }
    }
    public override string Header6_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetEnergyCost(NextLevel) < GetEnergyCost(CurrentLevel))
                {
                    return "[00FF00]" + GetEnergyCost(NextLevel) + "[-]";
                }

                return GetEnergyCost(NextLevel).ToString();
            }

            return "N/A";
        }
    }

    public override string Header7_Current
    {
        get
        {
            return _unlocked ? GetCooldown(CurrentLevel).ToString() : "---";
        }
    }
    public override string Header7_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                if (GetCooldown(NextLevel) < GetCooldown(CurrentLevel))
                {
                    return "[00FF00]" + GetCooldown(NextLevel) + "[-]";
                }

                return GetCooldown(NextLevel).ToString();
            }

            return "N/A";
        }
    }
    #endregion

    #region Helper Functions
    /// <summary>
    /// Weapon damage multiplier for levels 0 to 5; other levels fall back to 7.5.
    /// </summary>
    private float GetDamageAmount(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                {
                    return 7.5f;
                }
            case 1:
                {
                    return 10f;
                }
            case 2:
                {
                    return 12.5f;
                }
            case 3:
                {
                    return 15f;
                }
            case 4:
                {
                    return 20f;
                }
            case 5:
                {
                    return 25f;
                }
        }

        return 7.5f;
    }

    /// <summary>
    /// Energy cost by level, from 75 down to 50; other levels cost 75.
    /// </summary>
    private int GetEnergyCost(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                {
                    return 75;
                }
            case 1:
                {
                    return 70;
                }
            case 2:
                {
                    return 65;
                }
            case 3:
                {
                    return 60;
                }
            case 4:
                {
                    return 55;
                }
            case 5:
                {
                    return 50;
                }
        }

        return 75;
    }

    /// <summary>
    /// Cooldown in seconds by level, from 90 down to 45; other levels use 90.
    /// </summary>
    private float GetCooldown(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                {
                    return 90;
                }
            case 1:
                {
                    return 80;
                }
            case 2:
                {
                    return 70;
                }
            case 3:
                {
                    return 60;
                }
            case 4:
                {
                    return 50;
                }
            case 5:
                {
                    return 45;
                }
        }

        return 90;
    }
    #endregion

    #region Ability Logic
    public override void OnActivate()
    {
        // Set before base.OnActivate so that the level's cost is the one spent.
        _energyCost = GetEnergyCost(CurrentLevel);

        base.OnActivate();
        _triggered = true;
        _owner.DrawWeapons();

        // The container receives the owner, its three particle paths, the _sphereTrigger resource
        // for its collider, and this ability's OnEnemyHit as the explosion callback.
        _activeVortexes.Add(new VortexContainer(_owner, "Particles/Jane_Vortex_Projectile", "Particles/Jane_Vortex_AoE", "Particles/Jane_Vortex_Explosion", _sphereTrigger, OnEnemyHit));

        AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Int Abilities/Jane_Ability_sfx_vortex"), 1f, 1f, 0f);
        // The ability is finished immediately because the container runs on its own; OnDeactivate
        // clears this flag again.
        _isFinished = true;
    }

    public override void OnDeactivate()
    {
        // Set before base.OnDeactivate so that the level's cooldown, less any reduction, is the
        // one that starts.
        _cooldown = GetCooldown(CurrentLevel);

        base.OnDeactivate();

        _triggered = false;
        _isFinished = false;
    }

    /// <summary>
    /// Explosion callback. Damage is rolled when the explosion happens, using the level current at
    /// that moment, and effects apply only when WillTakeDamage accepts the hit.
    /// </summary>
    protected void OnEnemyHit(CombatActor actor)
    {
        bool isCrit = false;
        int damage = CalculateDamage(GetDamageAmount(CurrentLevel), out isCrit);
        if (actor.WillTakeDamage(_owner, damage, true))
        {
            _owner.OnDamageInflicted(actor, this, ref damage, isCrit,1f);
            // The knockback direction is random on the horizontal plane, with each component in -1
            // to 1 and no normalizing; it covers 10 units over 0.4 s and has no completion
            // callback.
            actor.Knockback(new Vector3(UnityEngine.Random.Range(-1.0f,1.0f),0,UnityEngine.Random.Range(-1.0f,1.0f)),10f,0.4f,null,true);
        }
    }

    /// <summary>
    /// Called by a container at the end of its routine.
    /// </summary>
    public static void RemoveActiveVortex(VortexContainer vortex)
    {
        _activeVortexes.Remove(vortex);
    }
    #endregion
}

/// <summary>
/// A single cast's vortex: it owns its spawned objects and victim list and drives its own lifetime.
/// </summary>
public class VortexContainer
{
    #region Container Variables
    /// <summary>
    /// MOVEMENT_TIME is the projectile flight and SCALE_TIME each grow and shrink. VORTEX_RANGE is
    /// both the flight distance and the explosion radius, and VORTEX_PULL_POWER is the pull speed
    /// in units per second.
    /// </summary>
    private const float MOVEMENT_TIME = 0.5f;
    private const float SCALE_TIME = 0.3f;
    private const float VORTEX_RANGE = 10f;
    private const float VORTEX_PULL_POWER = 13f;

    /// <summary>
    /// Enemies stunned on entry; each appears once, so its stun is removed once at the end.
    /// </summary>
    private List<CombatActor> _victims;

    private DelegateBank.Void_CombatActor _onEnemyHit;

    private GameObject _projectile;
    private GameObject _aoe;
    private GameObject _sphereCollider;

    private string _vortexRef;
    private string _explosionRef;

    /// <summary>
    /// Prefab instantiated as the trigger sphere when the projectile lands.
    /// </summary>
    private UnityEngine.Object _sphereColliderResource;

    /// <summary>
    /// Start and end of the projectile flight; _finalPos is also the center of the area and the
    /// explosion.
    /// </summary>
    private Vector3 _originalPos;
    private Vector3 _finalPos;

    /// <summary>
    /// Phase flags: flight, then area lifetime, then shrink and explode; _vortexFinished ends the
    /// routine.
    /// </summary>
    private bool _vortexFinished;
    private bool _projectileDone;
    private bool _aoeDone;
    #endregion

    #region Container Constructor
    public VortexContainer(PlayerActor owner, string projectileRef, string vortexRef, string explodeRef, UnityEngine.Object sphereColliderResource, DelegateBank.Void_CombatActor onEnemyHit)
    {
        _vortexRef = vortexRef;
        _explosionRef = explodeRef;
        _sphereColliderResource = sphereColliderResource;

        // The projectile starts 2 units in front of the owner's character center, the same point
        // stored as _originalPos.
        _projectile = ParticleManager.GetInstance().SpawnParticle(projectileRef, owner.characterCenter.position + owner.transform.forward*2, Quaternion.identity, true);

        _originalPos = owner.characterCenter.position + owner.transform.forward*2;
        // If the actor manager returns an enemy, the flight aims from the owner's position toward
        // it; otherwise it follows the owner's facing. Example with no enemy: an owner facing +z
        // with its center at (0,1,0) gives a start of (0,1,2) and an end of (0,1,12).
        CombatActor enemy = ActorManager.GetInstance().GetEnemyBestLineOfSight(owner.transform.position, owner.transform.forward, -1, 20f);
        Vector3 dir = owner.transform.forward;
        if (enemy != null)
        {
            dir = Vector3.Normalize(enemy.transform.position - owner.transform.position);
        }
        _finalPos = _originalPos + dir * VORTEX_RANGE;
        _onEnemyHit = onEnemyHit;

        _victims = new List<CombatActor>();

        // The routine is handed to ManagedCoroutine.Create and advances one step per frame through
        // its yield.
        ManagedCoroutine.Create(TickRoutine());
    }
    #endregion

    #region Container Logic
    /// <summary>
    /// Trigger entry callback: stuns a non-boss Enemy once and records it so the stun can be
    /// released later.
    /// </summary>
    private void VortexEnter(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        CombatActor enemy = obj.GetComponent<CombatActor>();
        if (enemy && !_victims.Contains(enemy) && enemy is Enemy && ((Enemy)enemy).difficulty != Enemy.EnemyDifficulty.Boss)
        {
            enemy.AddStun();
            _victims.Add(enemy);
        }
    }

    /// <summary>
    /// Trigger pull callback: moves a non-boss Enemy toward the area center by VORTEX_PULL_POWER
    /// times the frame time, e.g. 13 * 0.02 = 0.26 units at 50 fps. The argument is a displacement,
    /// because the current position is added and then subtracted.
    /// </summary>
    private void VortexPull(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        CombatActor enemy = obj.GetComponent<CombatActor>();
        if (enemy && enemy is Enemy && ((Enemy)enemy).difficulty != Enemy.EnemyDifficulty.Boss)
        {
            enemy.MoveNavAgent((enemy.transform.position + Vector3.Normalize(_aoe.transform.position - enemy.transform.position) * VORTEX_PULL_POWER * Time.deltaTime) - enemy.transform.position);
        }
    }

    /// <summary>
    /// moveDuration is reused: it counts flight time up, then is set to 2 s and counted down as the
    /// area's lifetime. scaleDuration drives the grow and is reset for the shrink.
    /// </summary>
    private IEnumerator TickRoutine()
    {
        float moveDuration = 0;
        float scaleDuration = 0;

        while (!_vortexFinished)
        {
            float deltaTime = Time.deltaTime;
            if (!_projectileDone)
            {
                moveDuration += deltaTime;

                Vector3 pos = Vector3.zero;

                // fuzzyTime comes from elapsed flight against MOVEMENT_TIME and is fed to an
                // ease-out curve on each axis, running from the start position by the full offset
                // to the end.
                float fuzzyTime = FuzzyLogic.IsItMax(moveDuration, 0, MOVEMENT_TIME);
                pos.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, _originalPos.x, _finalPos.x - _originalPos.x, fuzzyTime);
                pos.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, _originalPos.y, _finalPos.y - _originalPos.y, fuzzyTime);
                pos.z = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, _originalPos.z, _finalPos.z - _originalPos.z, fuzzyTime);

                _projectile.transform.position = pos;

                if (moveDuration >= MOVEMENT_TIME)
                {
                    _projectileDone = true;
                    // From here moveDuration holds the area's remaining lifetime of 2 s, which
                    // includes the 0.3 s grow.
                    moveDuration = 2f;

                    _aoe = ParticleManager.GetInstance().SpawnParticle(_vortexRef, _finalPos, Quaternion.identity, true);
                    // The area starts at a tenth of full scale and grows in the next phase.
                    _aoe.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

                    // The trigger sphere is created at the landing point with VortexEnter and
                    // VortexPull as callbacks, a size of 20 on each axis, and the player attack
                    // layer.
                    _sphereCollider = (GameObject)UnityEngine.Object.Instantiate(_sphereColliderResource, _finalPos, Quaternion.identity);
                    _sphereCollider.GetComponent<AbilityTrigger>().Activate(VortexEnter, VortexPull, null, new Vector3(20f, 20f, 20f), Constants.PLAYER_ATTACK_LAYER);
                }
            }
            else if (!_aoeDone)
            {
                // Once the lifetime runs out the shrink phase begins, with scaleDuration restarted
                // from 0.
                if (moveDuration <= 0)
                {
                    _aoeDone = true;
                    scaleDuration = 0;
                }
                else
                {
                    moveDuration -= deltaTime;
                    // Grows from 0.1 toward 1.0 scale during the first SCALE_TIME of the lifetime;
                    // after that the scale is left unchanged.
                    if (scaleDuration < SCALE_TIME)
                    {
                        Vector3 scale = Vector3.one;


                        float fuzzyTime = FuzzyLogic.IsItMax(scaleDuration, 0, SCALE_TIME);
                        scale.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, 0.1f, 0.9f, fuzzyTime);
                        scale.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, 0.1f, 0.9f, fuzzyTime);
                        scale.z = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, 0.1f, 0.9f, fuzzyTime);

                        _aoe.transform.localScale = scale;
                        scaleDuration += deltaTime;
                    }
                }
            }
            else
            {
                // Shrinks from 1.0 toward 0.1 over SCALE_TIME, then explodes on the following
                // frame.
                if (scaleDuration < SCALE_TIME)
                {
                    Vector3 scale = Vector3.one;

                    float fuzzyTime = FuzzyLogic.IsItMax(scaleDuration, 0, SCALE_TIME);
                    scale.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, 1f, -0.9f, fuzzyTime);
                    scale.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, 1f, -0.9f, fuzzyTime);
                    scale.z = SoldaTia.Ease(SoldaTia.EasingMode.EaseOutQuad, 1f, -0.9f, fuzzyTime);

                    _aoe.transform.localScale = scale;
                    scaleDuration += deltaTime;
                }
                else
                {
                    // Stuns are released before damage; enemies and breakables around _finalPos
                    // are then hit once.
                    ParticleManager.GetInstance().SpawnParticle(_explosionRef, _finalPos, Quaternion.identity, true);

                    if (_victims.Count > 0)
                    {
                        for (int i = 0; i < _victims.Count; ++i)
                        {
                            _victims[i].RemoveStun();
                        }
                    }

                    HitEnemies();
                    HitObjects();

                    _vortexFinished = true;
                }
            }

            yield return null;
        }

        // Only the trigger sphere is destroyed here; the projectile and area references are just
        // cleared.
        if (_sphereCollider)
        {
            GameObject.Destroy(_sphereCollider);
        }

        _projectile = null;
        _aoe = null;
        _sphereColliderResource = null;
        _victims = null;
        _onEnemyHit = null;
        // Removing the container from the static list is the last step, after the routine's loop
        // has ended.
        PlayerAbility_Active_Int_Vortex.RemoveActiveVortex(this);
    }

    /// <summary>
    /// Each enemy within VORTEX_RANGE of the landing point is passed to the ability's callback; a
    /// null or empty result does nothing.
    /// </summary>
    private void HitEnemies()
    {
        if (_onEnemyHit != null)
        {
            CombatActor[] enemiesInRange = ActorManager.GetInstance().GetAllEnemiesInRange(_finalPos, VORTEX_RANGE);

            if (enemiesInRange != null && enemiesInRange.Length > 0)
            {
                for (int i = 0; i < enemiesInRange.Length; ++i)
                {
                    if (_onEnemyHit != null)
                    {
                        _onEnemyHit(enemiesInRange[i]);
                    }
                }
            }
        }
    }

    private void HitObjects()
    {
        // Breakables within VORTEX_RANGE of the landing point are smashed through
        // ActorManager.Player, since the container keeps no owner reference.
        ActorManager.Player.SmashBreakables(ObjectManager.GetInstance().GetAllBreakablesInRange(_finalPos, VORTEX_RANGE));
    }
    #endregion
}
