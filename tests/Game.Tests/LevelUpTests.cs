using Xunit;

/// <summary>
/// XP and levelling up: kill XP (AddXP, as Enemy.AwardXP calls it) raises the level along the
/// XP curve, each level adds stats and, from level 5, an ability point, and refills health; enemies far
/// below the player give less, and nothing is gained at the level cap.
/// </summary>
public class LevelUpTests : GameTest
{
	// XP past the thresholds (250+758+1450+2297 to level 5) levels up once per threshold and keeps the rest; each
	// level adds 2 to the stats, health is refilled, the HUD follows, and level 5 adds a 4th ability point.
	[Fact]
	public void XpPastTheThresholdsLevelsUpWithStatsFullHealthAndAnAbilityPointAtFive()
	{
		PlayerActor player = World.CreateCoreWorld();
		player.TakeDamage(null, 20, BaseAbility.DmgType.UNMITIGATABLE);
		int strength = player.Stats.Strength;
		Assert.Equal(250, player.GetXpToNextLevel());
		Assert.Equal(3, player.PlayerStats.UnspentAbilityPoints);

		player.AddXP(4755 + 10, 1);
		Assert.Equal(5, player.PlayerStats.CurrentLevel);
		Assert.Equal(10, player.GetCurrentXp());
		Assert.Equal(strength + 8, player.Stats.Strength);
		Assert.Equal(player.Stats.MaxHealth, player.GetCurrentHealth());
		Assert.Equal("5", InterfaceManager.GetInstance().HUD.lvlLabel.text);
		Assert.Equal(4, player.PlayerStats.UnspentAbilityPoints);
		Assert.Equal(4, player.PlayerStats.TotalAbilityPoints);
		AssertNoErrors();
	}

	// Enemies over five levels below give 20% less XP per further level, but never less than a tenth.
	[Fact]
	public void EnemiesFarBelowThePlayerGiveLessXp()
	{
		PlayerActor player = World.CreateCoreWorld();
		for (int i = 1; i < 20; i++)
		{
			player.LevelUp();
		}

		player.AddXP(100, 15);
		Assert.Equal(100, player.GetCurrentXp());
		player.AddXP(100, 12);
		Assert.Equal(140, player.GetCurrentXp());
		player.AddXP(100, 2);
		Assert.Equal(150, player.GetCurrentXp());
	}

	// A gain reaching the level cap leaves no XP over, and neither XP nor LevelUp goes past the cap.
	[Fact]
	public void NothingIsGainedAtTheLevelCap()
	{
		PlayerActor player = World.CreateCoreWorld();
		for (int i = 2; i < Constants.MAX_PLAYER_LEVEL; i++)
		{
			player.LevelUp();
		}

		player.AddXP(10000000, Constants.MAX_PLAYER_LEVEL);
		Assert.Equal(Constants.MAX_PLAYER_LEVEL, player.PlayerStats.CurrentLevel);
		Assert.Equal(0, player.GetCurrentXp());
		player.AddXP(1000, Constants.MAX_PLAYER_LEVEL);
		player.LevelUp();
		Assert.Equal(Constants.MAX_PLAYER_LEVEL, player.PlayerStats.CurrentLevel);
		Assert.Equal(0, player.GetCurrentXp());
	}
}
