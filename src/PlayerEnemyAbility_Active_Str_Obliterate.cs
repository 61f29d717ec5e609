/*
 * Makes a PlayerEnemy leap at its target over half a second, land short of it, and stun the target
 * if it lies within the landing radius. Activation picks the animation, the landing point and the
 * radius by stance, and it freezes normal movement, blocks energy regeneration and makes the owner
 * unhittable. Each tick moves the nav agent along an interpolated path from the start point to the
 * landing point. On landing it spawns a shockwave sized to the hit radius, applies damage and
 * stun, and finishes. Deactivation undoes the flags and applies the level's cooldown. Energy cost,
 * cooldown and damage come from per-level tables.
 */
using UnityEngine;
using System;
using AI;

public class PlayerEnemyAbility_Active_Str_Obliterate : PlayerEnemyAbility_Active
{
    // Constants

    private const float STUN_DURATION = 3.0f;
    /// <summary>
    /// Length of the leap in seconds; ActiveTick lands the owner once the elapsed time reaches it.
    /// </summary>
    private const float JUMP_DURATION = 0.5f;

    // Fields
    private float _particleSpawnDist = 0.0f;
    /// <summary>
    /// Landing damage radius, which is also the radius of the shockwave effect; it is set per
    /// stance in OnActivate.
    /// </summary>
    private float _hitRadius = 0.0f;
    private Vector3 _originalPos;
    private Vector3 _finalPos;
    /// <summary>
    /// Last interpolated point, so each tick moves the agent by the change in the path rather than
    /// toward an absolute position.
    /// </summary>
    private Vector3 _prevPos;
    private Vector3 _particleSpawnPos;
    private float _jumpDuration = 0;

    // Constructor

    public PlayerEnemyAbility_Active_Str_Obliterate(PlayerEnemy owner)
    {
        // This
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.PHYSICAL;

        _owner = owner;
        _name = Localization.instance.Get("obliterate_name");
        _key = "Obliterate";
        _iconName = "pylon_GUI_icon_obliterate";
        _triggerDelay = 0.2f;
        _mvmtSpdMod = 1.0f;
        _atkSpdCoeff = 1.0f;
        _triggerParticleReference = null;
        _impactParticleReference = "Particles/Jane_Obliterate";
    }

    // Properties

    public override float DesiredRange
    {
        get
        {
            return 15.0f;
        }
    }

    public override float MaxRange
    {
        get
        {
            return 20.0f;
        }
    }

    public override float ShouldBeUsed
    {
        get
        {
            // Wants to be used when energy is within 10 of the cost and the cooldown is at most 5
            // s away, and only if the target is not already stunned; at level 0 this needs 65
            // energy.
            if (_owner.GetCurrentEnergy() >= GetEnergyCost(CurrentLevel) - 10 && _currentCooldown <= 5.0f)
            {
                if (!StatusEffectManager.GetInstance().ActorHasDebuff(_owner.Target, Debuff.DebuffType.STUN))
                {
                    return 1.0f;
                }
            }

            return 0.0f;
        }
    }

    private float GetDamageAmount(int breakpoint)
    {
        // Levels 0 to 5 index these tables; any other level falls back to the level 0 value.
        switch (breakpoint)
        {
            case 0:
                return 3.0f;
            case 1:
                return 4.0f;
            case 2:
                return 5.0f;
            case 3:
                return 6.0f;
            case 4:
                return 7.5f;
            case 5:
                return 9.0f;

            default:
                return 3.0f;
        }
    }

    private int GetEnergyCost(int breakpoint)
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

