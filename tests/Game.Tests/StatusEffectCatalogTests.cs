using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using AffixType = LootManager.AffixType;
using DmgType = BaseAbility.DmgType;

/// <summary>
/// Each buff and debuff class, added to the player or an enemy as its game callers add it
/// (abilities, potions, elites, armour sets, the death menu), ticked by GameManager's frame loop: what it
/// does while it lasts and that it ends and gives back what it changed. Buff_Stat replacing itself,
/// Buff_Stat_Stacking, stun and sleep are in StatusEffectTests.
/// </summary>
public class StatusEffectCatalogTests : GameTest
{
	// A timed stat effect changes its stat by its power from the next tick on and gives it back when it runs out.
	[Theory]
	[InlineData(typeof(Buff_Stat))]
	[InlineData(typeof(Buff_Armor))]
	[InlineData(typeof(Buff_AttackSpeed))]
	[InlineData(typeof(Buff_Crit))]
	[InlineData(typeof(Buff_Dodge))]
	[InlineData(typeof(Buff_Energy_Reduction))]
	[InlineData(typeof(Buff_Energy_Regen))]
	[InlineData(typeof(Buff_Sprint))]
	[InlineData(typeof(Debuff_Armor))]
	[InlineData(typeof(Debuff_AttackSpeed))]
	[InlineData(typeof(Debuff_Slow))]
	[InlineData(typeof(Debuff_Frozen))]
	[InlineData(typeof(Debuff_Root))]
	public void TimedEffectChangesItsStatUntilItRunsOut(Type type)
	{
		PlayerActor player = Level();
		Enemy enemy = SpawnEnemy(Enemy.EnemyDifficulty.Normal);
		TimedCase c = TimedCases(player, enemy)[type];
		float before = c.read();

		StatusEffect effect = c.add();
		Assert.IsType(type, effect);
		Assert.Equal(before, c.read(), 0.001);
		EngineLoop.RunFrame();
		Assert.True(IsOn(effect));
		Assert.Equal(c.expected(before), c.read(), c.tolerance);

		EngineLoop.RunFor(c.seconds + 0.1f);
		Assert.False(IsOn(effect));
		Assert.Equal(before, c.read(), 0.001);
		AssertNoErrors();
	}

	// Bleed and poison hit once per second, for the assailant's weapon damage times their power, until they end.
	[Theory]
	[InlineData(typeof(Debuff_Bleed))]
	[InlineData(typeof(Debuff_Poison))]
	public void DamageOverTimeHitsOncePerSecondUntilItEnds(Type type)
	{
		PlayerActor player = Level();
		Enemy enemy = SpawnEnemy(Enemy.EnemyDifficulty.Normal);
		enemy.EnemyStats.SetDamage(3, 3);
		player.Stats.ModifyStat(AffixType.Armor, -player.Stats.Armor, false);
		List<int> hits = new List<int>();
		player.onDamageReceivedEvent += (ref int dmg, bool crit) => hits.Add(dmg);

		// Cave pack shred and cave swarm glob, as they call it on the player.
		float power = type == typeof(Debuff_Bleed) ? 2f + enemy.Stats.Strength / 100f : 2f + enemy.Stats.Dexterity / 100f;
		Debuff.DebuffType kind = type == typeof(Debuff_Bleed) ? Debuff.DebuffType.BLEED : Debuff.DebuffType.POISON;
		float seconds = type == typeof(Debuff_Bleed) ? 10f : 10.05f;
		// What one hit of that damage lands: bleeds are physical (the sword and shield loadout takes 10% off),
		// poison is magical.
		int landed = player.TakeDamage(null, Mathf.RoundToInt(3 * power), type == typeof(Debuff_Bleed) ? DmgType.PHYSICAL : DmgType.MAGICAL);
		hits.Clear();
		StatusEffect effect = Effects.AddDebuff(enemy, player, kind, seconds, power);
		Assert.IsType(type, effect);
		int health = player.GetCurrentHealth();

		// Frames of 1/64 s add up to whole seconds exactly (the effects drop any overshoot past a second).
		EngineLoop.RunFor(0.9f, 1f / 64f);
		Assert.Empty(hits);
		EngineLoop.RunFor(seconds + 2f, 1f / 64f);
		Assert.False(IsOn(effect));
		Assert.Equal(10, hits.Count);
		Assert.All(hits, h => Assert.Equal(landed, h));
		Assert.Equal(health - 10 * landed, player.GetCurrentHealth());
		AssertNoErrors();
	}

