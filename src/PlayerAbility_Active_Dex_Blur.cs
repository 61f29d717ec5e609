/*
 * Runs a dexterity ability that holds the player in one frozen pose, draws them with a blur
 * material and lowers the time scale to 0.2. While nearby enemies are stunned, the player dashes
 * from a ring of six points through the starting spot, then every gathered enemy is struck at
 * once. OnActivate saves the start position, the six points, the enemies in range and the owner's
 * renderer materials. ActiveTick uses them for one dash per point and sets _isFinished after the
 * last dash. OnDeactivate restores the materials and releases the stuns and flags. The level
 * tables set both the activation values and the header strings for the current and next level.
 */
using AI;
using SWS;
using UnityEngine;


public class PlayerAbility_Active_Dex_Blur : PlayerAbility_Active
{
    /// <summary>
    /// Trail effect spawned in OnActivate and parented to the chest; OnDeactivate destroys it if it
    /// still exists.
    /// </summary>
    private GameObject _trail;

    /// <summary>
    /// Runs parallel to _ownerRenderers: slot i holds the material renderer i had before the swap,
    /// or null where that renderer was skipped. OnDeactivate writes each one back by the same
    /// index.
    /// </summary>
    private Material[] _originalMaterials;
    private Renderer[] _ownerRenderers;
    /// <summary>
    /// Radius in world units (15) used for the enemy search, the breakable search and the scale of
    /// the six dash points.
    /// </summary>
    private float _atkRadius;
    /// <summary>
    /// Enemies found at activation: they stay stunned for the whole ability, take damage once after
    /// the last dash, and are unstunned in OnDeactivate.
    /// </summary>
    private CombatActor[] _targetsInRange;

    /// <summary>
    /// Length of each dash in seconds (0.15); _currentMovementTime counts down from it for each
    /// dash.
    /// </summary>
    private float _movementTime;
    private float _currentMovementTime;
    /// <summary>
    /// Dash start points, copied from Hexagon once at activation so the owner's movement during the
    /// dashes does not shift them.
    /// </summary>
    private Vector3[] _movePoints;
    private Vector3 _center;
    /// <summary>
    /// End point of the current dash: 3 units past _center on the side opposite the current start
    /// point, so each dash passes through the center.
    /// </summary>
    private Vector3 _movePos;
    private int _movePointIdx;

    private UnityEngine.Object _trailResource
    {
        get
        {
            return ResourceManager.GetResource("Particles/Jane_ChargeTrail");
        }
    }

    private Material _blurMat
    {
        get
        {
            return (Material)ResourceManager.GetResource("Particles/Jane_Blur_Material");
        }
    }

    /// <summary>
    /// Builds six points from the owner's current position and facing, in the order front,
    /// front-right, front-left, back, back-right, back-left. The front and back points are at the
    /// full radius. The diagonals use half the sum of two unit axes, a vector about 0.707 long, so
    /// with radius 15 they lie about 10.6 units away.
    /// </summary>
    private Vector3[] Hexagon
    {
        get
        {
            Vector3 p0 = _owner.transform.position + (_owner.transform.forward * _atkRadius);
            Vector3 p1 = _owner.transform.position + (((_owner.transform.forward + _owner.transform.right) / 2) * _atkRadius);
            Vector3 p2 = _owner.transform.position + (((_owner.transform.forward - _owner.transform.right) / 2) * _atkRadius);
            Vector3 p3 = _owner.transform.position + (-_owner.transform.forward * _atkRadius);
            Vector3 p4 = _owner.transform.position + (((-_owner.transform.forward + _owner.transform.right) / 2) * _atkRadius);
            Vector3 p5 = _owner.transform.position + (((-_owner.transform.forward - _owner.transform.right) / 2) * _atkRadius);

            return new Vector3[] { p0, p1, p2, p3, p4, p5 };
        }
    }

    public override string Description
    {
        get
        {
            return Localization.instance.Get("blur_desc");
        }
    }

