/*
 * Light-blue-aura elite. Whenever the cooldown has run out, the owner is running no active
 * ability, and it has a target in range, it applies a 1.5-second FROZEN debuff to that target and
 * restarts a 7.5-second cooldown.
 */
using UnityEngine;

public class EliteAbility_Freezing : EliteAbility {
    public EliteAbility_Freezing(Enemy owner) {
        _owner = owner;

        _abilityStat = AbilStat.STRENGTH;
        _name = "Elite Freeze";
        _description = "Freezing Ability For Elites";

        _cooldown = 7.5f;

        _triggerParticleReference = null;
    }

    //Properties

    public override Object AuraResource {
        get { return ResourceManager.GetResource("Particles/Aura_LightBlue"); }
    }

    //Functions

    public void Freeze() {
        if (_owner.GetTarget() && _owner.TargetIsInRange()) {
            StatusEffectManager.GetInstance().AddDebuff(_owner.GetTarget(), Debuff.DebuffType.FROZEN, 1.5f);

            // The cooldown restarts only when the freeze lands, so a failed check is retried on
            // the next Tick.
            _currentCooldown = _cooldown;
        }
    }

    public override void Tick(float deltaTime) {
        // The cooldown counts down only while positive; at zero it waits for the owner to be free
        // of an active ability.
        if (_currentCooldown <= 0f) {
            if (_owner.ActiveAbility == null) {
                Freeze();
            }
        } else {
            _currentCooldown -= deltaTime;
        }
    }
}