            default:
                return 75;
        }
    }

    private int GetCooldown(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 40;
            case 1:
                return 35;
            case 2:
                return 30;
            case 3:
                return 25;
            case 4:
                return 20;
            case 5:
                return 15;

            default:
                return 40;
        }
    }

    // Methods
    public override void Equip()
    {
        // Base
        base.Equip();
    }

    public override void OnActivate()
    {
        // A near-zero movement speed ends the ability before energy is charged or the base
        // activation runs; _triggered stays unset, so OnDeactivate then skips the cooldown.
        if (_owner.Stats.MovementSpeed <= 0.001f)
        {
            _isFinished = true;
            return;
        }

        _energyCost = GetEnergyCost(CurrentLevel);

        // Base
        base.OnActivate();

        // Marks a real activation so that OnDeactivate restores the owner's flags and applies the
        // cooldown.
        _triggered = true;
        if (_owner.PlayerEnemyStats.IsDualWielding)
        {
            _animationName = "DW_Obliterate";
        }
        else if (_owner.PlayerEnemyStats.IsUsingSwordAndShield)
        {
            _animationName = "1H_Obliterate";
        }
        else if (_owner.PlayerEnemyStats.IsUsingTwoHander)
        {
            _animationName = "2H_Obliterate";
        }
        // The leap clip plays at double speed.
        _owner.AnimationComponent[_animationName].speed = 2.0f;
        _owner.AnimationComponent.CrossFade(_animationName, 0.2f);
        _isFinished = false;

        AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Str Abilities/Jane_Ability_sfx_obliterate_jump_01"));

        _jumpDuration = 0;
        Vector3 targetPos = _owner.Target.transform.position;
        // These flags hold for the whole leap and are cleared together in OnDeactivate.
        _owner.CannotBeHit = true;
        _owner.DisableEnergyRegen(true);
        _owner.FreezeMovement(true);

        float particleDist = 0;
        if (_owner.PlayerEnemyStats.IsDualWielding)
        {
            particleDist = 1.2f;
            _hitRadius = 5.0f;
        }
        else if (_owner.PlayerEnemyStats.IsUsingSwordAndShield)
        {
            particleDist = 1.43f;
            _hitRadius = 5.0f;
        }
        else if (_owner.PlayerEnemyStats.IsUsingTwoHander)
        {
            particleDist = 1.5f;
            _hitRadius = 7.5f;
        }
        _particleSpawnDist = particleDist;

        // Lands _particleSpawnDist short of the target on the side the owner came from; an owner
        // at (10,0,0) with a two-hander and a target at the origin lands at (1.5,0,0).
        _finalPos = targetPos + Vector3.Normalize(_owner.transform.position - targetPos) * _particleSpawnDist;
        _originalPos = _owner.transform.position;
        // Only the height of the effect is fixed here; its x and z come from where the owner
        // actually ends up on landing.
        _particleSpawnPos.y = _finalPos.y;
        _prevPos = _originalPos;
    }

    public override void OnDeactivate()
    {
        // Without a real activation there is nothing to undo and no cooldown to apply.
        if (!_triggered)
        {
            return;
        }

        // The cooldown comes from the level table; level 2, for example, gives 30.
        _cooldown = GetCooldown(CurrentLevel);

        // Base
        base.OnDeactivate();

        _owner.DisableEnergyRegen(false);
        _owner.FreezeMovement(false);
        _owner.CannotBeHit = false;
        _triggered = false;
    }

    public override void ActiveTick(float deltaTime)
    {
        if (_isFinished)
        {
            return;
        }

        // Lerp Core Movement
        Vector3 dest = Vector3.zero;

        // The elapsed time over 0 to JUMP_DURATION is turned into a weight, which then blends each
        // axis between the start and landing points.
        float time = FuzzyLogic.IsItMax(_jumpDuration, 0.0f, JUMP_DURATION);
        dest.x = FuzzyLogic.Defuzzify(time, _originalPos.x, _finalPos.x);
        dest.y = FuzzyLogic.Defuzzify(time, _originalPos.y, _finalPos.y);
        dest.z = FuzzyLogic.Defuzzify(time, _originalPos.z, _finalPos.z);

        // The move is the difference from the previous interpolated point, so the agent follows
        // the path step by step without snapping to it.
        _owner.MoveNavAgent(dest - _prevPos, true);
        _prevPos = dest;

        _jumpDuration += deltaTime;

        // The landing runs once; setting _isFinished makes later ticks return early.
        if (_jumpDuration >= JUMP_DURATION)
        {
            // The owner's real position is used here because the nav agent may not have reached
            // the interpolated point exactly.
            _particleSpawnPos.x = _owner.transform.position.x;
            _particleSpawnPos.z = _owner.transform.position.z;

            GameObject obj = ParticleManager.GetInstance().SpawnParticle(_impactParticleReference, _particleSpawnPos, Quaternion.identity, true);

            Scaler[] scalers = obj != null ? obj.GetComponentsInChildren<Scaler>() : null;
            if (scalers != null && scalers.Length > 0)
            {
                for (int i = 0; i < scalers.Length; i++)
                {
                    // Only the first child named shockwave is resized, to the diameter of the hit
                    // radius: a two-hander's 7.5 gives 15.
                    if (scalers[i].gameObject.name == "shockwave")
                    {
                        scalers[i].endScale = new Vector3(_hitRadius * 2.0f, _hitRadius * 2.0f, _hitRadius * 2.0f);
                        break;
                    }
                }
            }

            HitEnemies();

            AudioManager.GetInstance().PlaySound(_owner.transform.position, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Str Abilities/Jane_Ability_sfx_obliterate_impact_01"), 1.0f, 1.4f);
            _isFinished = true;
        }
    }

    private void HitEnemies()
    {
		// Only the current target can be hit, and only if it lies within the landing radius.
		if (_owner.DistanceToTarget <= _hitRadius)
        {
            OnEnemyHit(_owner.Target);
        }
    }

	protected new void OnEnemyHit(CombatActor actor)
    {
		bool isCritical = false;
        // The damage factor comes from the level table, for example 5.0 at level 2.
        int damage = CalculateDamage(GetDamageAmount(CurrentLevel), out isCritical);
        if (actor.WillTakeDamage(_owner, damage, true))
        {
            _owner.OnDamageInflicted(actor, this, ref damage, isCritical);
            ParticleManager.GetInstance().SpawnBloodParticle(actor.chest.position);
            CameraManager.GetInstance().ShakeCamera(4, 1.5f, 0.2f);

            // The stun is applied only when the hit is accepted by WillTakeDamage.
            StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.STUN, STUN_DURATION);
        }
    }
}
