/*
 * Permanent bonus to damage against bosses, applied as a percentage. It lasts until cancelled, is
 * set to stack on repeat application, and uses the optional tooltip override as its description.
 */
using UnityEngine;

public class Buff_Boss_Dmg : Buff
{
    public Buff_Boss_Dmg(string name, CombatActor affected, float power, bool isPercentage, string particleReference = null, string toolTipOverride = "")
        : base()
    {
        _name = name;
        _buffType = BuffType.BOSS_DMG;
        _duplicateResponse = DuplicateEffectResponse.STACK;

        _affectedActor = affected;
        _affectedActorName = affected.name;

        _particleReference = particleReference;

        _power = power;

        _description = toolTipOverride;

        _lastsUntilCancelled = true;
    }

    public override void OnAdd()
    {
        base.OnAdd();

        _affectedActor.Stats.ModifyStat(LootManager.AffixType.Increased_Dmg_Vs_Bosses, _power, true);
    }

    public override void OnRemove()
    {
        // The bonus is withdrawn before the base removal notifies the actor, which is the reverse
        // of the order the other buffs use.
        _affectedActor.Stats.ModifyStat(LootManager.AffixType.Increased_Dmg_Vs_Bosses, -_power, true);
        base.OnRemove();
    }
}