	// A heal over time gives back 2% of the maximum health at each whole second while it lasts.
	[Fact]
	public void HealOverTimeHealsTwoPercentEachSecond()
	{
		PlayerActor player = Level();
		Enemy enemy = SpawnEnemy(Enemy.EnemyDifficulty.Normal);
		enemy.TakeDamage(player, enemy.GetCurrentHealth() / 2, DmgType.UNMITIGATABLE);
		int health = enemy.GetCurrentHealth();
		int tick = Mathf.RoundToInt(enemy.Stats.MaxHealth * 0.02f);

		// Cave swarm growth: the default five seconds.
		StatusEffect effect = Effects.AddBuff(enemy, Buff.BuffType.HEAL_OVER_TIME);
		Assert.IsType<Buff_HoT>(effect);
		EngineLoop.RunFor(1.05f);
		Assert.Equal(health + tick, enemy.GetCurrentHealth());
		EngineLoop.RunFor(5f);
		Assert.False(IsOn(effect));
		Assert.Equal(health + 4 * tick, enemy.GetCurrentHealth());
		AssertNoErrors();
	}

	// A damage shield takes its share off each hit on the player while it lasts; afterwards hits land whole.
	[Fact]
	public void DamageShieldTakesItsShareOffHitsUntilItEnds()
	{
		PlayerActor player = Level();
		Enemy enemy = SpawnEnemy(Enemy.EnemyDifficulty.Normal);

		// Power Through: a 30% barrier for 10 s.
		StatusEffect effect = Effects.AddBuff(player, Buff.BuffType.SHIELD, 10f, 0.3f, "Particles/PowerThrough");
		Assert.IsType<Buff_DamageShield>(effect);
		EngineLoop.RunFrame();
		Assert.Equal(40, player.TakeDamage(enemy, 57, DmgType.UNMITIGATABLE));

		EngineLoop.RunFor(10.1f);
		Assert.False(IsOn(effect));
		Assert.Equal(57, player.TakeDamage(enemy, 57, DmgType.UNMITIGATABLE));
		AssertNoErrors();
	}

	// Immortality: no damage and no debuffs while it lasts, and the player is mortal again when it ends.
	[Fact]
	public void GodModeKeepsThePlayerUnharmedUntilItEnds()
	{
		PlayerActor player = Level();
		Enemy enemy = SpawnEnemy(Enemy.EnemyDifficulty.Normal);
		int health = player.GetCurrentHealth();

		// The death menu's revive: six seconds.
		StatusEffect effect = Effects.AddBuff(player, Buff.BuffType.GOD_MODE, 6f, "Particles/GodMode");
		Assert.IsType<Buff_Godmode>(effect);
		EngineLoop.RunFrame();
		Assert.Equal(0, player.TakeDamage(enemy, 50, DmgType.UNMITIGATABLE));
		Assert.Null(Effects.AddDebuff(player, Debuff.DebuffType.STUN, 2f));
		Assert.Equal(health, player.GetCurrentHealth());

		EngineLoop.RunFor(6.1f);
		Assert.False(IsOn(effect));
		Assert.Equal(50, player.TakeDamage(enemy, 50, DmgType.UNMITIGATABLE));
		Assert.NotNull(Effects.AddDebuff(player, Debuff.DebuffType.STUN, 2f));
		AssertNoErrors();
	}

	// The healing bomb gathers the damage the player deals while it lasts and heals its share of it at the end.
	[Fact]
	public void HealingBombHealsAShareOfTheDamageDealtWhenItEnds()
	{
		PlayerActor player = Level();
		Enemy enemy = SpawnEnemy(Enemy.EnemyDifficulty.Normal);
		player.TakeDamage(null, 60, DmgType.UNMITIGATABLE);
		int health = player.GetCurrentHealth();

		// Against All Odds: 15% of the damage dealt in 5 s.
		Buff bomb = new Buff_HealingBomb("AgainstAllOdds_HealBomb", player, 5f, 0.15f, "Particles/Jane_AgainstAllOdds_Heal", player.transform);
		Effects.AddBuff(bomb);
		EngineLoop.RunFrame();
		int dmg = 120;
		player.OnDamageInflicted(enemy, DmgType.UNMITIGATABLE, ref dmg, false);
		dmg = 80;
		player.OnDamageInflicted(enemy, DmgType.UNMITIGATABLE, ref dmg, false);
		Assert.Equal(health, player.GetCurrentHealth());

		EngineLoop.RunFor(5.1f);
		Assert.False(IsOn(bomb));
		Assert.Equal(health + 30, player.GetCurrentHealth());
		dmg = 100;
		player.OnDamageInflicted(enemy, DmgType.UNMITIGATABLE, ref dmg, false);
		EngineLoop.RunFor(6f);
		Assert.Equal(health + 30, player.GetCurrentHealth());
		AssertNoErrors();
	}

