/*
 * Gives a legendary effect that, while off cooldown and on a successful chance roll, drops a
 * lightning bolt effect from 25 units above the struck enemy and damages everything where it
 * lands. Activate spawns the bolt, plays the sound, sets the cooldown flag, starts the cooldown
 * routine and shows the notification text. LightningBoltRoutine then lowers the bolt over 12
 * frames and calls OnEnemyHit for each enemy within 8 units of its final position. Damage
 * therefore arrives a dozen frames after activation, not on the hit that triggered it.
 */
using System.Collections;
using UnityEngine;
/// <summary>
/// Purpose    : Calls down a lightning bolt onto the enemy's position
/// </summary>
public class LegendaryAbility_Spark : BaseLegendaryAbility
{
    /// <summary>
    /// Multiplier applied to the stat-boosted weapon roll in OnEnemyHit.
    /// </summary>
    private const float WPN_DMG_MOD = 3f;

    public LegendaryAbility_Spark()
    {
        _activateModifier   = 1f;
        _internalCooldown   = 1f;
    }

    public override void Activate(CombatActor enemy, float baseActivateChance)
    {
        if (!_isOnCooldown)
        {
            if (enemy != null)
            {
                // The effective chance is the caller's base chance times _activateModifier, which
                // is 1 here, so it passes through unchanged.
                if (SoldaTia.RollForSuccess(baseActivateChance * _activateModifier))
                {
                    Vector3 position    = enemy.transform.position;
                    // LightningBoltRoutine's 12 steps of 2.0833 add up to 25, which brings the
                    // bolt back down to the enemy's height at activation.
                    position.y          += 25f;

                    GameObject lightningBolt    = ParticleManager.GetInstance().SpawnParticle("Particles/JungleMagic_Lightning", position, Quaternion.identity, true);
                    ManagedCoroutine.Create(LightningBoltRoutine(lightningBolt));

                    AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, ResourceManager.GetResource("Sounds/jungle_magic_sfx_lightning_01") as AudioClip, 2f);

                    // Setting the flag makes the !_isOnCooldown check at the top reject further
                    // activations; this class never clears the flag itself.
                    _isOnCooldown = true;
                    ManagedCoroutine.Create(CooldownRoutine());

                    InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, ActorManager.Player, Color.cyan, Localization.instance.Get("combatText7"));
                }
            }
        }
    }

    protected void OnEnemyHit(CombatActor actor)
    {
        if (actor != null)
        {
            PlayerActor player      = ActorManager.Player;

            Vector2 weaponRange     = player.Stats.Damage;
            // Example: a weapon roll of 15 with HighestMainStatValue 40 gives 15 + 6 = 21, times 3
            // = 63. The floor keeps the result at least 1.
            int dmg                 = NGUITools.RandomRange((int)weaponRange.x, (int)weaponRange.y);
            dmg                     += Mathf.RoundToInt(dmg * (player.Stats.HighestMainStatValue / 100f));
            dmg                     = Mathf.RoundToInt(dmg * WPN_DMG_MOD);
            dmg                     = Mathf.Max(dmg, 1);

            // Only Enemy instances get difficulty bonuses. Since difficulty holds one value, at
            // most one bonus applies, added as a truncated fraction: 0.5 turns 63 into 94.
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

            // CritChance and CritDamage are percentages. A crit multiplies the whole total by
            // CritDamage/100, so 150 turns 94 into 141.
            bool isCrit             = SoldaTia.RollForSuccess(player.Stats.CritChance / 100f);
            if (isCrit)
            {
                dmg                 = Mathf.RoundToInt(dmg * (player.Stats.CritDamage / 100f));
            }

            // Magical damage is applied only when the target reports it will take it, and armor
            // penetration is passed as a fraction.
            if (actor.WillTakeDamage(player, dmg))
            {
                actor.TakeDamage(player, dmg, BaseAbility.DmgType.MAGICAL, isCrit, false, player.PlayerStats.ArmorPenetration / 100f);
            }
        }
    }

    private IEnumerator LightningBoltRoutine(GameObject lightningBolt)
    {
        int numSteps    = 0;
        // Moves the bolt one step per frame for 12 frames. If the bolt is gone, the steps still
        // count down.
        while (numSteps < 12)
        {
            //lower it slowly
            if (lightningBolt != null)
            {
                ChildPositionJitter jit     = lightningBolt.GetComponentInChildren<ChildPositionJitter>();

                Vector3 position            = lightningBolt.transform.position;
                position.y                  -= 2.08333333333f;
                lightningBolt.transform.position = position;

                jit.Update();
            }

            numSteps++;
            yield return null;
        }

        // The search centres on the bolt's final position, which is the enemy's position at
        // activation. An enemy that has since moved may fall outside the 8-unit radius.
        CombatActor[] enemies   = ActorManager.GetInstance().GetAllEnemiesInRange(lightningBolt.transform.position, 8f);
        if (enemies != null && enemies.Length > 0)
        {
            for (int i = 0; i < enemies.Length; i++)
            {
                OnEnemyHit(enemies[i]);
            }
        }

        // The hit effect is spawned after the damage pass, at the same landing point.
        ParticleManager.GetInstance().SpawnParticle("Particles/JungleMagic_Lightning_HitEffect", lightningBolt.transform.position, Quaternion.identity, true);
    }
}
