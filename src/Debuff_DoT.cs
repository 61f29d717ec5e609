/*
 * Runs a caller-supplied function against the affected actor at a fixed interval, either until
 * cancelled or for a set duration. Tick adds up frame time and calls the trigger each time the
 * interval is reached. OnAdd must run first so that the running total starts at zero.
 */
using UnityEngine;

public class Debuff_DoT : Debuff {
    protected float _tickInterval;
    protected float _currentTickInterval;

    protected DelegateBank.Void_CombatActor _triggerFunction;

    /// <summary>
    ///     Constructor - will last until cancelled by other means
    /// </summary>
    /// <param name="name"></param>
    /// <param name="affected"></param>
    /// <param name="tickInterval"></param>
    /// <param name="triggerFunction"></param>
    /// <param name="particleReference"></param>
    /// <param name="particleParent"></param>
    public Debuff_DoT(string name, CombatActor affected, float tickInterval, DelegateBank.Void_CombatActor triggerFunction, string particleReference = null, Transform particleParent = null) {
        // The open-ended variant ignores a second application, and _lastsUntilCancelled marks it
        // as having no timed end.
        _debuffType = DebuffType.DoT;
        _duplicateResponse = DuplicateEffectResponse.IGNORE;
        _name = name;
        _affectedActor = affected;
        _affectedActorName = _affectedActor.name;
        _originalDuration = _duration;
        _tickInterval = tickInterval;
        _triggerFunction = triggerFunction;
        _particleReference = particleReference;
        _particleParent = particleParent;
        _lastsUntilCancelled = true;
    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="name"></param>
    /// <param name="affected"></param>
    /// <param name="duration"></param>
    /// <param name="tickInterval"></param>
    /// <param name="triggerFunction"></param>
    /// <param name="particleReference"></param>
    /// <param name="particleParent"></param>
    public Debuff_DoT(string name, CombatActor affected, float duration, float tickInterval, DelegateBank.Void_CombatActor triggerFunction, string particleReference = null, Transform particleParent = null) {
        _debuffType = DebuffType.DoT;
        // The timed variant refreshes when it is applied again, rather than ignoring the new
        // application.
        _duplicateResponse = DuplicateEffectResponse.REFRESH;
        _name = name;
        _affectedActor = affected;
        _affectedActorName = _affectedActor.name;
        _duration = duration;
        _originalDuration = _duration;
        _tickInterval = tickInterval;
        _triggerFunction = triggerFunction;
        _particleReference = particleReference;
        _particleParent = particleParent;
    }

    public override void OnAdd() {
        base.OnAdd();
        // The total is zeroed here, so the first trigger comes one full interval after the effect
        // is added.
        _currentTickInterval = 0f;
    }

    public override void Tick(float deltaTime) {
        if (_isFinished) {
            return;
        }

        base.Tick(deltaTime);

        _currentTickInterval += deltaTime;
        // Resetting to zero drops any overshoot. With a 1 second interval, frames of 0.6 and 0.6
        // reach 1.2, fire once, and the extra 0.2 is lost. Only one trigger fires per Tick, even
        // if deltaTime spans several intervals.
        if (_currentTickInterval >= _tickInterval) {
            // A null trigger is allowed; the timer still cycles and resets.
            if (_triggerFunction != null) {
                _triggerFunction(_affectedActor);
            }

            _currentTickInterval = 0f;
        }
    }
}
