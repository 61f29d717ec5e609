/*
 * Lowers one chosen stat of an actor by a fixed amount, flat or percentage, either for a duration
 * or until cancelled, and reverses the change on removal. OnAdd subtracts _power from the stat and
 * OnRemove adds the same value back. The stat therefore returns to its prior value only if _power
 * is unchanged between the two calls.
 */
using UnityEngine;

public class Debuff_Stat : Debuff {
    protected LootManager.AffixType _modifiedStat;
    protected bool _isPercentage;

    /// <summary>
    /// Lets Debuff_Stat_Stacking set every field itself, without this class's assignments.
    /// </summary>
    protected Debuff_Stat() { }

    public Debuff_Stat(string name,
        CombatActor affected,
        float duration,
        LootManager.AffixType statToModify,
        float modifyAmount,
        bool isPercentage,
        string particleReference,
        Transform particleParent) {
        _debuffType = Debuff.DebuffType.STAT;
        _duplicateResponse = DuplicateEffectResponse.REPLACE;
        _name = name;
        _affectedActor = affected;
        // affected must be non-null, because its name is read unchecked.
        _affectedActorName = _affectedActor.name;
        _duration = duration;
        _originalDuration = duration;
        _modifiedStat = statToModify;
        // The sign of modifyAmount is dropped, so the effect is always a decrease: 15 and -15 both
        // lower the stat by 15.
        _power = Mathf.Abs(modifyAmount);
        _isPercentage = isPercentage;
        _particleReference = particleReference;
        _particleParent = particleParent;
    }

    /// <summary>
    ///     Constructor - will last until cancelled by other means
    /// </summary>
    /// <param name="name"></param>
    /// <param name="affected"></param>
    /// <param name="statToModify"></param>
    /// <param name="modifyAmount"></param>
    /// <param name="isPercentage"></param>
    /// <param name="particleReference"></param>
    /// <param name="particleParent"></param>
    public Debuff_Stat(string name,
        CombatActor affected,
        LootManager.AffixType statToModify,
        float modifyAmount,
        bool isPercentage,
        string particleReference,
        Transform particleParent) {
        _debuffType = Debuff.DebuffType.STAT;
        _duplicateResponse = DuplicateEffectResponse.REPLACE;
        _name = name;
        _affectedActor = affected;
        _affectedActorName = _affectedActor.name;
        _modifiedStat = statToModify;
        _power = Mathf.Abs(modifyAmount);
        _isPercentage = isPercentage;
        _particleReference = particleReference;
        _particleParent = particleParent;
        // No duration is set here; the flag alone marks the effect as open-ended.
        _lastsUntilCancelled = true;
    }

    public override void OnAdd() {
        base.OnAdd();

        if (_affectedActor) {
            _affectedActor.Stats.ModifyStat(_modifiedStat, -_power, _isPercentage);
        }
    }

    public override void OnRemove() {
        base.OnRemove();

        if (_affectedActor) {
            _affectedActor.Stats.ModifyStat(_modifiedStat, _power, _isPercentage);
        }
    }
}
