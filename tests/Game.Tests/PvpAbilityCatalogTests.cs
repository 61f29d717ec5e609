using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The PvP opponent's abilities (PlayerEnemyAbility_*): an opponent built by PlayerEnemy.Initialize from
/// rolled opponent data, with the ability in its slots as RollAbilities_Active/_Passive put them (the stat's
/// primary in slot 0), fights the player in the arena; each test asserts what the ability did there.
/// </summary>
public class PvpAbilityCatalogTests : GameTest
{

	/// <summary>What an active ability may do to the player or the opponent, as seen in the fight.</summary>
	[Flags]
	public enum Effect
	{
		Damage = 1 << 0,
		Stun = 1 << 1,
		Slow = 1 << 2,
		Poison = 1 << 3,
		Sleep = 1 << 4,
		ArmorDown = 1 << 5,
		Knockback = 1 << 6,
		Dash = 1 << 7,
		Shield = 1 << 8,
		Dodge = 1 << 9,
		Sprint = 1 << 10,
		Armor = 1 << 11,
		HealingBomb = 1 << 12,
		Heals = 1 << 13,
	}

	// Rule: each active ability, chosen by the opponent's AI from its slot, does its own work on the player
	// (damage, debuffs, knockback) or on the opponent (buffs, movement, healing); the opponent is held once the
	// ability ends, so nothing else acts in the window.
	[Theory]
	[InlineData("Smash", "Smash", Effect.Damage)]
	[InlineData("Swift Strike", "Swift Strike", Effect.Damage)]
	[InlineData("Fireball", "Fireball", Effect.Damage)]
	[InlineData("Against All Odds", "Smash", Effect.HealingBomb)]
	[InlineData("Charge", "Smash", Effect.Damage | Effect.Stun | Effect.Armor | Effect.Dash)]
	[InlineData("Roar", "Smash", Effect.Slow | Effect.ArmorDown)]
	[InlineData("Obliterate", "Smash", Effect.Damage | Effect.Stun)]
	[InlineData("Protection", "Smash", Effect.Shield)]
	[InlineData("Whirlwind", "Smash", Effect.Damage)]
	[InlineData("Backstab", "Swift Strike", Effect.Damage | Effect.Dash)]
	[InlineData("Blur", "Swift Strike", Effect.Damage | Effect.Dash)]
	[InlineData("Evasion", "Swift Strike", Effect.Dodge | Effect.Sprint | Effect.Dash)]
	[InlineData("Flurry", "Swift Strike", Effect.Damage | Effect.Slow)]
	[InlineData("Poison Dagger", "Swift Strike", Effect.Damage | Effect.Poison)]
	[InlineData("Sleeping Dart", "Swift Strike", Effect.Sleep)]
	[InlineData("Acid Burn", "Fireball", Effect.Damage)]
	[InlineData("Heal", "Fireball", Effect.Heals)]
	[InlineData("Icicles", "Fireball", Effect.Damage | Effect.Slow)]
	[InlineData("Death Vial", "Fireball", Effect.Poison)]
	[InlineData("Vortex", "Fireball", Effect.Damage | Effect.Knockback)]
	[InlineData("Wind Storm", "Fireball", Effect.Damage | Effect.Knockback | Effect.Stun)]
	public void TheOpponentUsesEachActiveAbilityOnThePlayer(string ability, string primary, Effect expected)
	{
		PlayerActor player = BuildArenaLevel(30);
		PlayerEnemy.PlayerEnemyDataContainer data = Opponent(primary, ability == primary ? "" : ability, "");
		// No stun or slow procs on the opponent's gear: every debuff on the player is the ability's.
		foreach (InvEquipmentItem item in new InvEquipmentItem[] { data.mainHand, data.offHand, data.helm, data.chest, data.gloves, data.legs, data.boots, data.ring, data.neck })
		{
			if (item != null)
			{
				WithoutProcs(item);
				foreach (InvEquipmentItem.Socket socket in item.sockets ?? new InvEquipmentItem.Socket[0])
				{
					WithoutProcs(socket.socketedGem);
				}
			}
		}
		PlayerEnemy enemy = StartMatch(data);
		if ((expected & (Effect.Heals | Effect.HealingBomb)) != 0)
		{
			// Both are used only once the opponent is hurt: the player's blows bring it below half health.
			while (enemy.GetCurrentHealth() > enemy.Stats.MaxHealth * 0.4f)
			{
				enemy.TakeDamage(player, enemy.Stats.MaxHealth / 10, BaseAbility.DmgType.UNMITIGATABLE, false);
			}
		}
		// The intro holds the opponent (a puppet) for about 9.5 s; then it fights.
		EngineLoop.RunFor(9.6f, 0.1f);
		int damage = 0;
		PlayerEnemyAbility_Active used = null, hitBy = null;
		enemy.onAbilityBeginEvent += a => used = used ?? (a.Key == ability ? a : null);
		enemy.onDamageInflictedEvent += (CombatActor target, PlayerEnemyAbility_Active a, ref int dmg, bool crit) => hitBy = a;
		player.onDamageReceivedEvent += (ref int dmg, bool crit) => damage += hitBy != null && hitBy.Key == ability ? dmg : 0;
		Effect before = 0, seen = 0;
		Vector3 playerAt = Vector3.zero, enemyAt = Vector3.zero;
		int health = 0;
		for (float t = 0f; used == null && t < 10f; t += 0.02f)
		{
			// The state just before the frame in which the ability is used.
			before = Seen(player, enemy);
			playerAt = player.transform.position;
			enemyAt = enemy.transform.position;
			health = enemy.GetCurrentHealth();
			EngineLoop.RunFrame(0.02f);
		}
		Assert.NotNull(used);

		// From its use on, the ability's work is watched for 4 s; once it ends the opponent is held (a puppet).
		// A dash moves the opponent faster than it can run (0.42 a frame at most, sprinting); a heal is a jump.
		for (float t = 0f; t < 4f; t += 0.02f)
		{
			seen |= Seen(player, enemy) & ~before;
			seen |= Vector3.Distance(player.transform.position, playerAt) > 1f ? Effect.Knockback : 0;
			seen |= Vector3.Distance(enemy.transform.position, enemyAt) > 0.45f ? Effect.Dash : 0;
			seen |= enemy.GetCurrentHealth() > health + enemy.Stats.MaxHealth / 20 ? Effect.Heals : 0;
			enemyAt = enemy.transform.position;
			health = enemy.GetCurrentHealth();
			if (!enemy.IsInState("attack"))
			{
				enemy.GoToState("puppet");
			}
			EngineLoop.RunFrame(0.02f);
		}
		seen |= damage > 0 ? Effect.Damage : 0;

		Assert.Equal(expected, seen & expected);
		Assert.False(player.IsDead());
		Assert.False(InterfaceManager.genericMenuIsOpen);
		AssertNoErrors();
	}

