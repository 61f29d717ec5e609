/*
 * Base for timed or open-ended effects on a combat actor, tracking the effect's settings, its
 * active and finished state, and one reusable particle. OnAdd marks the effect active, spawns the
 * particle and raises onAddEvent. OnRemove reverses this and raises onRemoveEvent. Setting
 * IsFinished to true calls OnRemove once.
 */
using UnityEngine;

public abstract class StatusEffect {
    /// <summary>
    /// Each constructor picks one of these, and it is exposed read-only through DuplicateResponse.
    /// </summary>
    public enum DuplicateEffectResponse {
        IGNORE,
        REPLACE,
        REPLACE_BY_TYPE,
        STACK,
        REFRESH
    }

    protected              bool                   _isActive;
    protected              bool                   _isFinished;
    protected              DuplicateEffectResponse _duplicateResponse;
    protected              int                    _maxStacks;

    protected              string       _name;
    protected              CombatActor  _affectedActor;
    protected              string       _affectedActorName;
    protected              float        _power;
    protected              float        _duration;
    protected              float        _originalDuration;
    protected              Transform    _particleParent;
    protected              string       _particleReference;
    protected              ReuseableParticle _particleEffect;

    protected              bool         _lastsUntilCancelled;

    /// <summary>
    /// Defaults to 1, so effects that multiply by the stack count apply one unit unless stacked.
    /// </summary>
    protected              int          _numStacks = 1;

    protected StatusEffect() { }

    public event System.Action onAddEvent;
    public event System.Action onRemoveEvent;

    public string Name {
        get {
            return _name;
        }
    }

    public CombatActor AffectedActor {
        get {
            return _affectedActor;
        }
    }

    public string AffectedActorName {
        get {
            return _affectedActorName;
        }
    }

    public float Duration {
        get {
            return _duration;
        }
    }

    public float Power {
        get {
            return _power;
        }
        // Subclasses undo their changes with the current _power, so changing it while the effect
        // is active leaves the add and remove unbalanced.
        set {
            _power = value;
        }
    }

    public DuplicateEffectResponse DuplicateResponse {
        get {
            return _duplicateResponse;
        }
    }

    public int MaxStacks {
        get {
            return _maxStacks;
        }
    }

    public int NumStacks {
        get {
            return _numStacks;
        }
    }

    public bool IsFinished {
        get {
            return _isFinished;
        }
        set {
            // Only the change to true calls OnRemove, so setting it twice removes once, and
            // setting it back to false does not re-add. Writing _isFinished directly, as some
            // constructors do, skips OnRemove.
            if (_isFinished != value) {
                _isFinished = value;
                if (_isFinished) {
                    OnRemove();
                }
            }
        }
    }

    public bool LastsUntilCancelled {
        get {
            return _lastsUntilCancelled;
        }
    }

    public virtual void OnAdd() {
        _isActive = true;
        SpawnParticle();

        if (onAddEvent != null) {
            onAddEvent();
        }
    }

    public virtual void OnRemove() {
        _isActive = false;
        DestroyParticle();

        if (onRemoveEvent != null) {
            onRemoveEvent();
        }
    }

    public void DestroyParticle() {
        if (_particleEffect != null) {
            _particleEffect.Stop();
            _particleEffect = null;
        }
    }

    protected void SpawnParticle() {
        // This stops a second particle from spawning when OnAdd runs again. DestroyParticle clears
        // the field, so a later add spawns a fresh one.
        if (_particleEffect != null) {
            return;
        }

        if (_particleParent == null && _affectedActor != null) {
            _particleParent = _affectedActor.transform;
        }

        // Both a parent and a reference are needed; with a null reference, no particle appears.
        if (_particleParent != null && _particleReference != null) {
            GameObject particle = ParticleManager.GetInstance().SpawnParticle(_particleReference, _particleParent.transform.position, Quaternion.identity, true, _particleParent, true);
            // The lookup yields null if the spawn returns nothing, so DestroyParticle stays a
            // no-op.
            _particleEffect = particle != null ? particle.GetComponent<ReuseableParticle>() : null;
        }
    }
}