	// The first armour set's gold bonus adds 20 points to the gold bonus for as long as the set is worn.
	[Fact]
	public void ArmorSetGoldBonusLastsUntilTheSetIsBroken()
	{
		PlayerActor player = Level();
		float before = player.PlayerStats.GoldBonus;

		Buff gold = new Buff_Gold("armorSet_Bonus1", player, 20f, false, toolTipOverride: "% gold");
		Effects.AddBuff(gold);
		EngineLoop.RunFor(30f);
		Assert.True(IsOn(gold));
		Assert.Equal(before + 20f, player.PlayerStats.GoldBonus);

		player.ApplyBuffForArmorSet();
		EngineLoop.RunFrame();
		Assert.False(IsOn(gold));
		Assert.Equal(before, player.PlayerStats.GoldBonus);
		AssertNoErrors();
	}

	// The boss damage set bonus raises the player's bonus against bosses by 5% of itself while the set is worn.
	[Fact]
	public void ArmorSetBossBonusRaisesHitsOnBossesUntilTheSetIsBroken()
	{
		PlayerActor player = Level();
		Enemy boss = SpawnEnemy(Enemy.EnemyDifficulty.Boss);
		player.Stats.ModifyStat(AffixType.Increased_Dmg_Vs_Bosses, 20f, false);

		Buff bonus = new Buff_Boss_Dmg("armorSet_Bonus1", player, 5f, true, toolTipOverride: "% boss damage");
		Effects.AddBuff(bonus);
		EngineLoop.RunFor(30f);
		Assert.True(IsOn(bonus));
		int dmg = 100;
		player.OnDamageInflicted(boss, DmgType.UNMITIGATABLE, ref dmg, false);
		Assert.Equal(121, dmg);

		player.ApplyBuffForArmorSet();
		EngineLoop.RunFrame();
		Assert.False(IsOn(bonus));
		dmg = 100;
		player.OnDamageInflicted(boss, DmgType.UNMITIGATABLE, ref dmg, false);
		Assert.Equal(120, dmg);
		AssertNoErrors();
	}

	/// <summary>How each timed effect is added by its game caller, the stat it changes and to what.</summary>
	private sealed class TimedCase
	{
		public Func<StatusEffect> add;
		public Func<float> read;
		public Func<float, float> expected;
		public float seconds;
		public double tolerance = 0.001;
	}

