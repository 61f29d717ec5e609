/*
 * Roots an actor by removing all of its movement speed as a percentage change, for a duration of 3
 * seconds unless one is given, and adds the speed back when removed. It uses the caller's particle
 * arguments with no default reference.
 */
using UnityEngine;

public class Debuff_Root : Debuff {
    private const float MAX_DURATION = 3f;

    #region Constructors

    public Debuff_Root(CombatActor affected, string particleReference, Transform particleParent) {
        _name = "Rooted";
        _debuffType = Debuff.DebuffType.ROOT;
        _duplicateResponse = DuplicateEffectResponse.REFRESH;
        _affectedActor = affected;
        _affectedActorName = affected != null ? affected.name : "nullName";
        _originalDuration = MAX_DURATION;
        _duration = MAX_DURATION;
        // A null reference means SpawnParticle shows nothing. A null parent falls back to the
        // actor's transform there.
        _particleReference = particleReference;
        _particleParent = particleParent;
    }

    public Debuff_Root(CombatActor affected, float duration, string particleReference, Transform particleParent) {
        _name = "Rooted";
        _debuffType = Debuff.DebuffType.ROOT;
        _duplicateResponse = DuplicateEffectResponse.REFRESH;
        _affectedActor = affected;
        _affectedActorName = affected != null ? affected.name : "nullName";
        _originalDuration = duration;
        _duration = duration;
        _particleReference = particleReference;
        _particleParent = particleParent;
    }

    #endregion

    #region

    public override void OnAdd() {
        base.OnAdd();

        if (_affectedActor) {
            // The -100 uses the percentage flag, and OnRemove's +100 undoes it.
            _affectedActor.Stats.ModifyStat(LootManager.AffixType.Movement_Speed, -100f, true);
        } else {
            // The IsFinished setter calls OnRemove, whose actor check then skips the restore.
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