	// Rule: Harmony (primary hits while energy is below full), Bloodlust (the opponent's missing health) and
	// No Mercy (a stunned player) raise the damage the player takes from the same blow only under their condition.
	[Theory]
	[InlineData("Harmony", "Fireball")]
	[InlineData("Bloodlust", "Smash")]
	[InlineData("No Mercy", "Smash")]
	public void DamagePassivesRaiseTheBlowOnlyUnderTheirCondition(string passive, string primary)
	{
		PlayerActor player = BuildArenaLevel(20);
		PlayerEnemy enemy = StartMatch(Opponent(primary, "", passive));
		EngineLoop.RunFor(9.6f, 0.1f);
		PlayerEnemyAbility_Active swing = null;
		enemy.onAbilityBeginEvent += a => swing = swing ?? a;
		for (float t = 0f; swing == null && t < 10f; t += 0.02f)
		{
			EngineLoop.RunFrame(0.02f);
		}
		Assert.NotNull(swing);
		enemy.GoToState("puppet");
		enemy.AddEnergy(1000f);

		int plain = 100;
		enemy.OnDamageInflicted(player, swing, ref plain, false);
		switch (passive)
		{
			case "Harmony":
				enemy.ConsumeEnergy(20);
				break;
			case "Bloodlust":
				while (enemy.GetCurrentHealth() > enemy.Stats.MaxHealth * 0.2f)
				{
					enemy.TakeDamage(player, enemy.Stats.MaxHealth / 10, BaseAbility.DmgType.UNMITIGATABLE, false);
				}
				break;
			case "No Mercy":
				StatusEffectManager.GetInstance().AddDebuff(player, Debuff.DebuffType.STUN);
				EngineLoop.RunFrame();
				break;
		}
		int raised = 100;
		enemy.OnDamageInflicted(player, swing, ref raised, false);

		Assert.True(plain > 0);
		Assert.True(raised > plain, passive + ": " + raised + " after " + plain);
		AssertNoErrors();
	}