	private static Dictionary<Type, TimedCase> TimedCases(PlayerActor player, Enemy enemy)
	{
		return new Dictionary<Type, TimedCase>
		{
			// A flat stat buff (as Cunning and the stat potions add theirs): +10 armour for 2 s.
			[typeof(Buff_Stat)] = new TimedCase { add = () => { Buff buff = new Buff_Stat("test", player, 2f, AffixType.Armor, 10f); Effects.AddBuff(buff); return buff; }, read = () => player.Stats.Armor, expected = b => b + 10f, seconds = 2f },
			// Potion of armour (InvRechargeablePotion): +20% armour for 5 s.
			[typeof(Buff_Armor)] = new TimedCase { add = () => Effects.AddBuff(player, Buff.BuffType.ARMOR, 5f, 20f), read = () => player.Stats.Armor, expected = b => b * 1.2f, seconds = 5f, tolerance = 1 },
			// Frenzy legendary: the default +50 attack speed points for 6 s.
			[typeof(Buff_AttackSpeed)] = new TimedCase { add = () => Effects.AddBuff(player, Buff.BuffType.ATTACK_SPEED, 6f), read = () => player.Stats.AttackSpeed, expected = b => b + 0.5f, seconds = 6f },
			// Potion of critical hits: +10 crit chance for 5 s.
			[typeof(Buff_Crit)] = new TimedCase { add = () => Effects.AddBuff(player, Buff.BuffType.CRIT, 5f, 10f), read = () => player.Stats.CritChance, expected = b => b + 10f, seconds = 5f },
			// Evasion: +20 dodge chance.
			[typeof(Buff_Dodge)] = new TimedCase { add = () => Effects.AddBuff(player, Buff.BuffType.DODGE, 5f, 20f), read = () => player.Stats.DodgeChance, expected = b => b + 20f, seconds = 5f },
			// Cunning at its first rank: energy costs 25% less.
			[typeof(Buff_Energy_Reduction)] = new TimedCase { add = () => Effects.AddBuff(player, Buff.BuffType.ENERGY_REDUCTION, 5f, 25f), read = () => player.PlayerStats.EnergyReduction, expected = b => b + 25f, seconds = 5f },
			// Quick Recovery: +50% energy regeneration.
			[typeof(Buff_Energy_Regen)] = new TimedCase { add = () => Effects.AddBuff(player, Buff.BuffType.ENERGY_REGEN, 5f, 50f), read = () => player.PlayerStats.Energy_Regen, expected = b => b * 1.5f, seconds = 5f },
			// Evasion: +40 movement speed points.
			[typeof(Buff_Sprint)] = new TimedCase { add = () => Effects.AddBuff(player, Buff.BuffType.SPRINT, 5f, 40f), read = () => player.MaxMovementSpeed, expected = b => b * 1.4f, seconds = 5f },
			// Intimidate: the enemy loses 35% of its armour.
			[typeof(Debuff_Armor)] = new TimedCase { add = () => Effects.AddDebuff(player, enemy, Debuff.DebuffType.ARMOR, 5f, 35f), read = () => enemy.Stats.Armor, expected = b => b * 0.65f, seconds = 5f, tolerance = 1 },
			// Death Dance: the enemy loses 25 attack speed points.
			[typeof(Debuff_AttackSpeed)] = new TimedCase { add = () => Effects.AddDebuff(player, enemy, Debuff.DebuffType.ATTACK_SPEED, 5f, 25f), read = () => enemy.Stats.AttackSpeed, expected = b => b - 0.25f, seconds = 5f },
			// Arctic boss boomerang: the player loses 40 movement speed points for 2 s.
			[typeof(Debuff_Slow)] = new TimedCase { add = () => Effects.AddDebuff(enemy, player, Debuff.DebuffType.SLOW, 2f, 40f), read = () => player.MaxMovementSpeed, expected = b => b * 0.6f, seconds = 2f },
			// Freezing elites: 1.5 s without movement.
			[typeof(Debuff_Frozen)] = new TimedCase { add = () => Effects.AddDebuff(player, Debuff.DebuffType.FROZEN, 1.5f), read = () => player.MaxMovementSpeed, expected = b => 0f, seconds = 1.5f },
			// Desert webs: rooted for the default 3 s.
			[typeof(Debuff_Root)] = new TimedCase { add = () => Effects.AddDebuff(player, Debuff.DebuffType.ROOT, null, null), read = () => player.MaxMovementSpeed, expected = b => 0f, seconds = 3f },
		};
	}

	private static StatusEffectManager Effects
	{
		get { return StatusEffectManager.GetInstance(); }
	}

	private static bool IsOn(StatusEffect effect)
	{
		return effect is Buff
			? Effects.ActorHasBuff(effect.AffectedActor, effect.Name)
			: Effects.ActorHasDebuff(effect.AffectedActor, effect.Name);
	}

	/// <summary>A core world in a level, ticked once so the weapon loadout buff is on.</summary>
	private static PlayerActor Level()
	{
		World.EnterLevel(Constants.JUNGLE_01, "level4");
		PlayerActor player = World.CreateCoreWorld();
		GameManager.CreateInstance();
		EngineLoop.RunFrame();
		return player;
	}

	/// <summary>A level 10 jungle melee enemy, spawned from its prefab by ActorFactory well away from the player.</summary>
	private static Enemy SpawnEnemy(Enemy.EnemyDifficulty difficulty)
	{
		GameObject prefab = Resources.CreatePrefab("Test/JungleMelee");
		World.AutoWire<MeleeEnemy_Jungle_Melee>(prefab);
		World.Child(prefab, "Model").AddComponent<Animation>();
		return ActorFactory.SpawnEnemy(10, prefab, Enemy.EnemyType.Melee, difficulty, new Vector3(60f, 0f, 0f));
	}
}
