using UnityEngine;

/// <summary>
/// A stackable stat debuff in which each stack adds the same reduction, up to a maximum. AddToStack
/// raises the count and, while the effect is active, swaps the applied total for the new one. The
/// stat therefore carries _power times _numStacks.
/// </summary>
public class Debuff_Stat_Stacking : Debuff_Stat {
    public Debuff_Stat_Stacking(string name,
        CombatActor affected,
        float duration,
        LootManager.AffixType statToModify,
        float modifyAmount,
        int numStacks,
        bool isPercentage,
        string particleReference,
        Transform particleParent) {
        _debuffType = Debuff.DebuffType.STAT;
        _duplicateResponse = DuplicateEffectResponse.STACK;
        _name = name;
        _affectedActor = affected;
        _affectedActorName = _affectedActor.name;
        _duration = duration;
        _originalDuration = duration;
        _modifiedStat = statToModify;
        _power = Mathf.Abs(modifyAmount);
        _isPercentage = isPercentage;
        _particleReference = particleReference;
        _particleParent = particleParent;
        // _numStacks starts at 1 from the base field, so the first application already counts as
        // one stack.
        _maxStacks = numStacks;
    }

    /// <summary>
    ///     Constructor - will last until cancelled by other means
    /// </summary>
    /// <param name="name"></param>
    /// <param name="affected"></param>
    /// <param name="statToModify"></param>
    /// <param name="modifyAmount"></param>
    /// <param name="numStacks"></param>
    /// <param name="isPercentage"></param>
    /// <param name="particleReference"></param>
    /// <param name="particleParent"></param>
    public Debuff_Stat_Stacking(string name,
        CombatActor affected,
        LootManager.AffixType statToModify,
        float modifyAmount,
        int numStacks,
        bool isPercentage,
        string particleReference,
        Transform particleParent) {
        _debuffType = Debuff.DebuffType.STAT;
        _duplicateResponse = DuplicateEffectResponse.STACK;
        _name = name;
        _affectedActor = affected;
        _affectedActorName = _affectedActor.name;
        _modifiedStat = statToModify;
        _power = Mathf.Abs(modifyAmount);
        _isPercentage = isPercentage;
        _particleReference = particleReference;
        _particleParent = particleParent;
        _lastsUntilCancelled = true;
        _maxStacks = numStacks;
    }

    public override void AddToStack() {
        // Once the count reaches _maxStacks, further stacks are dropped.
        if (_numStacks == _maxStacks) {
            return;
        }

        if (_isActive) {
            // Removing and then adding replaces the old total with the new one. With power 5 at 2
            // stacks, OnRemove gives back 10 and OnAdd takes 15, a net 5 more. The particle is
            // also destroyed and spawned again.
            OnRemove();

            ++_numStacks;

            OnAdd();

            Refresh();
        } else {
            // While the effect is inactive, only the count grows; the larger total is applied at
            // the next OnAdd.
            ++_numStacks;
        }
    }

    public override void OnAdd() {
        // These overrides do not call the base methods, so onAddEvent and onRemoveEvent are not
        // raised. This includes AddToStack's remove-and-add cycle.
        _isActive = true;
        SpawnParticle();

        if (_affectedActor) {
            _affectedActor.Stats.ModifyStat(_modifiedStat, -_power * _numStacks, _isPercentage);
        }
    }

    public override void OnRemove() {
        _isActive = false;
        DestroyParticle();

        if (_affectedActor) {
            _affectedActor.Stats.ModifyStat(_modifiedStat, _power * _numStacks, _isPercentage);
        }
    }
}
