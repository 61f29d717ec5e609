/*
 * Base class for elite enemy modifiers. Equip spawns a coloured aura effect that follows the
 * owner, and Unequip destroys it. Subclasses override the Tick, OnTargetHit, OnTakeDamage and
 * OnDeath hooks and share the cooldown fields and the two damage helpers. Damage comes from the
 * owner's stats: a weapon modifier and a stat bonus scale the owner's damage range before the
 * roll.
 */
using UnityEngine;

public abstract class EliteAbility : EnemyAbility {
    protected float _cooldown;
    protected float _currentCooldown;

    protected bool _auraIsActive;
    protected GameObject _aura;

    protected EliteAbility() {}

    /// <summary>
    /// Black aura by default; each elite subclass overrides this with its own colour.
    /// </summary>
    public virtual UnityEngine.Object AuraResource {
        get { return ResourceManager.GetResource("Particles/Aura_Black"); }
    }

    public bool IsOffCooldown {
        get { return _currentCooldown <= 0f; }
    }

    public bool AuraIsActive {
        get { return _auraIsActive; }
    }

    public virtual void Tick(float deltaTime) {}

    public virtual void OnTargetHit(CombatActor target) {}

    public virtual void OnTakeDamage(CombatActor assailant, int dmg) {}

    public virtual void OnDeath() {}

    public override void Equip() {
        base.Equip();
        // Spawned 0.5 units above the owner and parented to the owner's transform, so it moves
        // with the owner. ShowAura and HideAura dereference _aura, so Equip must run before them.
        _aura = ParticleManager.GetInstance().SpawnParticle(AuraResource, new Vector3(_owner.transform.position.x, _owner.transform.position.y + 0.5f, _owner.transform.position.z), Quaternion.identity, _owner.transform);
    }

    public override void Unequip() {
        base.Unequip();
        Object.Destroy(_aura);
    }

    public void ShowAura() {
        _auraIsActive = true;
        // The flag is always updated, but SetActive is called only when the object's state
        // actually differs.
        if (!_aura.activeSelf) {
            _aura.SetActive(true);
        }
    }

    public void HideAura() {
        _auraIsActive = false;
        if (_aura.activeSelf) {
            _aura.SetActive(false);
        }
    }

    /// <summary>
    /// The owner's damage range is scaled first by wpnDmgMod, then by the chosen stat as a
    /// percentage. For example, range (10,20) with mod 2 gives (20,40); Strength 50 adds 50%,
    /// giving (30,60). A float is drawn from that range, floored, and clamped to at least 1. On a
    /// crit, a CritDamage of 150 turns 45 into RoundToInt(67.5) = 68.
    /// </summary>
    protected int CalculateDamage(float wpnDmgMod, out bool isCrit) {
        Vector2 range = _owner.Stats.Damage;
        range *= wpnDmgMod;
        
        switch (_abilityStat) {
            case AbilStat.STRENGTH:
                range += range*(_owner.Stats.Strength/100f);
                break;
            case AbilStat.DEXTERITY:
                range += range*(_owner.Stats.Dexterity/100f);
                break;
            case AbilStat.INTELLIGENCE:
                range += range*(_owner.Stats.Intelligence/100f);
                break;
            // With no matching stat the range keeps only the weapon modifier.
            default:
                break;
        }

        int damage = Mathf.Max(Mathf.FloorToInt(Random.Range(range.x, range.y)), 1);
        
        isCrit = SoldaTia.RollForSuccess(_owner.Stats.CritChance/100f);
        if (isCrit) {
            damage = Mathf.RoundToInt(damage*(_owner.Stats.CritDamage/100f));
        }

        return damage;
    }
    
    /// <summary>
    /// Same range and roll as CalculateDamage, but with no crit roll, so the result is the floored
    /// draw (minimum 1).
    /// </summary>
    protected int CalculateDamage_NoCrit(float wpnDmgMod) {
        Vector2 range = _owner.Stats.Damage;
        range *= wpnDmgMod;

        switch (_abilityStat) {
            case AbilStat.STRENGTH:
                range += range*(_owner.Stats.Strength/100f);
                break;
            case AbilStat.DEXTERITY:
                range += range*(_owner.Stats.Dexterity/100f);
                break;
            case AbilStat.INTELLIGENCE:
                range += range*(_owner.Stats.Intelligence/100f);
                break;
            default:
                break;
        }

        int damage = Mathf.Max(Mathf.FloorToInt(Random.Range(range.x, range.y)), 1);
        return damage;
    }
}
