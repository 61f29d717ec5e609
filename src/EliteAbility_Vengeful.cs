/*
 * White-aura elite. It adds up the damage it takes. For each 10% of max health lost, it adds a
 * stack to a damage buff and to an armor buff (built with the values 10 and 5) and shows an
 * effect.
 */
using UnityEngine;

public class EliteAbility_Vengeful : EliteAbility {
    public EliteAbility_Vengeful(Enemy owner) {
        _owner = owner;

        _name = "Elite Vengeful";
        _description = "Vengeful Ability For Elites";

        _triggerParticleReference = "Particles/Elite_Vengeful";
    }

    //Properties

    public override Object AuraResource {
        get { return ResourceManager.GetResource("Particles/Aura_White"); }
    }

    //Fields

    private int _totalHealthLost;

    //Functions

    public override void OnTakeDamage(CombatActor assailant, int dmg) {
        // The running total persists between hits; the surplus over each threshold carries
        // forward.
        _totalHealthLost += dmg;

        // For example, with 300 max health the threshold is 30. Hits of 25 and then 20 total 45,
        // which triggers once and leaves 15. A single hit of 70 also triggers only once, leaving
        // 40, so the next hit triggers again.
        if (_totalHealthLost >= Mathf.RoundToInt(_owner.Stats.MaxHealth*0.1f)) {
            _totalHealthLost -= Mathf.RoundToInt(_owner.Stats.MaxHealth*0.1f);

            StatusEffectManager.GetInstance().AddBuff(
                new Buff_Stat_Stacking(
                    "Vengeful_Damage",
                    _owner,
                    LootManager.AffixType.Damage,
                    10f,
                    5,
                    true
                )
            );

            StatusEffectManager.GetInstance().AddBuff(
                new Buff_Stat_Stacking(
                    "Vengeful_Armor",
                    _owner,
                    LootManager.AffixType.Armor,
                    10f,
                    5,
                    true
                )
            );

            ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.transform.position, Quaternion.identity, true, _owner.transform);
        }
    }
}
