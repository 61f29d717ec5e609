/*
 * Gives a legendary effect that, while off cooldown and on a successful roll, centres a windstorm
 * on the player rather than on the struck enemy. Activate plays the sound and effect, then
 * HitEnemies damages and knocks back each living enemy within 12 units, and HitObjects smashes
 * breakables in the same radius. The cooldown and notification follow. Each knocked-back enemy is
 * stunned only after its knockback completes, through the OnKnockbackFinished callback.
 */
using UnityEngine;

/// <summary>
/// Purpose    : Unleashes a windstorm around the player that damages, knocks back and stuns nearby enemies
/// </summary>
public class LegendaryAbility_Tumult : BaseLegendaryAbility
{
    /// <summary>
    /// With a multiplier of 1, the roll plus the stat bonus is used as is.
    /// </summary>
    private const float WPN_DMG_MOD = 1f;

    public LegendaryAbility_Tumult()
    {
        _activateModifier   = 1f;
        _internalCooldown   = 0.3f;
    }

    public override void Activate(CombatActor enemy, float baseActivateChance)
    {
        // The enemy argument is never read, so a null enemy still triggers the storm.
        if (!_isOnCooldown)
        {
            if (SoldaTia.RollForSuccess(baseActivateChance * _activateModifier))
            {
                AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, ResourceManager.GetResource("Sounds/Jane/Int Abilities/Jane_Ability_sfx_windstorm_01") as AudioClip);
                ParticleManager.GetInstance().SpawnParticle("Particles/Jane_Windstorm", ActorManager.Player.transform.position, Quaternion.identity, true, ActorManager.Player.transform);

                HitEnemies();
                HitObjects();

                _isOnCooldown = true;
                ManagedCoroutine.Create(CooldownRoutine());

                InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, ActorManager.Player, ColorBank.LightBlue, Localization.instance.Get("combatText13"));
            }
        }
    }

    private void HitEnemies()
    {
        CombatActor[] enemies   = ActorManager.GetInstance().GetAllEnemiesInRange(ActorManager.Player.transform.position, 12f);
        if (enemies != null && enemies.Length > 0)
        {
            for (int i = 0; i < enemies.Length; i++)
            {
                OnEnemyHit(enemies[i]);
            }
        }
    }

    protected void OnEnemyHit(CombatActor actor)
    {
        // Dead actors are skipped, so they get neither damage, effect nor knockback.
        if (actor != null && !actor.IsDead())
        {
            PlayerActor player      = ActorManager.Player;

            Vector2 weaponRange     = player.Stats.Damage;
            int dmg                 = NGUITools.RandomRange((int)weaponRange.x, (int)weaponRange.y);
            dmg                     += Mathf.RoundToInt(dmg * (player.Stats.HighestMainStatValue / 100f));
            // Example: a roll of 12 with HighestMainStatValue 50 gives 12 + 6 = 18, unchanged by
            // the multiplier of 1.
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

            bool isCrit             = SoldaTia.RollForSuccess(player.Stats.CritChance / 100f);
            if (isCrit)
            {
                dmg                 = Mathf.RoundToInt(dmg * (player.Stats.CritDamage / 100f));
            }

            if (actor.WillTakeDamage(player, dmg))
            {
                actor.TakeDamage(player, dmg, BaseAbility.DmgType.PHYSICAL, isCrit, false, player.PlayerStats.ArmorPenetration / 100f);
            }

            // The hit effect and knockback happen even when WillTakeDamage refused the damage.
            ParticleManager.GetInstance().SpawnParticle("Particles/Jane_Windstorm_OnHit", actor.chest.position, Quaternion.identity, true, actor.transform);
            // The actor is pushed 8 units along the player-to-actor direction. The stun is
            // deferred to the callback passed here.
            actor.Knockback(Vector3.Normalize(actor.transform.position - ActorManager.Player.transform.position), 8, 0.2f, OnKnockbackFinished, true);
        }
    }

    /// <summary>
    /// Passed as the Knockback completion callback; it adds the STUN debuff to the actor it
    /// receives.
    /// </summary>
    protected void OnKnockbackFinished(CombatActor actor)
    {
        StatusEffectManager.GetInstance().AddDebuff(actor, Debuff.DebuffType.STUN);
    }

    private void HitObjects()
    {
        // Uses the same 12-unit radius around the player as HitEnemies.
        ActorManager.Player.SmashBreakables(ObjectManager.GetInstance().GetAllBreakablesInRange(ActorManager.Player.transform.position, 12f));
    }
}
