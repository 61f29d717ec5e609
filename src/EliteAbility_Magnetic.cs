/*
 * Blue-aura elite. Every 5 seconds, when free of an active ability and within 10 units of its
 * target, it shows an effect at its chest and knocks the target back toward itself.
 */
using UnityEngine;

public class EliteAbility_Magnetic : EliteAbility {
    public EliteAbility_Magnetic(Enemy owner) {
        _owner = owner;

        _abilityStat = AbilStat.STRENGTH;
        _name = "Elite Magnetic";
        _description = "Magnetic Ability For Elites";

        _cooldown = 5f;

        _triggerParticleReference = "Particles/Elite_Magnetic";
    }

    //Properties

    public override Object AuraResource {
        get { return ResourceManager.GetResource("Particles/Aura_Blue"); }
    }

    //Functions

    public void PullIn() {
        if (_owner.DistanceToTarget <= 10f) {
            ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.chest.position, Quaternion.identity, true, _owner.transform);

            // The direction is negated so the target is pushed toward the owner, with the current
            // distance passed as the amount.
            _owner.GetTarget().Knockback(-_owner.DirectionToTarget, _owner.DistanceToTarget, 0.2f, null, true, false);

            // The cooldown restarts only after a successful pull; out of range, the check repeats
            // on each Tick.
            _currentCooldown = _cooldown;
        }
    }

    public override void Tick(float deltaTime) {
        if (_currentCooldown <= 0f) {
            if (_owner.ActiveAbility == null) {
                PullIn();
            }
        } else {
            _currentCooldown -= deltaTime;
        }
    }
}
