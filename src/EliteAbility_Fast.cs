/*
 * Yellow-aura elite. Equip adds two stat buffs to the owner: 30 movement speed and 60 raw attack
 * speed. Unequip removes both by name.
 */
using UnityEngine;

public class EliteAbility_Fast : EliteAbility {
    public EliteAbility_Fast(Enemy owner) {
        _owner = owner;

        _name = "Elite Fast";
        _description = "Fast Ability For Elites";
    }

    //Properties

    public override Object AuraResource {
        get { return ResourceManager.GetResource("Particles/Aura_Yellow"); }
    }

    //Functions

    public override void Equip() {
        base.Equip();
        //Damage
        StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("Fast_Movement", _owner, LootManager.AffixType.Movement_Speed, 30f));
        // The buff names here must match the strings passed to RemoveBuff in Unequip, or the buffs
        // will stay after unequip.
        StatusEffectManager.GetInstance().AddBuff(new Buff_Stat("Fast_AtkSpd", _owner, LootManager.AffixType.Raw_Attack_Speed, 60f, true));
    }

    public override void Unequip() {
        base.Unequip();
        //Damage
        StatusEffectManager.GetInstance().RemoveBuff(_owner, "Fast_Movement");
        StatusEffectManager.GetInstance().RemoveBuff(_owner, "Fast_AtkSpd");
    }
}
