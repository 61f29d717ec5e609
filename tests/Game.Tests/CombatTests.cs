using UnityEngine;
using Xunit;
using AffixType = LootManager.AffixType;
using DmgType = BaseAbility.DmgType;

/// <summary>
/// Combat: damage dealt to enemies and to the player, armour mitigation, dodge and block,
/// reflection and damage shields, bonuses against elites, and what a kill gives the player.
/// </summary>
public class CombatTests : GameTest
{
	// A hit costs the enemy what TakeDamage reports; the kill gives its XP and counts once, a second hit does nothing.
	[Fact]
	public void KillingAnEnemyAwardsItsXpOnceAndCountsTheKill()
	{
		PlayerActor player = Level(Constants.JUNGLE_01);
		Enemy enemy = SpawnEnemy(1, Enemy.EnemyDifficulty.Normal);
		int health = enemy.GetCurrentHealth();

		Assert.Equal(30, enemy.TakeDamage(player, 30, DmgType.UNMITIGATABLE));
		Assert.Equal(health - 30, enemy.GetCurrentHealth());

		enemy.TakeDamage(player, health, DmgType.UNMITIGATABLE);
		Assert.True(enemy.IsDead());
		Assert.Equal(enemy.EnemyStats.XP, player.GetCurrentXp());
		Assert.Equal(1u, player.PlayerStats.TotalEnemiesKilled);

		Assert.Equal(0, enemy.TakeDamage(player, health, DmgType.UNMITIGATABLE));
		Assert.Equal(enemy.EnemyStats.XP, player.GetCurrentXp());
		Assert.Equal(1u, player.PlayerStats.TotalEnemiesKilled);
		EngineLoop.RunFrames(3);
		Assert.False(EngineLoop.QuitRequested);
		AssertNoErrors();
	}

	// Kills in the arena give no XP (the arena pays in its own points).
	[Fact]
	public void ArenaKillGivesNoXp()
	{
		PlayerActor player = Level(Constants.ARENA);
		Enemy enemy = SpawnEnemy(1, Enemy.EnemyDifficulty.Normal);

		enemy.TakeDamage(player, enemy.GetCurrentHealth(), DmgType.UNMITIGATABLE);
		Assert.True(enemy.IsDead());
		Assert.Equal(0, player.GetCurrentXp());
		Assert.Equal(1u, player.PlayerStats.TotalEnemiesKilled);
	}

	// Armour takes armor*0.3/level percent off a hit on the player; full penetration skips it; at least 1 lands.
	[Fact]
	public void ArmorMitigatesHitsOnThePlayerByLevel()
	{
		PlayerActor player = Level(Constants.JUNGLE_01);
		for (int i = 1; i < 10; i++)
		{
			player.LevelUp();
		}
		player.Stats.ModifyStat(AffixType.Armor, 500 - player.Stats.Armor, false);
		Assert.Equal(500, player.Stats.Armor);

		int health = player.GetCurrentHealth();
		Assert.Equal(85, player.TakeDamage(null, 100, DmgType.PHYSICAL));
		Assert.Equal(health - 85, player.GetCurrentHealth());
		Assert.Equal(100, player.TakeDamage(null, 100, DmgType.PHYSICAL, false, false, 1f));

		player.Stats.ModifyStat(AffixType.Armor, 100000, false);
		Assert.Equal(1, player.TakeDamage(null, 100, DmgType.PHYSICAL));
	}

	// A sure dodge or block stops the hit and names the enemy to listeners; an untouchable player is never hit.
	[Fact]
	public void DodgeBlockAndUntouchablePlayerStopHits()
	{
		PlayerActor player = Level(Constants.JUNGLE_01);
		Enemy enemy = SpawnEnemy(1, Enemy.EnemyDifficulty.Normal);
		Enemy dodged = null, blocked = null;
		player.onAttackDodgedEvent += e => dodged = e;
		player.onAttackBlockedEvent += e => blocked = e;

		player.Stats.ModifyStat(AffixType.Dodge_Chance, 100f, false);
		Assert.False(player.WillTakeDamage(enemy));
		Assert.Same(enemy, dodged);

		player.Stats.ModifyStat(AffixType.Block_Chance, 100f, false);
		Assert.False(player.WillTakeDamage(enemy, false, true));
		Assert.Same(enemy, blocked);

		Assert.True(player.WillTakeDamage(enemy, 10, true, true, true, false), "no roll without the accuracy check");
		dodged = blocked = null;
		player.CannotBeHit = true;
		Assert.False(player.WillTakeDamage(enemy));
		Assert.False(player.WillTakeDamage(enemy, 10, true, true, true, false));
		Assert.Null(dodged);
		Assert.Null(blocked);
	}

	// Reflection sends its share of a landed hit back; a full damage shield absorbs the hit and reflects nothing.
	[Fact]
	public void ReflectionHitsTheAssailantAndAFullShieldAbsorbsTheHit()
	{
		PlayerActor player = Level(Constants.JUNGLE_01);
		Enemy enemy = SpawnEnemy(1, Enemy.EnemyDifficulty.Normal);
		player.Stats.ModifyStat(AffixType.Damage_Reflection, 50f, false);
		int enemyHealth = enemy.GetCurrentHealth();
		int health = player.GetCurrentHealth();

		Assert.Equal(40, player.TakeDamage(enemy, 40, DmgType.UNMITIGATABLE));
		Assert.Equal(enemyHealth - 20, enemy.GetCurrentHealth());

		StatusEffectManager.GetInstance().AddBuff(new Buff_DamageShield(player, 10f, 1f, null));
		EngineLoop.RunFrame();
		Assert.Equal(0, player.TakeDamage(enemy, 40, DmgType.UNMITIGATABLE));
		Assert.Equal(health - 40, player.GetCurrentHealth());
		Assert.Equal(enemyHealth - 20, enemy.GetCurrentHealth());
	}

	// The player's hits on elites get the elite bonus, and a crit sets the highest-crit record to what landed.
	[Fact]
	public void PlayerHitOnEliteGetsTheEliteBonusAndRecordsTheCrit()
	{
		PlayerActor player = Level(Constants.JUNGLE_01);
		Enemy elite = SpawnEnemy(1, Enemy.EnemyDifficulty.Elite);
		player.Stats.ModifyStat(AffixType.Increased_Dmg_Vs_Elites, 50f, false);
		int health = elite.GetCurrentHealth();

		int dmg = 100;
		player.OnDamageInflicted(elite, DmgType.UNMITIGATABLE, ref dmg, true);
		Assert.Equal(150, dmg);
		Assert.Equal(health - 150, elite.GetCurrentHealth());
		Assert.Equal(150, player.PlayerStats.HighestCrit);
	}

	private static PlayerActor Level(int index)
	{
		World.EnterLevel(index, "level" + index);
		PlayerActor player = World.CreateCoreWorld();
		GameManager.CreateInstance();
		return player;
	}

	/// <summary>A jungle melee enemy of the given level, spawned from its prefab by ActorFactory.</summary>
	private static Enemy SpawnEnemy(int level, Enemy.EnemyDifficulty difficulty)
	{
		GameObject prefab = Resources.CreatePrefab("Test/JungleMelee");
		World.AutoWire<MeleeEnemy_Jungle_Melee>(prefab);
		World.Child(prefab, "Model").AddComponent<Animation>();
		return ActorFactory.SpawnEnemy(level, prefab, Enemy.EnemyType.Melee, difficulty, new Vector3(2f, 0f, 0f));
	}
}
