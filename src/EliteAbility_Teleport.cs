/*
 * Pink-aura elite. Every 5 seconds, while free of an active ability, it moves its nav agent by a
 * random horizontal offset and plays a teleport effect.
 */
using UnityEngine;

public class EliteAbility_Teleport : EliteAbility {
    public EliteAbility_Teleport(Enemy owner) {
        _owner = owner;

        _abilityStat = AbilStat.INTELLIGENCE;
        _name = "Elite Teleport";
        _description = "Teleport Ability For Elites";

        _cooldown = 5f;

        _triggerParticleReference = "Particles/Teleport";
    }

    //Properties

    public override Object AuraResource {
        get { return ResourceManager.GetResource("Particles/Aura_Pink"); }
    }

    //Functions

    public void Teleport() {
        // The target point is the owner's position plus a random offset with extents (10,0,10).
        Vector3 desiredPos = _owner.transform.position + SoldaTia.RandomVector3(new Vector3(10f, 0f, 10f));

        // The offset is recovered as a displacement, since MoveNavAgent takes a movement vector
        // rather than a point.
        _owner.MoveNavAgent(desiredPos - _owner.transform.position, false);

        // There is no range or target check, so this fires on every cooldown whenever the owner is
        // free.
        _currentCooldown = _cooldown;

        ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.chest.position, Quaternion.identity, true, _owner.transform);
    }

    public override void Tick(float deltaTime) {
        if (_currentCooldown <= 0f) {
            if (_owner.ActiveAbility == null) {
                Teleport();
            }
        } else {
            _currentCooldown -= deltaTime;
        }
    }
}
