/*
 * Attack speed buff that adds its power, 50 by default, to the actor's raw attack speed as a flat
 * amount, for 10 seconds by default. A repeat application is set to replace any buff of the same
 * type.
 */
using UnityEngine;

public class Buff_AttackSpeed : Buff
{
    public const float SPEED_AMOUNT = 50.0f;
    const float MAX_DURATION = 10.0f;
    const int MAX_STACKS = 1;

    /// <summary>
    /// affected must not be null, because its name is read. The other overloads let the caller
    /// override the duration, and then the power as well.
    /// </summary>
    public Buff_AttackSpeed(CombatActor affected, string particleReference)
        : base()
    {
        _name = "Attack Speed";
        _buffType = BuffType.ATTACK_SPEED;
        _duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;

        _affectedActor = affected;
        _affectedActorName = affected.name;

        _originalDuration = MAX_DURATION;
        _duration = MAX_DURATION;

        _particleReference = particleReference;

        _power = SPEED_AMOUNT;
    }

    public Buff_AttackSpeed(CombatActor affected, float duration, string particleReference)
        : base()
    {
        _name = "Attack Speed";
        _buffType = BuffType.ATTACK_SPEED;
        _duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;

        _affectedActor = affected;
        _affectedActorName = affected.name;

        _originalDuration = duration;
        _duration = duration;

        _particleReference = particleReference;

        _power = SPEED_AMOUNT;
    }

    public Buff_AttackSpeed(CombatActor affected, float duration, float power, string particleReference)
        : base()
    {
        _name = "Attack Speed";
        _buffType = BuffType.ATTACK_SPEED;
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
            // The false flag makes this a flat change, not a percentage. OnRemove passes -_power,
            // so adding and then removing leaves the stat where it was.
            _affectedActor.Stats.ModifyStat(LootManager.AffixType.Raw_Attack_Speed, _power, false);
        }
    }

    public override void OnRemove()
    {
        base.OnRemove();


        if (_affectedActor)
        {
            // This runs after the base removal has already notified the actor that the buff is
            // gone.
            _affectedActor.Stats.ModifyStat(LootManager.AffixType.Raw_Attack_Speed, -_power, false);
        }
    }
}
