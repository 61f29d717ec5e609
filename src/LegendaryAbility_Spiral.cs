/*
 * Gives a legendary effect that, while off cooldown and on a successful roll, pulls every other
 * enemy within RANGE of the struck enemy toward it. It then starts the cooldown and shows the
 * notification text.
 */
using UnityEngine;
/// <summary>
/// Purpose    : Pulls all enemies within range in towards the struck enemy
/// </summary>
public class LegendaryAbility_Spiral : BaseLegendaryAbility
{
    /// <summary>
    /// Radius of the pull, measured from the struck enemy.
    /// </summary>
    private const float RANGE       = 15f;

    public LegendaryAbility_Spiral()
    {
        _activateModifier   = 1f;
        _internalCooldown   = 0.5f;
    }

    public override void Activate(CombatActor enemy, float baseActivateChance)
    {
        if (enemy != null)
        {
            if (!_isOnCooldown)
            {
                if (SoldaTia.RollForSuccess(baseActivateChance * _activateModifier))
                {
                    CombatActor[] enemies   = ActorManager.GetInstance().GetAllEnemiesInRange(enemy.transform.position, RANGE);
                    if (enemies != null && enemies.Length > 0)
                    {
                        for (int i = 0; i < enemies.Length; i++)
                        {
                            // The struck enemy is skipped, because its direction to itself would
                            // be a zero vector.
                            if (enemies[i] != enemy)
                            {
                                // Each enemy moves along the unit vector toward the struck enemy
                                // by its distance minus 1. For example, an enemy 10 units away
                                // moves 9 and stops about 1 unit short.
                                enemies[i].Knockback(Vector3.Normalize(enemy.transform.position - enemies[i].transform.position), (Vector3.Distance(enemies[i].transform.position, enemy.transform.position) - 1), 0.2f, null, true);
                            }
                        }
                    }

                    _isOnCooldown = true;
                    ManagedCoroutine.Create(CooldownRoutine());

                    InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, ActorManager.Player, ColorBank.DarkPurple, Localization.instance.Get("combatText8"));
                }
            }
        }
    }
}
