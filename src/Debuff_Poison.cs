using UnityEngine;

public class Debuff_Poison : Debuff {
    public const float POISON_WEAPON_DAMAGE = 20f;
    public const float DEFAULT_DURATION = 5f;
    /// <summary>
    /// Damage is applied once for each full TICK_INTERVAL of accumulated time.
    /// </summary>
    private const float TICK_INTERVAL = 1.0f;   //	Damage is dealt once per second

    //	Private Variables

    /// <summary>
    ///     multipled against assailant's weapon damage to deterine tick damage
    /// </summary>
    private Vector2 _assailantDmg;

    private float _currentTickInterval;

    #region Constructors

    /// <summary>
    ///     Assigns fields from parameters given
    /// </summary>
    /// <param name="affected">CombatActor afflicted by debuff</param>
    public Debuff_Poison(CombatActor affected, string particleReference, Transform particleParent) {
        _name = "Poison";
        _debuffType = Debuff.DebuffType.POISON;
        _duplicateResponse = DuplicateEffectResponse.REFRESH;
        _affectedActor = affected;
        // The affected actor is dereferenced here, so a null actor throws despite the null check
        // below.
        _affectedActorName = _affectedActor.name;
        _originalDuration = DEFAULT_DURATION;
        _duration = DEFAULT_DURATION;
        // Default power 0.20 deals one fifth of POISON_WEAPON_DAMAGE per tick.
        _power = .20f;
        _assailantDmg = new Vector2(POISON_WEAPON_DAMAGE, POISON_WEAPON_DAMAGE);
        _particleReference = particleReference != null ? particleReference : "Particles/Global_Poisoned";
        if (particleParent != null) {
            _particleParent = particleParent;
        } else {
            _particleParent = _affectedActor != null ? _affectedActor.aboveHead : null;
        }
    }

    /// <summary>
    ///     Assigns fields from parameters given
    /// </summary>
    /// <param name="affected">CombatActor afflicted by debuff</param>
    /// <param name="duration">float value in seconds debuff remains active</param>
    public Debuff_Poison(CombatActor affected, float duration, string particleReference, Transform particleParent) {
        _name = "Poison";
        _debuffType = Debuff.DebuffType.POISON;
        _duplicateResponse = DuplicateEffectResponse.REFRESH;
        _affectedActor = affected;
        _affectedActorName = _affectedActor.name;
        _originalDuration = duration;
        _duration = duration;
        _power = .20f;
        _assailantDmg = new Vector2(POISON_WEAPON_DAMAGE, POISON_WEAPON_DAMAGE);
        _particleReference = particleReference != null ? particleReference : "Particles/Global_Poisoned";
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
    public Debuff_Poison(CombatActor assailant, CombatActor affected, float duration, float power, string particleReference, Transform particleParent) {
        _name = "Poison";
        _debuffType = Debuff.DebuffType.POISON;
        _duplicateResponse = DuplicateEffectResponse.REFRESH;
        _affectedActor = affected;
        _affectedActorName = _affectedActor.name;
        _originalDuration = duration;
        _duration = duration;
        _power = power;
        _particleReference = particleReference != null ? particleReference : "Particles/Global_Poisoned";
        if (particleParent != null) {
            _particleParent = particleParent;
        } else {
            _particleParent = _affectedActor != null ? _affectedActor.aboveHead : null;
        }

        // A missing assailant leaves no damage range, so the poison starts finished and never
        // ticks.
        if (assailant != null) {
            _assailantDmg = assailant.Stats.Damage;
        } else {
            _isFinished = true;
        }
    }

    #endregion

    #region

    public override void OnAdd() {
        base.OnAdd();
        // Resets the accumulator so a re-added poison waits a full second before its first tick.
        _currentTickInterval = 0f;
    }

    public override void Tick(float deltaTime) {
        if (_isFinished) {
            return;
        }

        base.Tick(deltaTime);

        _currentTickInterval += deltaTime;
        if (_currentTickInterval >= TICK_INTERVAL) {
            // Example: range (10, 20) at power 0.2 rolls 2 to 4 per tick; results round to the
            // nearest int, and a roll under 0.5 deals 0.
            float damage = Random.Range(_assailantDmg.x, _assailantDmg.y) * _power;
            // Poison deals magical damage, where bleed deals physical damage.
            _affectedActor.TakeDamage(null, Mathf.RoundToInt(damage), BaseAbility.DmgType.MAGICAL, false, false, 0f);
            // Resetting to zero drops the overshoot, so one long frame gives at most one tick.
            _currentTickInterval = 0f;
        }
    }

    #endregion
}
