using UnityEngine;
using Xunit;
using AffixType = LootManager.AffixType;
using DmgType = BaseAbility.DmgType;

/// <summary>
/// Buffs, debuffs and status effects: StatusEffectManager applies queued effects on its next
/// tick (GameManager.Update), changes the actors' stats while they last, and handles duplicates, stuns,
/// sleep and dying targets.
/// </summary>
public class StatusEffectTests : GameTest
{
	// The same stat buff added again (same tick or later) replaces the first; a stacking buff stacks to its limit.
	[Fact]
	public void SameStatBuffReplacesButStackingBuffStacks()
	{
		PlayerActor player = Level();
		int armor = player.Stats.Armor;
		float impairs = player.Stats.ReducedMovementImpairs;

		Effects.AddBuff(new Buff_Stat("test", player, 5f, AffixType.Armor, 10f));
		Effects.AddBuff(new Buff_Stat("test", player, 5f, AffixType.Armor, 10f));
		EngineLoop.RunFrame();
		Effects.AddBuff(new Buff_Stat("test", player, 8f, AffixType.Armor, 10f));
		EngineLoop.RunFrames(2);
		Assert.Equal(armor + 10, player.Stats.Armor);

		for (int i = 0; i < 6; i++)
		{
			Effects.AddBuff(new Buff_Stat_Stacking("stacks", player, 10f, AffixType.Reduced_Duration_Of_Mvmt_Impairs, 10f, 4));
			EngineLoop.RunFrame();
		}
		Assert.Equal(impairs + 40f, player.Stats.ReducedMovementImpairs);
	}

	// A stun holds back a queued ability until it ends, and leaves diminishing returns: the next is 25% shorter.
	[Fact]
	public void StunHoldsBackAbilitiesAndTheNextStunIsShorter()
	{
		PlayerActor player = Level();
		World.EquipProtection(player);
		int energy = player.GetCurrentEnergy();

		Effects.AddDebuff(player, Debuff.DebuffType.STUN, 2f);
		EngineLoop.RunFrame();
		Assert.True(player.IsStunned());
		player.QueueAbility(1);
		EngineLoop.RunFrames(60);
		Assert.True(player.IsStunned());
		Assert.Equal(energy, player.GetCurrentEnergy());
		EngineLoop.RunFrames(62);
		Assert.False(player.IsStunned());
		Assert.True(player.GetCurrentEnergy() < energy, "the queued ability runs once the stun is over");
		player.DequeueAbility();

		Effects.AddDebuff(player, Debuff.DebuffType.STUN, 2f);
		EngineLoop.RunFrame();
		Assert.True(player.IsStunned());
		EngineLoop.RunFrames(92);
		Assert.False(player.IsStunned());
	}

	// A hit wakes a sleeping enemy and deals 50% more, plus 0.02% per point of the attacker's dexterity.
	[Fact]
	public void HitWakesASleepingEnemyForBonusDamage()
	{
		PlayerActor player = Level();
		player.Stats.ModifyStat(AffixType.Dexterity, 500f, false);
		Enemy enemy = SpawnEnemy();
		Assert.True(enemy.GetCurrentHealth() > 300);
		Effects.AddDebuff(enemy, Debuff.DebuffType.SLEEP, 10f);
		EngineLoop.RunFrame();
		Assert.True(Effects.ActorHasDebuff(enemy, Debuff.DebuffType.SLEEP));

		int expected = 100 + Mathf.RoundToInt(100 * (0.5f + player.Stats.Dexterity * 0.0002f));
		Assert.Equal(expected, enemy.TakeDamage(player, 100, DmgType.UNMITIGATABLE));
		EngineLoop.RunFrame();
		Assert.False(Effects.ActorHasDebuff(enemy, Debuff.DebuffType.SLEEP));
		Assert.Equal(100, enemy.TakeDamage(player, 100, DmgType.UNMITIGATABLE));
	}

	// An enemy that dies loses all its buffs and debuffs.
	[Fact]
	public void DeadEnemyLosesItsEffects()
	{
		PlayerActor player = Level();
		Enemy enemy = SpawnEnemy();
		Effects.AddBuff(new Buff_Stat("test", enemy, 30f, AffixType.Armor, 10f));
		Effects.AddDebuff(enemy, Debuff.DebuffType.SLOW, 30f);
		EngineLoop.RunFrame();
		Assert.True(Effects.ActorHasBuff(enemy, "test"));

		enemy.TakeDamage(player, enemy.GetCurrentHealth(), DmgType.UNMITIGATABLE);
		EngineLoop.RunFrame();
		Assert.False(Effects.ActorHasBuff(enemy, "test"));
		Assert.False(Effects.ActorHasDebuff(enemy, Debuff.DebuffType.SLOW));
	}

	private static StatusEffectManager Effects
	{
		get { return StatusEffectManager.GetInstance(); }
	}

	private static PlayerActor Level()
	{
		World.EnterLevel(Constants.JUNGLE_01, "level4");
		PlayerActor player = World.CreateCoreWorld();
		GameManager.CreateInstance();
		return player;
	}

	/// <summary>A level 10 jungle melee enemy, spawned from its prefab by ActorFactory.</summary>
	private static Enemy SpawnEnemy()
	{
		GameObject prefab = Resources.CreatePrefab("Test/JungleMelee");
		World.AutoWire<MeleeEnemy_Jungle_Melee>(prefab);
		World.Child(prefab, "Model").AddComponent<Animation>();
		return ActorFactory.SpawnEnemy(10, prefab, Enemy.EnemyType.Melee, Enemy.EnemyDifficulty.Normal, new Vector3(2f, 0f, 0f));
	}
}
