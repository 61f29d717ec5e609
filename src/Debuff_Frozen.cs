/*
 * Freezes an actor by cutting its movement speed by 100 percent for a duration, 3 seconds by
 * default, and restores the speed on removal. A frost particle is shown on the actor's transform.
 */
using UnityEngine;

public class Debuff_Frozen : Debuff {
    private const float MAX_DURATION = 3f;

    #region Constructors

    public Debuff_Frozen(CombatActor affected) {
        _name = "Frozen";
        _debuffType = Debuff.DebuffType.FROZEN;
        _duplicateResponse = DuplicateEffectResponse.REFRESH;
        _affectedActor = affected;
        // A null actor is tolerated here; OnAdd then ends the effect.
        _affectedActorName = affected != null ? affected.name : "nullName";
        _originalDuration = MAX_DURATION;
        _duration = MAX_DURATION;
        _particleReference = "Particles/Debuff_Frozen";
        _particleParent = affected != null ? affected.transform : null;
    }

    public Debuff_Frozen(CombatActor affected, float duration) {
        _name = "Frozen";
        _debuffType = Debuff.DebuffType.FROZEN;
        _duplicateResponse = DuplicateEffectResponse.REFRESH;
        _affectedActor = affected;
        _affectedActorName = affected != null ? affected.name : "nullName";
        _originalDuration = duration;
        _duration = duration;
        _particleReference = "Particles/Debuff_Frozen";
        _particleParent = affected != null ? affected.transform : null;
    }

    #endregion

    #region IStatusEffect Methods

    public override void OnAdd() {
        base.OnAdd();

        if (_affectedActor) {
            // The true flag makes the -100 a percentage change. OnRemove adds the same 100 back,
            // so the two must stay paired.
            _affectedActor.Stats.ModifyStat(LootManager.AffixType.Movement_Speed, -100f, true);
        } else {
            // Going through the IsFinished setter also runs OnRemove, which skips the stat restore
            // because there is no actor.
            IsFinished = true;
        }
    }

    public override void OnRemove() {
        base.OnRemove();

        if (_affectedActor) {
            _affectedActor.Stats.ModifyStat(LootManager.AffixType.Movement_Speed, 100f, true);
        }
    }

    #endregion
}
