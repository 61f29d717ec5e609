/*
 * Stuns an actor for a duration shortened by its ReducedMovementImpairs percentage, plays a stun
 * sound when applied, and lifts the stun on removal. OnAdd stores the unreduced duration before
 * cutting it, and Refresh recomputes from that stored value.
 */
using UnityEngine;

public class Debuff_Stun : Debuff {
    private const float MAX_DURATION = 3f;
    /// <summary>
    /// Holds the duration before reduction. It is set in OnAdd, so Refresh depends on OnAdd having
    /// run first.
    /// </summary>
    private float _unreducedDuration;

    #region Constructors

    public Debuff_Stun(CombatActor affected, string particleReference, Transform particleParent) {
        _name = "Stun";
        _debuffType = Debuff.DebuffType.STUN;
        _duplicateResponse = DuplicateEffectResponse.REFRESH;
        _affectedActor = affected;
        _affectedActorName = _affectedActor.name;
        _originalDuration = MAX_DURATION;
        _duration = MAX_DURATION;
        _particleReference = particleReference != null ? particleReference : "Particles/Stunned";
        if (particleParent != null) {
            _particleParent = particleParent;
        } else {
            _particleParent = _affectedActor != null ? _affectedActor.aboveHead : null;
        }
    }

    public Debuff_Stun(CombatActor affected, float duration, string particleReference, Transform particleParent) {
        _name = "Stun";
        _debuffType = Debuff.DebuffType.STUN;
        _duplicateResponse = DuplicateEffectResponse.REFRESH;
        _affectedActor = affected;
        _affectedActorName = _affectedActor.name;
        _originalDuration = duration;
        _duration = duration;
        _particleReference = particleReference != null ? particleReference : "Particles/Stunned";
        if (particleParent != null) {
            _particleParent = particleParent;
        } else {
            _particleParent = _affectedActor != null ? _affectedActor.aboveHead : null;
        }
    }

    #endregion

    #region IStatusEffect Methods

    public override void OnAdd() {
        // The full length is saved first so that later refreshes start from it; a 10 second stun
        // at 50 becomes 5 here.
        _unreducedDuration = _originalDuration;
        // The stat is read before the null check below, so this step needs a non-null actor. At
        // 100 or more, the duration drops to zero or below.
        _originalDuration -= _originalDuration * (_affectedActor.Stats.ReducedMovementImpairs / 100f);
        _duration = _originalDuration;

        // This runs after the duration is set, so onAddEvent listeners already see the reduced
        // value.
        base.OnAdd();
        if (_affectedActor) {
            _affectedActor.AddStun(true);
            // The sound plays at the player's transform rather than the stunned actor's.
            AudioManager.GetInstance().PlaySound(
                ActorManager.Player.transform,
                (AudioClip)ResourceManager.GetResource("Sounds/Global/alll_action_sfx_stun"),
                1f,
                Random.Range(0.85f, 1.15f),
                0f);
        }
    }

    public override void OnRemove() {
        base.OnRemove();
        if (_affectedActor) {
            _affectedActor.RemoveStun();
        }
    }

    public override void Refresh() {
        // The reduction applies to the unreduced value, so each refresh gives the same result: 3
        // seconds at 20 gives 2.4 every time.
        _originalDuration = _unreducedDuration - _unreducedDuration * (_affectedActor.Stats.ReducedMovementImpairs / 100f);
        base.Refresh();
    }

    #endregion
}
