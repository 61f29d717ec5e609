/*
 * Gives a legendary effect that, on a successful roll, deals one immediate physical hit to the
 * struck enemy at five times the stat-boosted weapon roll, with elite, boss and crit scaling. It
 * then shows the notification text. There is no cooldown check, so every successful roll lands.
 */
using UnityEngine;

/// <summary>
/// Purpose    : Deals a heavy physical strike to the enemy
/// </summary>
public class LegendaryAbility_Split : BaseLegendaryAbility
{
    private const float WPN_DMG_MOD = 5;

    public LegendaryAbility_Split()
    {
        _activateModifier   = 1f;
    }

    public override void Activate(CombatActor enemy, float baseActivateChance)
    {
        if (enemy != null)
        {
            if (SoldaTia.RollForSuccess(baseActivateChance * _activateModifier))
            {
                PlayerActor player      = ActorManager.Player;

                Vector2 weaponRange     = player.Stats.Damage;
                int dmg                 = NGUITools.RandomRange((int)weaponRange.x, (int)weaponRange.y);
                dmg                     += Mathf.RoundToInt(dmg * (player.Stats.HighestMainStatValue / 100f));
                // Example: a roll of 20 with HighestMainStatValue 30 gives 20 + 6 = 26, times 5 =
                // 130. The floor keeps the result at least 1.
                dmg                     = Mathf.RoundToInt(dmg * WPN_DMG_MOD);
                dmg                     = Mathf.Max(dmg, 1);

                if (enemy is Enemy)
                {
                    // Difficulty bonuses are fractions added on top. Only one can match a given
                    // enemy; a boss bonus of 0.2 turns 130 into 156.
                    if (((Enemy) enemy).difficulty  == Enemy.EnemyDifficulty.Elite)
                    {
                        float eliteBonus            = player.PlayerStats.Increased_Dmg_Vs_Elites;
                        if (eliteBonus > 0f)
                        {
                            dmg                     += (int)(dmg * eliteBonus);
                        }
                    }

                    if (((Enemy) enemy).difficulty == Enemy.EnemyDifficulty.Boss)
                    {
                        float bossBonus             = player.PlayerStats.Increased_Dmg_Vs_Bosses;
                        if (bossBonus > 0f)
                        {
                            dmg                     += (int)(dmg * bossBonus);
                        }
                    }
                }

                bool isCrit             = SoldaTia.RollForSuccess(player.Stats.CritChance / 100f);
                if (isCrit)
                {
                    // A crit scales the whole total by CritDamage percent, so a CritDamage of 200
                    // doubles it.
                    dmg                 = Mathf.RoundToInt(dmg * (player.Stats.CritDamage / 100f));
                }

                if (enemy.WillTakeDamage(player, dmg))
                {
                    enemy.TakeDamage(player, dmg, BaseAbility.DmgType.PHYSICAL, isCrit, false, player.PlayerStats.ArmorPenetration / 100f);
                }

                // The text shows on every successful roll, even if the target declined the damage.
                InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, ActorManager.Player, Color.red, Localization.instance.Get("combatText9"));
            }
        }
    }
}
