using UnityEngine;

public class Debuff_Bleed : Debuff {
    public const float BLEED_WEAPON_DAMAGE = 100f;
    public const float DEFAULT_DURATION = 5f;
    /// <summary>
    /// Tick damage is dealt once per full TICK_INTERVAL of accumulated time, so a 5 second bleed
    /// deals about five hits.
    /// </summary>
    private const float TICK_INTERVAL = 1.0f;   //	Damage is dealt once per second

    //	Private Variables

    /// <summary>
    ///     multipled against assailant's weapon damage to determine tick damage
    /// </summary>
    private Vector2 _assailantDmg;

    private float _currentTickInterval;

    #region Constructors

    /// <summary>
    ///     Constructor
    /// </summary>
    /// <param name="affected">CombatActor afflicted by debuff</param>
    /// <param name="particleReference">ParticleReference</param>
    /// <param name="particleParent">Transform</param>
    public Debuff_Bleed(CombatActor affected, string particleReference, Transform particleParent) {
        _name = "Bleed";
        _debuffType = Debuff.DebuffType.BLEED;
        _duplicateResponse = DuplicateEffectResponse.REFRESH;
        _affectedActor = affected;
        // _affectedActor is read without a null check here, so a null affected actor throws before
        // the particle fallback below can handle it.
        _affectedActorName = _affectedActor.name;
        _originalDuration = DEFAULT_DURATION;
        _duration = DEFAULT_DURATION;
        _power = 1.0f;
        _assailantDmg = new Vector2(BLEED_WEAPON_DAMAGE, BLEED_WEAPON_DAMAGE);
        _particleReference = particleReference != null ? particleReference : "Particles/Global_Bleeding";
        if (particleParent != null) {
            _particleParent = particleParent;
        } else {
            // With no parent given, the particle attaches above the head; SpawnParticle later
            // falls back to the actor's transform if this is still null.
            _particleParent = _affectedActor != null ? _affectedActor.aboveHead : null;
        }
    }

    /// <summary>
    ///     Constructor
    /// </summary>
    /// <param name="affected">CombatActor afflicted by debuff</param>
    /// <param name="duration">float value in seconds debuff remains active</param>
    /// <param name="particleReference">ParticleReference</param>
    /// <param name="particleParent">Transform</param>
    public Debuff_Bleed(CombatActor affected, float duration, string particleReference, Transform particleParent) {
        _name = "Bleed";
        _debuffType = Debuff.DebuffType.BLEED;
        _duplicateResponse = DuplicateEffectResponse.REFRESH;
        _affectedActor = affected;
        _affectedActorName = _affectedActor.name;
        _originalDuration = duration;
        _duration = duration;
        _power = 1.0f;
        _assailantDmg = new Vector2(BLEED_WEAPON_DAMAGE, BLEED_WEAPON_DAMAGE);
        _particleReference = particleReference != null ? particleReference : "Particles/Global_Bleeding";
        if (particleParent != null) {
            _particleParent = particleParent;
        } else {
            _particleParent = _affectedActor != null ? _affectedActor.aboveHead : null;
        }
    }

    /// <summary>
    ///     Constructor
    /// </summary>
    /// <param name="assailant">CombatActor responsible for inflicting debuff</param>
    /// <param name="affected">CombatActor afflicted by debuff</param>
    /// <param name="duration">float value in seconds debuff remains active</param>
    /// <param name="power">multiplied against assailant weapon damage to determine debuff tick damage</param>
    /// <param name="particleReference">ParticleReference</param>
    /// <param name="particleParent">Transform</param>
    public Debuff_Bleed(CombatActor assailant, CombatActor affected, float duration, float power, string particleReference, Transform particleParent) {
        _name = "Bleed";
        _debuffType = Debuff.DebuffType.BLEED;
        _duplicateResponse = DuplicateEffectResponse.REFRESH;
        _affectedActor = affected;
        _affectedActorName = _affectedActor.name;
        _originalDuration = duration;
        _duration = duration;
        _power = power;
        _particleReference = particleReference != null ? particleReference : "Particles/Global_Bleeding";
        if (particleParent != null) {
            _particleParent = particleParent;
        } else {
            _particleParent = _affectedActor != null ? _affectedActor.aboveHead : null;
        }

        // Without an assailant there is no damage range, so the debuff starts finished and Tick
        // never deals damage.
        if (assailant != null) {
            _assailantDmg = assailant.Stats.Damage;
        } else {
            _isFinished = true;
        }
    }

    #endregion

    #region IStatusEffect Methods

    public override void OnAdd() {
        base.OnAdd();
        // Resets the accumulator so a re-added bleed waits a full interval before its first hit.
        _currentTickInterval = 0f;
    }

    public override void Tick(float deltaTime) {
        if (_isFinished) {
            return;
        }

        // Duration handling runs in the base before damage, so a tick can still land on the frame
        // the debuff expires.
        base.Tick(deltaTime);

        _currentTickInterval += deltaTime;
        if (_currentTickInterval >= TICK_INTERVAL) {
            // Example: damage range (10, 20) with power 1.0 rolls 10 to 20 per tick; power 0.5
            // gives 5 to 10, rounded to the nearest int.
            float damage = Random.Range(_assailantDmg.x, _assailantDmg.y) * _power;
            _affectedActor.TakeDamage(null, Mathf.RoundToInt(damage), BaseAbility.DmgType.PHYSICAL, false, false, 0f);
            // Resetting to zero rather than subtracting drops any overshoot, so a long frame never
            // yields two hits at once.
            _currentTickInterval = 0f;
        }
    }

    #endregion
}
