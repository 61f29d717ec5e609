/*
 * Gives a legendary effect that, on a successful roll, launches a tornado projectile from the
 * player along their facing, but only if some enemy is within 15 units of the player. Each object
 * the projectile reports through OnProjectileHit takes physical damage and is slowed, provided it
 * has a CombatActor that accepts the damage. There is no cooldown check.
 */
using UnityEngine;

/// <summary>
/// Purpose    : Launches a tornado that damages and slows the enemies it hits
/// </summary>
public class LegendaryAbility_Twister : BaseLegendaryAbility
{
    /// <summary>
    /// Example: a roll of 10 with HighestMainStatValue 20 gives 10 + 2 = 12, times 1.5 = 18.
    /// </summary>
    private const float WPN_DMG_MOD = 1.5f;

    public LegendaryAbility_Twister()
    {
        _activateModifier   = 1f;
    }

    public override void Activate(CombatActor enemy, float baseActivateChance)
    {
        if (SoldaTia.RollForSuccess(baseActivateChance * _activateModifier))
        {
            // The range check only decides whether to launch. The projectile follows the player's
            // forward direction, not any of the enemies found.
            CombatActor[] enemies   = ActorManager.GetInstance().GetAllEnemiesInRange(ActorManager.Player.transform.position, 15f);
            if (enemies != null && enemies.Length > 0)
            {
                ProjectileManager.LaunchProjectile("Particles/Legendary_Tornado", ActorManager.Player.transform.position, Quaternion.identity, ActorManager.Player.transform.forward, 12f, OnProjectileHit, false, Constants.PLAYER_ATTACK_LAYER, true, Constants.MAX_PROJECTILE_DISTANCE);
            }

            // The notification appears on every successful roll, even when no projectile was
            // launched.
            InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, ActorManager.Player, Color.white, Localization.instance.Get("combatText14"));
        }
    }

    protected void OnProjectileHit(GameObject obj)
    {
        // Hit objects without a CombatActor component are ignored.
        CombatActor actor   = obj.GetComponent<CombatActor>();
        if (actor != null)
        {
            PlayerActor player      = ActorManager.Player;

            Vector2 weaponRange     = player.Stats.Damage;
            int dmg                 = NGUITools.RandomRange((int)weaponRange.x, (int)weaponRange.y);
            dmg                     += Mathf.RoundToInt(dmg * (player.Stats.HighestMainStatValue / 100f));
            dmg                     = Mathf.RoundToInt(dmg * WPN_DMG_MOD);
            dmg                     = Mathf.Max(dmg, 1);

            if (actor is Enemy)
            {
                if (((Enemy) actor).difficulty  == Enemy.EnemyDifficulty.Elite)
                {
                    float eliteBonus            = player.PlayerStats.Increased_Dmg_Vs_Elites;
                    if (eliteBonus > 0f)
                    {
                        dmg                     += (int)(dmg * eliteBonus);
                    }
                }

                if (((Enemy) actor).difficulty == Enemy.EnemyDifficulty.Boss)
                {
                    float bossBonus             = player.PlayerStats.Increased_Dmg_Vs_Bosses;
                    if (bossBonus > 0f)
                    {
                        dmg                     += (int)(dmg * bossBonus);
                    }
                }
            }

            // A crit multiplies the total by CritDamage/100, so 18 with 150 becomes 27.
            bool isCrit             = SoldaTia.RollForSuccess(player.Stats.CritChance / 100f);
            if (isCrit)
            {
                dmg                 = Mathf.RoundToInt(dmg * (player.Stats.CritDamage / 100f));
            }

            if (actor.WillTakeDamage(player, dmg))
            {
                actor.TakeDamage(player, dmg, BaseAbility.DmgType.PHYSICAL, isCrit, false, player.PlayerStats.ArmorPenetration / 100f);

                // SLOW is applied only to actors that accepted the damage.
                StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.SLOW);
            }
        }
    }
}