	// Rule: Cunning buffs the opponent (energy cost and cooldown) when it dodges the player's blow, Recovery
	// (energy regeneration) when its shield blocks it.
	[Theory]
	[InlineData("Cunning", "Evasion", Buff.BuffType.ENERGY_REDUCTION)]
	[InlineData("Recovery", "", Buff.BuffType.ENERGY_REGEN)]
	public void DefencePassivesBuffTheOpponentWhenItAvoidsTheBlow(string passive, string active, Buff.BuffType buff)
	{
		PlayerActor player = BuildArenaLevel(20);
		PlayerEnemy.PlayerEnemyDataContainer data = Opponent(active.Length > 0 ? "Swift Strike" : "Fireball", active, passive);
		if (active.Length == 0)
		{
			data.mainHand = LootManager.RollNewHeldItem(1, LootManager.ItemQuality.Legendary, InvHeldEquipmentItem.HeldItemType.WAND);
			data.offHand = LootManager.RollNewHeldItem(1, LootManager.ItemQuality.Legendary, InvHeldEquipmentItem.HeldItemType.SHIELD);
		}
		PlayerEnemy enemy = StartMatch(data);
		EngineLoop.RunFor(9.6f, 0.1f);
		if (active.Length > 0)
		{
			// Evasion's dodge buff is what lets the opponent dodge.
			for (float t = 0f; !StatusEffectManager.GetInstance().ActorHasBuff(enemy, Buff.BuffType.DODGE) && t < 10f; t += 0.02f)
			{
				EngineLoop.RunFrame(0.02f);
			}
		}
		enemy.GoToState("puppet");
		Assert.False(StatusEffectManager.GetInstance().ActorHasBuff(enemy, buff));

		// The player's blows (each asks the opponent whether it takes the hit); the buffs start on the next frame.
		for (int blow = 0; blow < 200; blow++)
		{
			enemy.WillTakeDamage(player);
		}
		EngineLoop.RunFrame();

		Assert.True(StatusEffectManager.GetInstance().ActorHasBuff(enemy, buff));
		Assert.Equal(active.Length > 0, StatusEffectManager.GetInstance().ActorHasBuff(enemy, "Cunning_CD"));
		AssertNoErrors();
	}

	// Rule: Clarity answers an ability with a cooldown by shortening the next one's cooldown, then takes that
	// bonus back when the next one ends.
	[Fact]
	public void ClarityShortensTheCooldownOfTheNextAbility()
	{
		BuildArenaLevel(40);
		PlayerEnemy enemy = StartMatch(Opponent("Fireball", "Acid Burn", "Clarity"));
		EngineLoop.RunFor(9.6f, 0.1f);
		List<float> cooldowns = new List<float>();
		enemy.onAbilityEndEvent += a =>
		{
			if (a.Key == "Acid Burn")
			{
				cooldowns.Add(a.RemainingCooldown / a.Cooldown);
			}
		};
		StatusEffectManager effects = StatusEffectManager.GetInstance();
		for (float t = 0f; cooldowns.Count < 1 && t < 10f; t += 0.02f)
		{
			EngineLoop.RunFrame(0.02f);
		}
		EngineLoop.RunFrame(0.02f);
		Assert.True(effects.ActorHasBuff(enemy, "Clarity_CD"));

		for (float t = 0f; cooldowns.Count < 2 && t < 30f; t += 0.02f)
		{
			EngineLoop.RunFrame(0.02f);
		}
		EngineLoop.RunFrame(0.02f);
		Assert.Equal(2, cooldowns.Count);
		Assert.Equal(cooldowns[0] - 0.3f, cooldowns[1], 3);
		Assert.False(effects.ActorHasBuff(enemy, "Clarity_CD"));
		AssertNoErrors();
	}

