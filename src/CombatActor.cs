using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AI;

// Actor which can attack and be attacked.
[RequireComponent(typeof(NavMeshAgent))]
public abstract class CombatActor : BaseActor
{
    #region Inspector Fields

    // These are important anchor points for FX and parenting
    public Transform lightprobeAnchor;
    public Transform head;
    public Transform chest;
    public Transform mainHand;
    public Transform offHand;
    public Transform characterCenter;
    public Transform aboveHead;
    public GameObject minimapIcon;

    #endregion

    #region Private Fields

    protected CombatActorStats _stats;

    protected string _name;

    protected float _currentHealth;
    protected float _currentEnergy;

    // Flags
    protected bool _isDead;

    // Animation Constants
    protected string ANIM_BATTLE_IDLE;
    protected string ANIM_HIT_REACTION;
    protected string ANIM_DEATH_01;
    protected string ANIM_DODGE;
    protected string ANIM_STUNNED;

    // Current Prepare or Cast Animation Duration
    protected float _currentAnimDelay;

    // Stun
    protected int _stunCount = 0;
    private ManagedCoroutine _knockbackRoutine;

    // Immune to these various CC Effects

    protected bool _immuneToSlow = false;
    protected bool _immuneToStun = false;
    protected bool _immuneToKnockback = false;
    protected bool _isImmortal = false;

    // SFX

    protected string[] _hitReactionSounds;

    #endregion

    #region Accessors

    // Stats of Actor
    public CombatActorStats Stats
    {
        get
        {
            return _stats;
        }
    }

    public string Name
    {
        get
        {
            return _name;
        }

        set
        {
            _name = value;
        }
    }

    // Whether or not this Actor is immune to slow
    public bool IsSlowImmune
    {
        get
        {
            return _immuneToSlow;
        }
    }

    // Whether or not this Actor is immune to stun
    public bool IsStunImmune
    {
        get
        {
            return _immuneToStun;
        }
    }

    // Whether or not this Actor is immune to knockback
    public bool IsKnockbackImmune
    {
        get
        {
            return _immuneToKnockback;
        }
    }

    public bool IsImmortal
    {
        get
        {
            return _isImmortal;
        }
    }

    #endregion

    #region Public Methods

    // Reduce the cooldowns of all active abilities by an amount
    public abstract void ReduceAllActiveCooldowns(float amount);

    // Returns true the damage will apply, false otherwise
    public abstract bool WillTakeDamage(CombatActor assailant, bool canDodge = true, bool canBlock = true);

    // Apply damage to this Actor
    public abstract int TakeDamage(CombatActor assailant, int rawDamage, BaseAbility.DmgType damageType, bool wasCrit = false, bool wasReflected = false, float armorPen = 0f);

    // Initializes members
    public override void Initialize()
    {
        base.Initialize();
        
        // Abilities are created after base.Initialize so that _navAgent and the animation names
        // are already set.
        InitializeAbilities();
    }

    protected override void InitializeAnimations()
    {
        // Requires at least Movement and Idle animations
        base.InitializeAnimations();

        ANIM_BATTLE_IDLE = "BattleIdle";
        ANIM_DEATH_01 = "Death01";
        ANIM_STUNNED = "Stunned";

        // Set some layers for upper body movements
        AnimationComponent[ANIM_DEATH_01].layer = 5;
        AnimationComponent[ANIM_STUNNED].layer = 4;
    }

    protected virtual void InitializeAbilities()
    { }

    public int GetCurrentHealth()
    {
        // Health is kept as a float and floored here, so 0.9 remaining health reads as 0.
        return Mathf.FloorToInt(_currentHealth);
    }

    public virtual void Knockback(Vector3 direction, float distance, float duration, DelegateBank.Void_CombatActor onFinish = null, bool stunDuringMovement = true, bool adjustRotation = true)
    {
        // Immune so don't knockback
        if (_immuneToKnockback)
        {
            // Immune actors show mitigation text and skip every step below, including onFinish, so
            // callers must not rely on that callback firing.
            InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.MITIGATION, this, Localization.instance.Get("combatText0"));
            return;
        }

        // Stop the Nav Agent
        if (_navAgent.hasPath)
            _navAgent.Stop();

        // Keep position updated but not rotation
        _navAgent.updatePosition = true;
        // The agent keeps moving the transform, but rotation is left to SetRotation inside the
        // routine so the actor faces back toward the push.
        _navAgent.updateRotation = false;

