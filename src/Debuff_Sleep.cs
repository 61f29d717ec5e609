/*
 * Puts an actor to sleep by applying a stun on add and removing it on remove. The effect lasts 10
 * seconds unless a duration is given.
 */
using UnityEngine;

public class Debuff_Sleep : Debuff {
    /// <summary>
    /// Default length in seconds, used when no duration is passed.
    /// </summary>
    private const float MAX_DURATION = 10f;

    #region Constructors

    public Debuff_Sleep(CombatActor affected, string particleReference, Transform particleParent) {
        _name = "Sleep";
        _debuffType = Debuff.DebuffType.SLEEP;
        _duplicateResponse = DuplicateEffectResponse.REFRESH;
        _affectedActor = affected;
        // affected must be non-null, because its name is read here without a check.
        _affectedActorName = _affectedActor.name;
        _originalDuration = MAX_DURATION;
        _duration = MAX_DURATION;
        // Without a caller reference, the global sleep particle is used. It is placed above the
        // actor's head unless a parent is given. If aboveHead is null, SpawnParticle later falls
        // back to the actor's transform.
        _particleReference = particleReference != null ? particleReference : "Particles/Global_Sleep";
        if (particleParent != null) {
            _particleParent = particleParent;
        } else {
            _particleParent = _affectedActor != null ? _affectedActor.aboveHead : null;
        }
    }

    public Debuff_Sleep(CombatActor affected, float duration, string particleReference, Transform particleParent) {
        _name = "Sleep";
        _debuffType = Debuff.DebuffType.SLEEP;
        _duplicateResponse = DuplicateEffectResponse.REFRESH;
        _affectedActor = affected;
        _affectedActorName = _affectedActor.name;
        _originalDuration = duration;
        _duration = duration;
        _particleReference = particleReference != null ? particleReference : "Particles/Global_Sleep";
        if (particleParent != null) {
            _particleParent = particleParent;
        } else {
            _particleParent = _affectedActor != null ? _affectedActor.aboveHead : null;
        }
    }

    #endregion

    #region IStatusEffect Methods

    public override void OnAdd() {
        base.OnAdd();

        if (_affectedActor) {
            // Each AddStun here is matched by one RemoveStun in OnRemove.
            _affectedActor.AddStun(true);
        }
    }

    public override void OnRemove() {
        base.OnRemove();

        if (_affectedActor) {
            _affectedActor.RemoveStun();
        }
    }

    #endregion
}