	// Rule: Riddle of Steel turns the opponent's armour into damage and follows the armour when it drops; Open
	// Wounds makes the primary's hits bleed.
	[Fact]
	public void RiddleOfSteelFollowsTheArmourAndOpenWoundsMakesThePrimaryBleed()
	{
		PlayerActor player = BuildArenaLevel(20);
		PlayerEnemy enemy = StartMatch(Opponent("Smash", "", "Open Wounds", "Riddle of Steel"));
		StatusEffectManager effects = StatusEffectManager.GetInstance();
		Buff steel = effects.GetBuffOnActor(enemy, "RiddleOfSteel");
		Assert.Equal(LootManager.AffixType.Damage, ((Buff_Stat)steel).ModifiedStat);
		int armor = enemy.PlayerEnemyStats.Armor;
		Assert.True(steel.Power > 0f);
		effects.AddDebuff(player, enemy, Debuff.DebuffType.ARMOR, 5f, 50f);
		EngineLoop.RunFrames(3);
		Assert.True(enemy.PlayerEnemyStats.Armor < armor);
		Assert.Equal(steel.Power / armor * enemy.PlayerEnemyStats.Armor, effects.GetBuffOnActor(enemy, "RiddleOfSteel").Power, 3);

		EngineLoop.RunFor(9.6f, 0.1f);
		for (float t = 0f; !effects.ActorHasDebuff(player, Debuff.DebuffType.BLEED) && t < 10f; t += 0.02f)
		{
			EngineLoop.RunFrame(0.02f);
		}
		Assert.True(effects.ActorHasDebuff(player, Debuff.DebuffType.BLEED));
		AssertNoErrors();
	}

	// Rule: Death Dance speeds the opponent up and leaves a slowing sphere around it when it kills the player.
	[Fact]
	public void DeathDanceSpeedsTheOpponentUpWhenItKillsThePlayer()
	{
		PlayerActor player = BuildArenaLevel(1);
		PlayerEnemy enemy = StartMatch(Opponent("Swift Strike", "", "Death Dance"));
		EngineLoop.RunFor(9.6f, 0.1f);
		for (float t = 0f; !player.IsDead() && t < 30f; t += 0.02f)
		{
			EngineLoop.RunFrame(0.02f);
		}

		Assert.True(player.IsDead());
		Assert.NotNull(enemy.GetComponentInChildren<AbilityTrigger>());
		// The buff starts on the next frame.
		EngineLoop.RunFrame();
		Assert.True(StatusEffectManager.GetInstance().ActorHasBuff(enemy, Buff.BuffType.ATTACK_SPEED));
		AssertNoErrors();
	}

	private static void WithoutProcs(InvAffixItem item)
	{
		if (item != null)
		{
			item.affixes.RemoveAll(a => a.affixType == LootManager.AffixType.Stun || a.affixType == LootManager.AffixType.Slow);
		}
	}

	/// <summary>The effects present now: the player's debuffs and the opponent's buffs.</summary>
	private static Effect Seen(PlayerActor player, PlayerEnemy enemy)
	{
		StatusEffectManager effects = StatusEffectManager.GetInstance();
		Effect seen = 0;
		seen |= effects.ActorHasDebuff(player, Debuff.DebuffType.STUN) ? Effect.Stun : 0;
		seen |= effects.ActorHasDebuff(player, Debuff.DebuffType.SLOW) ? Effect.Slow : 0;
		seen |= effects.ActorHasDebuff(player, Debuff.DebuffType.POISON) ? Effect.Poison : 0;
		seen |= effects.ActorHasDebuff(player, Debuff.DebuffType.SLEEP) ? Effect.Sleep : 0;
		seen |= effects.ActorHasDebuff(player, Debuff.DebuffType.ARMOR) ? Effect.ArmorDown : 0;
		seen |= effects.ActorHasBuff(enemy, Buff.BuffType.SHIELD) ? Effect.Shield : 0;
		seen |= effects.ActorHasBuff(enemy, Buff.BuffType.DODGE) ? Effect.Dodge : 0;
		seen |= effects.ActorHasBuff(enemy, Buff.BuffType.SPRINT) ? Effect.Sprint : 0;
		seen |= effects.ActorHasBuff(enemy, Buff.BuffType.ARMOR) ? Effect.Armor : 0;
		seen |= effects.ActorHasBuff(enemy, Buff.BuffType.HEALING_BOMB) ? Effect.HealingBomb : 0;
		return seen;
	}

