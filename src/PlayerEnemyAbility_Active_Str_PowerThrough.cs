/*
 * Lets a PlayerEnemy give itself a 10-second shield buff whose strength grows with ability level
 * and Strength. The energy cost and the cooldown are looked up from per-level tables at activation
 * and at deactivation. The ability finishes in the same call that applies the buff.
 */
using UnityEngine;

public class PlayerEnemyAbility_Active_Str_PowerThrough : PlayerEnemyAbility_Active
{
    // Constants
    private const float BUFF_DURATION = 10.0f;

    // Constructor
    public PlayerEnemyAbility_Active_Str_PowerThrough(PlayerEnemy owner)
    {
        // This
        _abilityStat = AbilStat.STRENGTH;
        _damageType = DmgType.NONE;

        _owner = owner;
        _name = Localization.instance.Get("protection_name");
        _key = "Protection";
        _iconName = "pylon_GUI_icon_protection";
        _triggerDelay = 0.0f;
        _energyCost = 50;
        _mvmtSpdMod = 1.0f;
        _atkSpdCoeff = 1.0f;
        _triggerParticleReference = "Particles/PowerThrough";
        _impactParticleReference = null;
        _statCoefficient = 0.01f;
    }

    // Propertis

    public override float MaxRange
    {
        get
        {
            return 25.0f;
        }
    }

    public override float ShouldBeUsed
    {
        get
        {
            // Wants to be used when energy is within 5 of the cost and the cooldown is at most 2 s
            // away; at level 0 this needs 45 energy.
            if (_owner.GetCurrentEnergy() >= GetEnergyCost(CurrentLevel) - 5 && _currentCooldown <= 2.0f)
            {
                return 1.0f;
            }

            return 0.0f;
        }
    }


    /// <summary>
    /// Levels 0 to 5 index these tables; any other level falls back to the level 0 value.
    /// </summary>
    public float GetDamageAbsorption(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 25.0f;
            case 1:
                return 35.0f;
            case 2:
                return 45.0f;
            case 3:
                return 55.0f;
            case 4:
                return 65.0f;
            case 5:
                return 75.0f;

            default:
                return 25.0f;
        }
    }

    public float GetCooldown(int breakpoint)
    {
        switch (breakpoint)
        {
            case 0:
                return 30.0f;
            case 1:
                return 28.0f;
            case 2:
                return 26.0f;
            case 3:
                return 24.0f;
            case 4:
                return 22.0f;
            case 5:
                return 20.0f;

            default:
                return 30.0f;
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

    // Methods
    public override void Equip()
    {
        // Base
        base.Equip();
    }

    public override void OnActivate()
    {
        // The cost replaces the constructor's 50 with the value for the current level before the
        // base activation runs.
        _energyCost = GetEnergyCost(CurrentLevel);

        // Base
        base.OnActivate();

        TriggerBuff();
        _triggered = true;
        // The buff is applied at once, so the ability is marked finished in the same call.
        _isFinished = true;
    }

    public override void OnDeactivate()
    {
        // The cooldown falls by 2 s per level, from 30 down to 20.
        _cooldown = GetCooldown(CurrentLevel);

        // Base
        base.OnDeactivate();

        _triggered = false;
    }

    private void TriggerBuff()
    {
        // The absorption percentage plus 1% of Strength, as a fraction: level 0 with Strength 100
        // gives (25 + 1) / 100 = 0.26.
        float mult = (GetDamageAbsorption(CurrentLevel) + (_owner.Stats.Strength * _statCoefficient)) /100f;
        StatusEffectManager.GetInstance().AddBuff(_owner, Buff.BuffType.SHIELD, BUFF_DURATION, mult, _triggerParticleReference);

        AudioManager.GetInstance().PlaySound(_owner.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane/Str Abilities/Jane_Ability_sfx_protection_01"));
    }
}
