/*
 * Red-aura elite: each time it hits its target, the owner heals itself for 2% of its max health,
 * rounded (for example, 500 max health heals 10).
 */
using UnityEngine;

public class EliteAbility_Lifesteal : EliteAbility {
    public EliteAbility_Lifesteal(Enemy owner) {
        _owner = owner;

        _name = "Elite Lifesteal";
        _description = "Lifesteal Ability For Elites";
    }

    //Properties

    public override Object AuraResource {
        get { return ResourceManager.GetResource("Particles/Aura_Red"); }
    }

    //Functions

    public override void OnTargetHit(CombatActor target) {
        _owner.ReceiveHealing(_owner, Mathf.RoundToInt(_owner.Stats.MaxHealth*0.02f));
    }
}