        // Start knockback routine
        // Don't want to start already running routine
        if (_knockbackRoutine == null || !_knockbackRoutine.IsRunning)
            _knockbackRoutine = ManagedCoroutine.Create(KnockbackRoutine(direction, distance, duration, onFinish, stunDuringMovement, adjustRotation));
    }

    // Routine that knocks this actor backwards
    private IEnumerator KnockbackRoutine(Vector3 direction, float distance, float duration, DelegateBank.Void_CombatActor onFinish, bool stunDuringMovement, bool adjustRotation)
    {
        // Increase stun stack
        if (stunDuringMovement)
            _stunCount++;

        // Setup positions
        Vector3 originalPos = transform.position;
        // The displacement is direction * distance, so a non-unit direction scales how far the
        // actor is pushed.
        Vector3 finalPos = originalPos + direction * distance;
        Vector3 prevPos = originalPos;

        // Setup fuzzy time variables
        float currentDur = 0f;
        // When duration is zero or less the loop never runs, so the actor does not move but
        // onFinish still fires.
        while (currentDur < duration)
        {
            currentDur += Time.deltaTime;
            float fuzzyTime = FuzzyLogic.IsItMax(currentDur, 0f, duration);

            Vector3 pos = Vector3.zero;
            pos.x = FuzzyLogic.Defuzzify(fuzzyTime, originalPos.x, finalPos.x);
            pos.y = FuzzyLogic.Defuzzify(fuzzyTime, originalPos.y, finalPos.y);
            pos.z = FuzzyLogic.Defuzzify(fuzzyTime, originalPos.z, finalPos.z);

            // Setup positions for this frame based on the direction
            // Use the nav agent to move us
            if (_navAgent.enabled)
                _navAgent.Move(pos - prevPos);
            else
                break; // Get out if agent is disabled (dying or something)

            // Set rotation
            if (adjustRotation) SetRotation(Quaternion.LookRotation(-direction));

            // Store as previous
            prevPos = pos;

            yield return null;
        }

        // Notify that the knockback has finished
        if (onFinish != null)
            onFinish(this);

        // Decrease stun stack
        if (stunDuringMovement)
            _stunCount--;

        yield return null;
    }

    // Return true if the actor has 0 health, false otherwise
    public bool IsDead()
    {
        return _isDead;
    }

    // Returns true the damage will apply, false otherwise
    // New flags added for any special care needed for some cases.
    public virtual bool WillTakeDamage(CombatActor assailant, int dmg, bool canDodge = true, bool canBlock = true, bool showPopup = true, bool doAccuracyCheck = true)
    {
        // The damage amount and showPopup are ignored here; overrides can use them. Without the
        // accuracy check no dodge or block is rolled and the hit lands.
        return !doAccuracyCheck || WillTakeDamage(assailant, canDodge, canBlock);
    }

    // Receive healing from another ACtor
    public virtual void ReceiveHealing(CombatActor healer, int healing, bool wasCrit = false)
    {
        // Apply
        _currentHealth = Mathf.Min(_currentHealth + healing, _stats.MaxHealth);
    }

    // Routine which tick/ heals over a given timespan.
    private IEnumerator ReceiveRepeatingHealing(CombatActor healer, float effectTime, int ticks, int minTickAmount, int maxTickAmount, string particleRef, Transform particleSpawnPos)
    {
        int i = 0;
        // ticks must be positive: zero gives a division by zero and an infinite interval, although
        // the loop then never runs.
        float timeBetweenTicks = effectTime / ticks;
        while (i < ticks)
        {
            // The integer Random.Range excludes its maximum, so a tick heals from min to max-1
            // (min when the two are equal).
            int randHeal = UnityEngine.Random.Range(minTickAmount, maxTickAmount);
            ReceiveHealing(healer, randHeal, false);
            i++;
            yield return new WaitForSeconds(timeBetweenTicks);
        }
    }

    // Start a routine that heals this obj periodically over a timespan
    public void StartRepeatingHealingRoutine(CombatActor healer, float effectTime, int ticks, int minTickAmount, int maxTickAmount, string particleRef, Transform particleSpawnPos)
    {
        ManagedCoroutine.Create(ReceiveRepeatingHealing(healer, effectTime, ticks, minTickAmount, maxTickAmount, particleRef, particleSpawnPos));
    }

    // Set/unset slow immunity
    public void SetSlowImmunity(bool tf)
    {
        _immuneToSlow = tf;
    }

    // Set/unset stun immunity
    public void SetStunImmunity(bool tf)
    {
        _immuneToStun = tf;
    }

    // Set/unset knockback immunity
    public void SetKnockbackImmunity(bool tf)
    {
        _immuneToKnockback = tf;
    }

    // Set/unset immortality
    public void SetImmortal(bool tf)
    {
        _isImmortal = tf;
    }

    // Add to the Actor's stun count
    public virtual void AddStun(bool playStunAnim = true)
    {
        _stunCount++;

        if (playStunAnim)
        {
            if (!AnimationComponent.IsPlaying(ANIM_STUNNED))
                AnimationComponent.CrossFade(ANIM_STUNNED, .2f);
        }
    }

    // Remove a stunCount on this actor.
    public virtual void RemoveStun()
    {
        // The count is not clamped, so an unmatched RemoveStun can make it negative and absorb a
        // later AddStun.
        _stunCount--;
    }

    // Check whether or not this actors stun count > 0
    public bool IsStunned()
    {
        return _stunCount > 0;
    }

    // Handles functionality for modifying Actor stats when a Buff is added
    public virtual void OnBuffAdded(Buff added) { }

    // Handles functionality for modifying Actor stats when a Buff is removed
    public virtual void OnBuffRemoved(Buff removed) { }

    // Handles functionality for modifying Actor stats when a Debuff is added
    public virtual void OnDebuffAdded(Debuff added) { }

    // Handles functionality for modifying Actor stats when a Debuff is removed
    public virtual void OnDebuffRemoved(Debuff removed) { }

    #endregion
}
