/*
 * Crit buff that adds its power, 35 by default, to the actor's raw crit chance as a flat amount,
 * for 10 seconds by default. A repeat application replaces any buff of the same type.
 */
using UnityEngine;

public class Buff_Crit : Buff
{
    public const float CRIT_AMOUNT = 35.0f;
    const float MAX_DURATION = 10.0f;

    /// <summary>
    /// affected must not be null, because its name is read. The later overloads override the
    /// duration, and then the power as well.
    /// </summary>
    public Buff_Crit(CombatActor affected, string particleReference)
        : base()
    {
        _name = "Critical Hit Chance";
        _buffType = BuffType.CRIT;
        _duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;

        _affectedActor = affected;
        _affectedActorName = affected.name;

        _originalDuration = MAX_DURATION;
        _duration = MAX_DURATION;

        _particleReference = particleReference;

        _power = CRIT_AMOUNT;
    }

    public Buff_Crit(CombatActor affected, float duration, string particleReference)
        : base()
    {
        _name = "Critical Hit Chance";
        _buffType = BuffType.CRIT;
        _duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;

        _affectedActor = affected;
        _affectedActorName = affected.name;

        _originalDuration = duration;
        _duration = duration;

        _particleReference = particleReference;

        _power = CRIT_AMOUNT;
    }

    public Buff_Crit(CombatActor affected, float duration, float power, string particleReference)
        : base()
    {
        _name = "Critical Hit Chance";
        _buffType = BuffType.CRIT;
        _duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;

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
            // With PlayerEnemyStats this lands in the raw crit chance container's buffValue.
            // CritChance adds that value directly on top of the rating-based part, so 35 means 35
            // more points.
            _affectedActor.Stats.ModifyStat(LootManager.AffixType.Raw_Crit_Chance, _power, false);
        }
    }

    public override void OnRemove()
    {
        base.OnRemove();


        if (_affectedActor)
        {
            // Subtracting the same _power undoes exactly what OnAdd applied.
            _affectedActor.Stats.ModifyStat(LootManager.AffixType.Raw_Crit_Chance, -_power, false);
        }
    }
}
