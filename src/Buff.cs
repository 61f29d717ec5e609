/*
 * Base class for beneficial status effects on a CombatActor, built on StatusEffect. Subclass
 * constructors fill in the type, duration and power. Tick counts the duration down by the time it
 * is given and flags the buff finished. The add, remove, stack and refresh hooks report the buff
 * to the affected actor through OnBuffAdded and OnBuffRemoved.
 */
using UnityEngine;

public abstract class Buff : StatusEffect
{
    public enum BuffType
    {
        NONE,
        HEAL_OVER_TIME,
        SPRINT,
        SHIELD,
        STAT_BONUS,
        LEECH,
        HEALING_BOMB,
        ARMOR,
        ENERGY_REDUCTION,
        DODGE,
        ATTACK_SPEED,
        UNIQUE,
        CRIT,
        ENERGY_REGEN,
        GOLD_BONUS,
        BOSS_DMG,
        GOD_MODE
    }

    // Every buff needs a buff type..
    protected BuffType _buffType;
    /// <summary>
    /// Tooltip text exposed through Description; it stays unset unless a subclass assigns it.
    /// </summary>
    protected string _description;

    public BuffType TypeOfBuff
    {
        get
        {
            return _buffType;
        }
    }

    //-------------------------------
    // TICK
    //-------------------------------
    public virtual void Tick(float deltaTime)
    {
        // Buffs that last until cancelled never lose duration and never finish here. Others finish
        // once the remaining time reaches zero or below: 0.01 left minus a 0.016 step gives -0.006
        // and sets IsFinished.
        if (!_lastsUntilCancelled)
        {
            _duration -= deltaTime;

            if (_duration <= 0)
            {
                IsFinished = true;
            }
        }
    }

    //-------------------------------
    // ON ADD
    //-------------------------------
    public override void OnAdd()
    {
        base.OnAdd();

        if (_affectedActor != null)
        {
            _affectedActor.OnBuffAdded(this);
        }
    }

    //-------------------------------
    // ON REMOVE
    //-------------------------------
    public override void OnRemove()
    {
        if (_affectedActor != null)
        {
            _affectedActor.OnBuffRemoved(this);
        }
        base.OnRemove();
    }

    //-------------------------------
    // ADD TO STACK
    //-------------------------------
    public virtual void AddToStack()
    {
        // At the stack cap nothing happens; below it the actor is notified again, and this method
        // itself does not change _numStacks.
        if (_numStacks == _maxStacks)
            return;

        if (_affectedActor != null)
        {
            _affectedActor.OnBuffAdded(this);
        }
    }

    //-------------------------------
    // REFRESH DURATION
    //-------------------------------
    public virtual void Refresh()
    {
        // Restores the full original duration, so 2 s left on a 10 s buff goes back to 10 s, and
        // notifies the actor again as if the buff were newly added.
        _duration = _originalDuration;

        if (_affectedActor != null)
        {
            _affectedActor.OnBuffAdded(this);
        }
    }

    //-------------------------------
    // CONDITIONAL EFFECT
    // MAIN USE: poison effects that deal more damage at < 25% HP
    // E.G. < X HP => Y damage
    //-------------------------------
    public virtual int TriggerConditionalEffect_Int(int conditionInt)
    {
        return 0;
    }
    


    public string Description
    {
        get { return _description; }
    }
}
