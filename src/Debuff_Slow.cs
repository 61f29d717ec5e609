/*
 * Slows an actor by a flat movement speed reduction, 40 by default or a caller-given power. It
 * lasts 5 seconds unless a duration is given, and the same amount is added back on removal.
 */
using UnityEngine;

public class Debuff_Slow : Debuff {
    public const float     MOVE_SPEED_DECREASE = 40f;

    private              const float MAX_DURATION = 5f;

    #region Constructors

    public Debuff_Slow(CombatActor affected, string particleReference, Transform particleParent) {
        _name = "Snared";
        _debuffType = Debuff.DebuffType.SLOW;
        // Declares REPLACE_BY_TYPE as its duplicate response, unlike the REFRESH used by the other
        // crowd-control debuffs here.
        _duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
        _affectedActor = affected;
        // affected must be non-null, because its name is read without a check.
        _affectedActorName = affected.name;
        _originalDuration = MAX_DURATION;
        _duration = MAX_DURATION;
        _particleReference = particleReference != null ? particleReference : "Particles/Slow";
         // Unlike Sleep or Stun, a null parent is kept as it is, so SpawnParticle places the
         // particle on the actor's transform.
         _particleParent = particleParent;
        _power = MOVE_SPEED_DECREASE;
    }

    public Debuff_Slow(CombatActor affected, float duration, string particleReference, Transform particleParent) {
        _name = "Snared";
        _debuffType = Debuff.DebuffType.SLOW;
        _duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
        _affectedActor = affected;
        _affectedActorName = affected.name;
        _originalDuration = duration;
        _duration = duration;
        _particleReference = particleReference != null ? particleReference : "Particles/Slow";
        _particleParent = particleParent;
        _power = MOVE_SPEED_DECREASE;
    }

    public Debuff_Slow(CombatActor affected, float duration, float power, string particleReference, Transform particleParent) {
        _name = "Snared";
        _debuffType = Debuff.DebuffType.SLOW;
        _duplicateResponse = DuplicateEffectResponse.REPLACE_BY_TYPE;
        _affectedActor = affected;
        _affectedActorName = affected.name;
        _originalDuration = duration;
        _duration = duration;
        _particleReference = particleReference != null ? particleReference : "Particles/Slow";
        _particleParent = particleParent;
        _power = power;
    }

    #endregion

    #region IStatusEffect Methods

    public override void OnAdd() {
        base.OnAdd();

        if (_affectedActor) {
            // The false flag makes this a flat change: a power of 40 lowers movement speed by 40,
            // not by 40 percent.
            _affectedActor.Stats.ModifyStat(LootManager.AffixType.Movement_Speed, -_power, false);
        }
    }

    public override void OnRemove() {
        base.OnRemove();

        if (_affectedActor) {
            // The restore uses the current _power, which has a public setter. If Power changes
            // while the effect is active, the add and remove no longer cancel.
            _affectedActor.Stats.ModifyStat(LootManager.AffixType.Movement_Speed, _power, false);
        }
    }

    #endregion
}