    public override string ModifiedByAmount
    {
        get
        {
            // Shows raw Dexterity as a percent; for example, Dexterity 40 gives "(+40%)".
            return "(+" + _owner.Stats.Dexterity.ToString("N0") + "%)";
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
            // Damage factors are stored as multipliers, so the value is scaled by 100 for display:
            // level 2 gives 9.0, shown as "900%".
            return _unlocked ? (GetDamageAmount(CurrentLevel) * 100f).ToString("N0") + "%" : "---";
        }
    }

    public override string Header1_Upgrade
    {
        get
        {
            if (!IsFullyUpgraded)
            {
                // A green color tag marks the next level's value when it is an improvement; for
                // damage that means higher, while the energy and cooldown headers below treat
                // lower as better.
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
            return Localization.instance.Get("abilityRadius");
        }
    }

    public override string Header2_Current
    {
        get
        {
            return _unlocked ? Localization.instance.Get("abilRadius_large") : "---";
        }
    }

    public override string Header2_Upgrade
    {
        get
        {
            return !IsFullyUpgraded ? Localization.instance.Get("abilRadius_large") : "N/A";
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
                    return "[00FF00]" + GetEnergyCost(NextLevel).ToString() + "[-]";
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
                    return "[00FF00]" + GetCooldown(NextLevel).ToString() + "[-]";
                }

                return GetCooldown(NextLevel).ToString();
            }

            return "N/A";
        }
    }

    public PlayerAbility_Active_Dex_Blur(PlayerActor owner)
    {
        _abilityStat = AbilStat.DEXTERITY;

        _damageType = DmgType.PHYSICAL;

        _owner = owner;
        _minimumLevelRequired = 10;

        _name = Localization.instance.Get("blur_name");
        _key = "Blur";

        _iconName = "pylon_GUI_icon_blur";

        _triggerDelay = 0.2f;
        _energyCost = 75;

        _mvmtSpdMod = 0.0f;
        _atkSpdCoeff = 3.0f;

        _triggerParticleReference = "Particles/Jane_Blur_Start";
        _impactParticleReference = "Particles/Jane_Blur_HitEffect";

        _atkRadius = 15f;

        _movementTime = 0.15f;
    }

    /// <summary>
    /// Weapon damage factor for levels 0 to 5; any other level falls back to the level 0 value,
    /// 5.0.
    /// </summary>
    private float GetDamageAmount(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 5.0f;
            case 1:
                return 7.0f;
            case 2:
                return 9.0f;
            case 3:
                return 11.0f;
            case 4:
                return 13.0f;
            case 5:
                return 16.5f;
        }
        return 5.0f;
    }

    /// <summary>
    /// Cooldown in seconds, from 60 down to 30 at level 5; levels outside 0 to 5 use 60.
    /// </summary>
    private float GetCooldown(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 60.0f;
            case 1:
                return 55.0f;
            case 2:
                return 50.0f;
            case 3:
                return 45.0f;
            case 4:
                return 40.0f;
            case 5:
                return 30.0f;
        }
        return 60.0f;
    }

    /// <summary>
    /// Energy cost from 75 down to 50 in steps of 5; levels outside 0 to 5 use 75.
    /// </summary>
    public int GetEnergyCost(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 75;
            case 1:
                return 70;
            case 2:
                return 65;
            case 3:
                return 60;
            case 4:
                return 55;
            case 5:
                return 50;
        }
        return 75;
    }

    public override void Equip()
    {
        base.Equip();
    }

    public override void Unequip()
    {
        base.Unequip();
        ResourceManager.ClearResource("Particles/Jane_Blur_Trail");
        ResourceManager.ClearResource("Particles/Jane_Blur_Material");
        _ownerRenderers = null;
        _originalMaterials = null;
    }

    public override void OnActivate()
    {
        // Set before base.OnActivate so this level's cost, not the constructor's 75, is in place
        // when the base call runs.
        _energyCost = GetEnergyCost(CurrentLevel);
        base.OnActivate();

        _owner.SheatheWeapons();

        // Speed 0 plus a fixed normalizedTime holds the animation on a single frame for the whole
        // ability; OnDeactivate stops it.
        _owner.AnimationComponent["DW_Obliterate"].speed = 0f;
        _owner.AnimationComponent.Play("DW_Obliterate");
        _owner.AnimationComponent["DW_Obliterate"].normalizedTime = 0.783333f;

        AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_blurMagicCircle_01"), 1f, 1f, 0f);

        // Save original materials so we can revert later
        _ownerRenderers = _owner.gameObject.GetComponentsInChildren<Renderer>();
        // Only mesh and skinned mesh renderers that have a material are swapped, and the minimap
        // icon keeps its look; every other slot of _originalMaterials stays null.
        _originalMaterials = new Material[_ownerRenderers.Length];
        if (_ownerRenderers != null && _ownerRenderers.Length > 0)
        {
            for (int i = 0; i < _ownerRenderers.Length; i++)
            {
                if (_ownerRenderers[i].sharedMaterial != null && _ownerRenderers[i].gameObject != _owner.minimapIcon)
                {
                    if (_ownerRenderers[i] is MeshRenderer || _ownerRenderers[i] is SkinnedMeshRenderer)
                    {
                        _originalMaterials[i] = _ownerRenderers[i].sharedMaterial;
                        // The saved sharedMaterial reference is the exact one that OnDeactivate
                        // assigns back.
                        _ownerRenderers[i].sharedMaterial = _blurMat;
                    }
                }
            }
        }

        ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.transform.position, Quaternion.identity, true, null, true);

        //particle for trail
        _trail = ParticleManager.GetInstance().SpawnParticle(_trailResource, _owner.chest.position, Quaternion.identity, null);
        if (_trail)
        {
            _trail.transform.parent = _owner.chest;
        }

        _owner.DisableEnergyRegen(true);
        CameraManager.GetInstance().Disable(true);
        _currentTriggerDelay = _triggerDelay;

        // Takes a snapshot of the points and the center now, because the owner's transform moves
        // during the dashes and Hexagon would then give different points.
        _movePoints = Hexagon;
        _movePointIdx = 0;

        _center = _owner.transform.position;
        // Example: with the owner at the origin facing +Z, point 0 is (0,0,15), so this dash ends
        // at (0,0,-3).
        _movePos = _center + (Vector3.Normalize(_center - _movePoints[_movePointIdx]) * 3.0f);

        // Enemies are gathered once around the starting spot; anything that enters the radius
        // later is neither stunned nor hit.
        _targetsInRange = ActorManager.GetInstance().GetAllEnemiesInRange(_center, _atkRadius);
        if (_targetsInRange != null)
        {
            for (int i = 0; i < _targetsInRange.Length; i++)
            {
                _targetsInRange[i].AddStun(true);
            }
        }

        // The owner cannot be hit and is taken off navigation while the ability sets the transform
        // directly.
        _owner.CannotBeHit = true;
        _owner.DisableNavAgent();
        _owner.LockLookDir(true);

        GameManager.SetTimeScale(0.2f, _triggerDelay);
        _isFinished = false;
    }

    public override void OnDeactivate()
    {
        // Restores the time scale and camera, then sets this level's cooldown before
        // base.OnDeactivate runs.
        GameManager.SetTimeScale(1.0f);
        CameraManager.GetInstance().Disable(false);
        _cooldown = GetCooldown(CurrentLevel);
        base.OnDeactivate();

        _owner.AnimationComponent.Stop("DW_Obliterate");

        // Writes back the saved materials using the same filters as the swap, skipping renderers
        // that now compare equal to null.
        if (_ownerRenderers != null && _ownerRenderers.Length > 0)
        {
            for (int i = 0; i < _ownerRenderers.Length; i++)
            {
                if (_ownerRenderers[i] != null && _ownerRenderers[i].gameObject != _owner.minimapIcon)
                {
                    if (_ownerRenderers[i] is MeshRenderer || _ownerRenderers[i] is SkinnedMeshRenderer)
                    {
                        _ownerRenderers[i].sharedMaterial = _originalMaterials[i];
                    }
                }
            }
        }
        _ownerRenderers = null;
        _originalMaterials = null;

        //destroying trail particle
        if (_trail) Object.Destroy(_trail);
        ParticleManager.GetInstance().SpawnParticle("Particles/Jane_Blur_End", _owner.transform.position, Quaternion.identity, true, null, true);


        _owner.CannotBeHit = false;
        _owner.DisableEnergyRegen(false);
        _owner.EnableNavAgent();
        _owner.LockLookDir(false);
        _owner.SetLookDirection(_owner.transform.forward, false);

        if (_targetsInRange != null)
        {
            for (int i = 0; i < _targetsInRange.Length; i++)
            {
                _targetsInRange[i].RemoveStun();
            }
        }

        // Clearing this state gives the next activation a fresh start.
        _triggered = false;
        _targetsInRange = null;
        _movePoints = null;
    }

    public override void ActiveTick(float deltaTime)
    {
        if (_isFinished)
        {
            return;
        }

        // Paused frames add no time; otherwise elapsed time is scaled by
        // GameManager.TimescaleOffset, and both the trigger delay and the dash timers count on
        // that scaled value.
        if (GameManager.isPaused)
        {
            deltaTime = 0.0f;
        }
        else
        {
            deltaTime = deltaTime * GameManager.TimescaleOffset;
        }

        // The first phase waits out the 0.2-second trigger delay; after that, the dashes run.
        if (_currentTriggerDelay <= 0.0f)
        {
            if (_currentMovementTime > 0.0f)
            {
                // A fraction derived from the time left in the dash drives a quadratic ease-in-out
                // on each axis, from the start point toward _movePos.
                float percentage = FuzzyLogic.IsItMin(_currentMovementTime, 0.0f, _movementTime, true);
                Vector3 pos = Vector3.zero;
                pos.x = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _movePoints[_movePointIdx].x, _movePos.x - _movePoints[_movePointIdx].x, percentage);
                pos.y = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _movePoints[_movePointIdx].y, _movePos.y - _movePoints[_movePointIdx].y, percentage);
                pos.z = SoldaTia.Ease(SoldaTia.EasingMode.EaseInOutQuad, _movePoints[_movePointIdx].z, _movePos.z - _movePoints[_movePointIdx].z, percentage);
                _owner.transform.position = pos;
                _currentMovementTime -= deltaTime;
            }
            else
            {
                // The current dash is over: move on to the next point, or, once the index passes
                // the sixth point, deliver the strike and finish.
                _movePointIdx += 1;
                if (_movePointIdx >= _movePoints.Length)
                {
                    // Each stored target is hit once, all in the same tick, after the dashes end.
                    if (_targetsInRange != null && _targetsInRange.Length > 0)
                    {
                        for (int i = 0; i < _targetsInRange.Length; i++)
                        {
                            OnEnemyHit(_targetsInRange[i]);
                        }
                    }

                    HitObjects();
                    // With _isFinished set, later ticks return at once; the cleanup waits for
                    // OnDeactivate.
                    _isFinished = true;
                    return;
                }
                // Teleports to the next point, faces the center, and starts a new 0.15-second dash
                // with a run sound.
                _owner.transform.position = _movePoints[_movePointIdx];
                _owner.transform.rotation = Quaternion.LookRotation(Vector3.Normalize(_center - _owner.transform.position));
                _movePos = _center + (Vector3.Normalize(_center - _movePoints[_movePointIdx]) * 3.0f);
                _currentMovementTime = _movementTime;
                AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Dex Abilities/Jane_Ability_sfx_blurRun_01"), 1f, 1f, 0f);
            }
        }
        else
        {
            _currentTriggerDelay -= deltaTime;
        }
    }

    protected void OnEnemyHit(CombatActor actor)
    {
        bool isCrit = false;
        // CalculateDamage turns this level's weapon factor into an integer amount and reports
        // whether the hit is a crit.
        int damage = CalculateDamage(GetDamageAmount(CurrentLevel), out isCrit);

        // The damage event and the impact effect only happen when WillTakeDamage accepts the hit.
        if (actor.WillTakeDamage(_owner, damage, true, true))
        {
            _owner.OnDamageInflicted(actor, this, ref damage, isCrit, 1f);
            ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, actor.chest.position, Quaternion.identity, true, null, true);
        }
    }

    private void HitObjects()
    {
        // Breakables are searched around the owner's final position after the last dash, not
        // around the starting center.
        _owner.SmashBreakables(ObjectManager.GetInstance().GetAllBreakablesInRange(_owner.transform.position, _atkRadius));
    }
}
