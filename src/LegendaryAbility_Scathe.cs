/*
 * Legendary proc that, off cooldown and on a successful roll, plays an acid burst on the player.
 * It damages every living enemy within 10 units with magical damage and smashes breakables in the
 * same radius. It then starts a 0.4-second internal cooldown. Damage for each enemy is built from
 * the player's damage range, highest main stat, a 2.5 weapon multiplier, elite or boss bonuses and
 * crit. Every enemy gets its own damage roll and its own crit roll.
 */
using UnityEngine;

public class LegendaryAbility_Scathe : BaseLegendaryAbility
{
	private const float WPN_DMG_MOD = 2.5f;
	
	public LegendaryAbility_Scathe()
	{
		this._activateModifier = 1f;
		this._internalCooldown = 0.4f;
	}
	
	public override void Activate(CombatActor enemy, float baseActivateChance)
	{
		if(!this._isOnCooldown && SoldaTia.RollForSuccess(baseActivateChance * this._activateModifier)) {
			// The burst is parented to the player's transform, so it moves with the player.
			ParticleManager.GetInstance().SpawnParticle("Particles/Jane_AcidBurn", ActorManager.Player.chest.position, Quaternion.identity, true, ActorManager.Player.transform, true);
			AudioManager.GetInstance().PlaySound(ActorManager.Player.transform, (AudioClip)ResourceManager.GetResource("Sounds/Jane_Ability_sfx_acidBurn_01"), 1f, 1f, 0f);
			this.HitEnemies();
			this.HitObjects();
			// The cooldown starts only after all hits, so enemies and breakables are all processed
			// in this one call.
			this._isOnCooldown = true;
			ManagedCoroutine.Create(CooldownRoutine());
			InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, ActorManager.Player, ColorBank.DarkGreen, Localization.instance.Get("combatText6"));
		}
	}

	private void HitEnemies()
	{
		CombatActor[] enemies = ActorManager.GetInstance().GetAllEnemiesInRange(ActorManager.Player.transform.position, 10f);
		
		if(enemies != null && enemies.Length > 0) {
			for(int i = 0; i < enemies.Length; i++) {
				this.OnEnemyHit(enemies[i]);
			}
		}
	}

	private void OnEnemyHit(CombatActor actor)
	{
		// Dead enemies in range are skipped, so they get neither damage nor the on-hit particle.
		if(actor != null && !actor.IsDead()) {
			PlayerActor player = ActorManager.Player;
			
			// Calculate Base Damage
			Vector2 range = player.Stats.Damage;
			// Example: a range of 80 to 120 might roll 100; a main stat of 40 adds 40 for 140, and
			// ×2.5 gives 350.
			int damage = NGUITools.RandomRange((int)range.x, (int)range.y);
			
			// Factor in primary stat damage boost
			damage += Mathf.RoundToInt(damage * (player.Stats.HighestMainStatValue / 100f));
			
			// Factor in weapon damage multiplier
			damage = Mathf.RoundToInt(damage * WPN_DMG_MOD);
			
			// Check for minimum damage
			damage = Mathf.Max(damage, 1);
			
			if(actor is Enemy) {
				if(((Enemy)actor).difficulty == Enemy.EnemyDifficulty.Elite) {
					float dmgBonus = player.PlayerStats.Increased_Dmg_Vs_Elites;
					
					if(dmgBonus > 0f)
						damage += (int)(damage * dmgBonus);
				}
				
				if(((Enemy)actor).difficulty == Enemy.EnemyDifficulty.Boss) {
					float dmgBonus = player.PlayerStats.Increased_Dmg_Vs_Bosses;
					
					if(dmgBonus > 0f)
						damage += (int)(damage * dmgBonus);
				}
			}
			
			bool isCrit = SoldaTia.RollForSuccess(player.Stats.CritChance / 100f);
			
			if(isCrit) {
				// Example: a CritDamage of 200 doubles the hit, so 350 becomes 700.
				damage = Mathf.RoundToInt(damage * (player.Stats.CritDamage / 100f));
			}
			
			if(actor.WillTakeDamage(player, damage))
				actor.TakeDamage(player, damage, BaseAbility.DmgType.MAGICAL, isCrit, false, player.PlayerStats.ArmorPenetration / 100f);
			
			// The on-hit particle spawns even when WillTakeDamage refused the damage.
			ParticleManager.GetInstance().SpawnParticle("Particles/Jane_AcidBurn_OnHit", actor.chest.position, Quaternion.identity, true, actor.chest, true);
		}
	}
	
	private void HitObjects()
	{
		// This uses the same 10-unit radius around the player as HitEnemies.
		ActorManager.Player.SmashBreakables(ObjectManager.GetInstance().GetAllBreakablesInRange(ActorManager.Player.transform.position, 10f));
	}
}
