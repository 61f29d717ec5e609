/*
 * Gives a legendary effect that, on a successful roll, charges the player's potion to full and
 * shows the notification text. The enemy argument is ignored and there is no cooldown check.
 */
using UnityEngine;
/// <summary>
/// Purpose    : Refills the players potion charge
/// </summary>
public class LegendaryAbility_Undying : BaseLegendaryAbility
{
    public LegendaryAbility_Undying()
    {
        _activateModifier   = 1f;
    }

    public override void Activate(CombatActor enemy, float baseActivateChance)
    {
        if (SoldaTia.RollForSuccess(baseActivateChance * _activateModifier))
        {
            ActorManager.Player.ChargePotionToFull();

            InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, ActorManager.Player, ColorBank.LightPurple, Localization.instance.Get("combatText15"));
        }
    }
}
