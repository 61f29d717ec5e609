/*
 * Purple-aura elite. After damage, if it is alive, not already fleeing, and at or below 25% of max
 * health (for example, 100 of 400), it shows an effect and switches to the "Flee" state.
 */
using UnityEngine;

public class EliteAbility_Runner : EliteAbility {
    public EliteAbility_Runner(Enemy owner) {
        _owner = owner;

        _name = "Elite Runner";
        _description = "Runner Ability For Elites";

        _triggerParticleReference = "Particles/Elite_Runner";
    }

    //Properties

    public override Object AuraResource {
        get { return ResourceManager.GetResource("Particles/Aura_Purple"); }
    }

    private int _totalHealthLost;

    //Functions

    public override void OnTakeDamage(CombatActor assailant, int dmg) {
        // The IsInState check keeps later hits from re-entering Flee and respawning the particle.
        if (_owner.GetCurrentHealth() <= _owner.Stats.MaxHealth*0.25f && !_owner.IsDead() && !_owner.IsInState("Flee")) {
            ParticleManager.GetInstance().SpawnParticle(_triggerParticleReference, _owner.transform.position, Quaternion.identity, true, _owner.transform);

            _owner.GoToState("Flee");
        }
    }
}
