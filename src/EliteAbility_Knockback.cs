/*
 * Black-aura elite. When off cooldown and free of an active ability, it pushes its target away if
 * the target is within 5 units, shows an effect at the owner's chest, and restarts a 2-second
 * cooldown.
 */
using UnityEngine;

public class EliteAbility_Knockback : EliteAbility {
    public EliteAbility_Knockback(Enemy owner) {
        _owner = owner;

        _abilityStat = AbilStat.STRENGTH;
        _name = "Elite Knockback";
        _description = "Knockback Ability For Elites";

        _cooldown = 2f;

        _triggerParticleReference = "Particles/Elite_Knockback";
    }

    //Properties

    public override Object AuraResource {
        get { return ResourceManager.GetResource("Particles/Aura_Black"); }
    }

    //Functions

    public void Knockback() {
        // Outside 5 units nothing happens and the cooldown stays at zero, so the check repeats on
        // every Tick.
        if (_owner.DistanceToTarget <= 5f) {
            ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.chest.position, Quaternion.identity, true, _owner.transform);

            // The push goes along the normalized owner-to-target direction, with a strength drawn
            // at random from 5 to 10.
            _owner.GetTarget().Knockback(Vector3.Normalize(_owner.DirectionToTarget), Random.Range(5f, 10f), 0.2f, null, true, true);

            _currentCooldown = _cooldown;
        }
    }

    public override void Tick(float deltaTime) {
        if (_currentCooldown <= 0f) {
            if (_owner.ActiveAbility == null) {
                Knockback();
            }
        } else {
            _currentCooldown -= deltaTime;
        }
    }
}
