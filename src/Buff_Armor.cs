/*
 * Armor buff that raises the affected actor's armor stat by its power, passed as a percentage,
 * while it is active. It defaults to 35 for 10 seconds, and a repeat application is set to refresh
 * rather than stack.
 */
using UnityEngine;

public class Buff_Armor : Buff 
{
    public const float ARMOR_AMOUNT = 35.0f;
    const float MAX_DURATION = 10.0f;

    /// <summary>
    /// Every constructor reads affected.name, so affected must not be null. The overloads differ
    /// only in which of duration and power fall back to the defaults.
    /// </summary>
    public Buff_Armor(CombatActor affected, string particleReference)
        : base()
    {
        _name = "Bolstered";
        _buffType = BuffType.ARMOR;
        _duplicateResponse = DuplicateEffectResponse.REFRESH;

        _affectedActor = affected;
        _affectedActorName = affected.name;

        _originalDuration = MAX_DURATION;
        _duration = MAX_DURATION;

        _particleReference = particleReference;

        _power = ARMOR_AMOUNT;
    }

    public Buff_Armor(CombatActor affected, float duration, string particleReference)
        : base()
    {
        _name = "Bolstered";
        _buffType = BuffType.ARMOR;
        _duplicateResponse = DuplicateEffectResponse.REFRESH;

        _affectedActor = affected;
        _affectedActorName = affected.name;

        _originalDuration = duration;
        _duration = duration;

        _particleReference = particleReference;

        _power = ARMOR_AMOUNT;
    }

    public Buff_Armor(CombatActor affected, float duration, float power, string particleReference)
        : base()
    {
        _name = "Bolstered";
        _buffType = BuffType.ARMOR;
        _duplicateResponse = DuplicateEffectResponse.REFRESH;

        _affectedActor = affected;
        _affectedActorName = affected.name;

        _originalDuration = duration;
        _duration = duration;

        _particleReference = particleReference;

        _power = power;
    }

    public override void OnAdd()
    {
        base.OnAdd();


        if (_affectedActor)
        {
            // OnRemove subtracts the same _power, so _power must not change while the buff is
            // active or the armor stat would drift.
            _affectedActor.Stats.ModifyStat(LootManager.AffixType.Armor, _power, true);
        }
    }

    public override void OnRemove()
    {
        base.OnRemove();


        if (_affectedActor)
        {
            _affectedActor.Stats.ModifyStat(LootManager.AffixType.Armor, -_power, true);
        }
    }
}
