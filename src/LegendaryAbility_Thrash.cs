/*
 * Gives a legendary effect that, on a successful roll with no cooldown check, knocks the struck
 * enemy back from the player and shows the notification text.
 */
using UnityEngine;

/// <summary>
/// Purpose    : Knocks the struck enemy back away from the player
/// </summary>
public class LegendaryAbility_Thrash : BaseLegendaryAbility
{
    public LegendaryAbility_Thrash()
    {
        _activateModifier   = 1f;
    }

    public override void Activate(CombatActor enemy, float baseActivateChance)
    {
        if (enemy != null)
        {
            if (SoldaTia.RollForSuccess(baseActivateChance * _activateModifier))
            {
                // The push follows the normalized player-to-enemy direction for a distance of 5.
                enemy.Knockback(Vector3.Normalize(enemy.transform.position - ActorManager.Player.transform.position), 5, 0.2f, null, true);

                InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, ActorManager.Player, ColorBank.Orange, Localization.instance.Get("combatText10"));
            }
        }
    }
}
