/*
 * Base for enemy abilities that run on a cooldown and a trigger delay. Equip randomizes the
 * starting cooldown, IdleTick counts it down, and OnDeactivate restarts it. Subclasses drive
 * activation through OnActivate, ActiveTick and the _isFinished flag. The damage helpers roll
 * whole-number damage from the owner's stats.
 */
using UnityEngine;

public class EnemyAbility_Active : EnemyAbility {
    /// <summary>
    /// Cross-fade into an ability's animation, as the other enemy abilities pass it.
    /// </summary>
    protected const float ANIMATION_CROSSFADE_TIME = 0.2f;

    protected float _atkSpdCoeff;
    protected float _cooldown;
    protected float _currentCooldown;

    protected float _wpnDmgMod;
    protected DmgType _damageType;
    protected string _animationName;

    protected bool _triggered;

    protected float _triggerDelay;
    protected float _currentTriggerDelay;

    protected bool _isFinished;

    public EnemyAbility_Active() {}

    /// <summary>
    /// The owner's attack speed scaled by the ability's coefficient; it divides delays and sets the
    /// animation speed.
    /// </summary>
    protected float AbilitySpeed {
        get { return _owner.Stats.AttackSpeed*_atkSpdCoeff; }
    }

    public virtual bool IsOffCooldown {
        get { return _currentCooldown <= 0f; }
    }
    
    public float RemainingCooldown {
        get { return _currentCooldown; }
        set { _currentCooldown = value; }
    }

    public bool IsFinished {
        get { return _isFinished; }
    }

    public virtual void OnActivate() {
        
    }

    /// <summary>
    /// The cooldown restarts when the ability ends, not when it starts.
    /// </summary>
    public virtual void OnDeactivate() {
        _currentCooldown = _cooldown;
    }

    public virtual void IdleTick(float deltaTime) {
        // There is no floor, so the cooldown can go negative; IsOffCooldown still reads true.
        _currentCooldown -= deltaTime;
    }

    public virtual void ActiveTick(float deltaTime) {}

    public override void Equip() {
        base.Equip();
        // A random start between 0 and the full cooldown, so enemies equipped together have
        // different remaining cooldowns.
        _currentCooldown = Random.Range(0f, _cooldown);
    }

    protected int CalculateDamage(float wpnDmgMod, out bool isCrit) {
        // The minimum of 1 is applied before the crit multiplier.
        int damage = Mathf.Max(BaseCalculateDmg(wpnDmgMod), 1);
        
        isCrit = SoldaTia.RollForSuccess(_owner.Stats.CritChance/100f);
        if (isCrit) {
            damage = Mathf.RoundToInt(damage*(_owner.Stats.CritDamage/100f));
        }

        return damage;
    }

    protected int CalculateDamage(out bool isCrit) {
        return CalculateDamage(_wpnDmgMod, out isCrit);
    }

    protected int CalculateDamage_NoCrit(float wpnDmgMod) {
        int damage = Mathf.Max(BaseCalculateDmg(wpnDmgMod), 1);

        return damage;
    }

    protected int CalculateDamage_NoCrit() {
        return CalculateDamage_NoCrit(_wpnDmgMod);
    }

    protected int CalculateDamage_GuaranteedCrit(float wpnDmgMod) {
        // Always multiplied by CritDamage/100: a 20 base with 150 crit damage gives 30.
        float damage = Mathf.Max(BaseCalculateDmg(wpnDmgMod), 1)*(_owner.Stats.CritDamage/100f);

        return Mathf.RoundToInt(damage);
    }

    /// <summary>
    /// An integer is rolled between the truncated ends of the range, then the stat bonus is added
    /// (rounded), then the weapon modifier is applied. For example, a roll of 15 with Strength 20
    /// adds 3, giving 18; a modifier of 1.3 then gives RoundToInt(23.4) = 23.
    /// </summary>
    protected int BaseCalculateDmg(float wpnDmgMod) {
        Vector2 range = _owner.Stats.Damage;

        int damage = NGUITools.RandomRange((int)range.x, (int)range.y);

        switch (_abilityStat) {
            case AbilStat.STRENGTH:
                damage += Mathf.RoundToInt(damage*(_owner.Stats.Strength/100f));
                break;
            case AbilStat.DEXTERITY:
                damage += Mathf.RoundToInt(damage*(_owner.Stats.Dexterity/100f));
                break;
            case AbilStat.INTELLIGENCE:
                damage += Mathf.RoundToInt(damage*(_owner.Stats.Intelligence/100f));
                break;
            default:
                break;
        }

        damage = Mathf.RoundToInt(damage*wpnDmgMod);

        return damage;
    }
}
