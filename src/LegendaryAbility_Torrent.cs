/*
 * Gives a legendary effect that, on a successful roll, refills the player's energy and shows the
 * notification text. The enemy argument is never read, so this can fire with a null enemy.
 */
using UnityEngine;
/// <summary>
/// Purpose    : Fills the Players Energy Bar
/// </summary>
public class LegendaryAbility_Torrent : BaseLegendaryAbility
{
    public LegendaryAbility_Torrent()
    {
        _activateModifier   = 1f;
    }

    public override void Activate(CombatActor enemy, float baseActivateChance)
    {
        if (SoldaTia.RollForSuccess(baseActivateChance * _activateModifier))
        {
            ActorManager.Player.RefillEnergy();

            InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, ActorManager.Player, Color.cyan, Localization.instance.Get("combatText12"));
        }
    }
}