	/// <summary>
	/// Opponent data as GetRandomOpponent rolls it for a level-1 player, with the abilities replaced: the primary,
	/// one active and up to three passives (an empty name leaves a slot unfilled, as the game's own data may).
	/// </summary>
	private static PlayerEnemy.PlayerEnemyDataContainer Opponent(string primary, string active, params string[] passives)
	{
		PlayerEnemy.PlayerEnemyDataContainer data = PlayerEnemy.GetRandomOpponent(1);
		data.activeAbilities = new[] { Slot(primary), Slot(active), Slot(""), Slot("") };
		data.passiveAbilities = new[] { Slot(passives[0]), Slot(passives.Length > 1 ? passives[1] : ""), Slot(passives.Length > 2 ? passives[2] : "") };
		return data;
	}

	private static PlayerEnemy.AbilityContainer Slot(string name)
	{
		return new PlayerEnemy.AbilityContainer(name, name.Length > 0 ? 1 : 0);
	}

	/// <summary>Hands the opponent to ArenaManager and starts the arena: the opponent spawns 5 units from the
	/// player and stays a puppet through the intro, then fights. Returns the opponent.</summary>
	private static PlayerEnemy StartMatch(PlayerEnemy.PlayerEnemyDataContainer opponent)
	{
		ArenaManager.SetAsPvpMatch();
		ArenaManager.SetOpponent(opponent);
		new GameObject("ArenaManager").AddComponent<ArenaManager>();
		new GameObject("PlayerEnemySpawn").AddComponent<SpawnPlayerEnemyMessenger>().transform.position = new Vector3(5f, 0f, 0f);
		GameManager.CreateInstance();
		EngineLoop.RunFrame();
		return (PlayerEnemy)UnityEngine.Object.FindObjectOfType(typeof(PlayerEnemy));
	}

	/// <summary>
	/// The arena level with the core world and the prefabs the fight loads: the opponent, the match labels, the
	/// projectiles (a trigger collider on a kinematic body), the ability trigger sphere and the effects whose
	/// parts the abilities read. The player (with its collider) is levelled to level and carries no shield, so
	/// no blow is blocked.
	/// </summary>
	private static PlayerActor BuildArenaLevel(int level)
	{
		World.EnterLevel(Constants.PVP_ARENA, "pvpArena");
		World.RegisterGearMeshes();
		World.RegisterPlayerPrefab().AddComponent<SphereCollider>();
		World.RegisterPvpPrefabs();
		World.RegisterProjectilePrefab<HomingProjectile>("Particles/Jane_Fireball");
		World.RegisterProjectilePrefab<HomingProjectile>("Particles/PoisonDagger");
		World.RegisterProjectilePrefab<HomingProjectile>("Particles/Jane_SleepingDart");
		World.RegisterProjectilePrefab<Projectile>("Particles/Jane_Icicles");
		World.RegisterProjectilePrefab<Projectile>("Particles/Flurry");
		World.RegisterProjectilePrefab<TargetedProjectile_Arcing>("Particles/DeathVial");
		World.RegisterTriggerPrefab<SphereCollider>("AbilityFX/Generic/SphereTrigger");
		World.RegisterParticlePrefab("Particles/Jane_Vortex_Projectile");
		World.RegisterParticlePrefab("Particles/Jane_Vortex_AoE");
		World.RegisterSlashPrefabs();
		PlayerActor player = World.CreateCoreWorld();
		while (player.Stats.CurrentLevel < level)
		{
			player.AddXP(player.GetXpToNextLevel(), player.Stats.CurrentLevel);
		}
		player.equipment.Equip(null, LootManager.ItemSlot.OffHand);
		return player;
	}
}
