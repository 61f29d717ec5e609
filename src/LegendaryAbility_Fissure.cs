/*
 * Legendary proc that, off cooldown and on a successful roll, shakes the camera and spawns an
 * earthquake effect one unit in front of the player. It then hits every enemy that
 * GetEnemiesInFrontOfActor returns within 15 units. Each hit computes physical damage from the
 * player's stats and knocks the enemy back along the player's facing, farther the closer it
 * stands. The proc then starts a 1-second internal cooldown through the base class's
 * CooldownRoutine.
 */
using UnityEngine;

public class LegendaryAbility_Fissure : BaseLegendaryAbility
{
	private const float HIT_RANGE = 15f;
	private const float WPN_DMG_MOD = 1.5f;
	
	public LegendaryAbility_Fissure()
	{
		this._activateModifier = 1f;
		this._internalCooldown = 1f;
	}
	
	public override void Activate(CombatActor enemy, float baseActivateChance)
	{
		if(!this._isOnCooldown && SoldaTia.RollForSuccess(baseActivateChance * this._activateModifier)) {
			PlayerActor player = ActorManager.Player;
			CameraManager.GetInstance().ShakeCamera(4, 0.25f, 0.1f);
			Vector3 pos = player.transform.position + (player.transform.forward * 1f);
			Quaternion rot = Quaternion.LookRotation(player.transform.forward);
			ParticleManager.GetInstance().SpawnParticle("Particles/JungleBoss_Earthquake", pos, rot, true, null, true);
			CombatActor[] enemies = ActorManager.GetInstance().GetEnemiesInFrontOfActor(player.transform.position, player.transform.forward, HIT_RANGE, 0.4f);
			
			if(enemies != null && enemies.Length > 0) {
				for(int i = 0; i < enemies.Length; i++) {
					float dist = Vector3.Distance(player.transform.position, enemies[i].transform.position);
					// Knockback shrinks with distance but never drops below 4: an enemy 5 units
					// away is pushed 18 - 5 = 13, and one 15 units away is pushed max(3, 4) = 4.
					this.OnEnemyHit(enemies[i], Mathf.Max(18f - dist, 4f));
				}
			}
			
			// The flag is set before the coroutine starts, so a second call in the same frame is
			// already blocked; the coroutine clears the flag after 1 second.
			this._isOnCooldown = true;
			ManagedCoroutine.Create(CooldownRoutine());
			InterfaceManager.GetInstance().ShowCombatText(ScrollingCombatText.CombatTextType.NOTIFICATION, ActorManager.Player, ColorBank.Brown, Localization.instance.Get("combatText2"));
		}
	}
	
	protected void OnEnemyHit(CombatActor actor, float knockbackDist)
	{
		if(actor != null) {
			PlayerActor player = ActorManager.Player;
			
			// Calculate Base Damage
			Vector2 range = player.Stats.Damage;
			// The range's bounds are cast to int, so fractional damage bounds are truncated before
			// the roll.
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
					
					// The bonus is a fraction added on top: 0.2 turns 225 into 225 + 45 = 270. The
					// int cast drops any remainder.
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
				// CritDamage is a percentage of the whole hit, so 150 multiplies the damage by
				// 1.5.
				damage = Mathf.RoundToInt(damage * (player.Stats.CritDamage / 100f));
			}
			
			if(actor.WillTakeDamage(player, damage))
				actor.TakeDamage(player, damage, BaseAbility.DmgType.PHYSICAL, isCrit, false, player.PlayerStats.ArmorPenetration / 100f);
			
			// Knockback is applied whether or not WillTakeDamage accepted the damage.
			actor.Knockback(player.transform.forward, knockbackDist, 0.2f, null, true);
		}
	}
}
