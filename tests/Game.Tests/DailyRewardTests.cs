using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Daily rewards: the reward menu checks the time with the time server (here it can't reach it,
/// so it shows its error panel and a retry button); tapping one of the chests once the cooldown is over
/// grants one reward of gold, royal coins or an item, and the next one waits 5 more minutes per claim.
/// </summary>
public class DailyRewardTests : GameTest
{
	private readonly PlayerActor _player;
	private readonly DailyRewardChest[] _chests = new DailyRewardChest[3];

	public DailyRewardTests()
	{
		DailyRewardMenu prefab = World.RegisterMenuPrefab<DailyRewardMenu>("GUI/Menus/DailyRewardMenu");
		prefab.errorPanel.AddComponent<UIPanel>();
		World.AutoWire<CurrentlyEquippedWidget>(prefab.equipmentInfo.gameObject);
		World.AutoWire<InventoryGemWidget>(prefab.gemInfo.gameObject);
		for (int i = 0; i < _chests.Length; i++)
		{
			World.AutoWire<DailyRewardChest>(World.Child(prefab.gameObject, "Chest" + i)).id = i;
		}
		World.RegisterParticlePrefab("Particles/identifyParticle");
		_player = World.CreateCoreWorld();
	}

	// With the cooldown over, a tapped chest grants exactly one reward and the next one is due in 5 minutes.
	[Fact]
	public void TappedChestGrantsOneRewardAndStartsTheCooldown()
	{
		DailyRewardMenu menu = OpenDailyReward();
		Assert.True(menu.errorPanel.activeSelf);
		Assert.True(menu.syncErrorMessage.gameObject.activeSelf);
		Assert.False(TimeManager.successfullySyncedWithServer);
		Reward before = new Reward(_player);

		Tap(menu, 1);

		Reward gained = new Reward(_player) - before;
		Assert.Equal(1, (gained.items > 0 ? 1 : 0) + (gained.gold > 0 ? 1 : 0) + (gained.coins > 0 ? 1 : 0));
		Assert.InRange(gained.items, 0, 1);
		Assert.Equal(1, _player.PlayerStats.TotalDailyRewardsClaimed);
		Assert.Equal(TimeManager.currentTime.AddMinutes(5), _player.PlayerStats.NextDailyReward);
		Assert.True(Chest(menu, 1).claimedLabel.enabled);
		Assert.True(menu.rewardPanel.activeSelf);
		AssertNoErrors();
	}

	// During the cooldown a chest gives nothing; once it has run out the next claim is granted and the one
	// after waits 10 minutes.
	[Fact]
	public void ChestGivesNothingUntilTheCooldownHasRunOut()
	{
		DailyRewardMenu menu = OpenDailyReward();
		Tap(menu, 0);
		Reward afterFirst = new Reward(_player);

		Tap(menu, 2);
		Assert.Equal(1, _player.PlayerStats.TotalDailyRewardsClaimed);
		Assert.Equal(afterFirst, new Reward(_player));

		// Five minutes pass (GameManager.Update ticks the clock each frame).
		EngineLoop.RunFor(5 * 60 + 1, 1f);
		TimeManager.Tick();
		Tap(menu, 2);
		Assert.Equal(2, _player.PlayerStats.TotalDailyRewardsClaimed);
		Assert.NotEqual(afterFirst, new Reward(_player));
		Assert.Equal(TimeManager.currentTime.AddMinutes(10), _player.PlayerStats.NextDailyReward);
		AssertNoErrors();
	}

	// The retry button asks the time server again on the next frame; when it still can't be reached the
	// error and the button come back.
	[Fact]
	public void RetryingTheTimeServerShowsTheErrorAgainWhenItStillFails()
	{
		DailyRewardMenu menu = OpenDailyReward();

		menu.gameObject.SendMessage("SyncWithServer");
		Assert.True(menu.syncingMessage.gameObject.activeSelf);
		Assert.False(menu.syncButton.activeSelf);
		EngineLoop.RunFrame();

		Assert.False(TimeManager.successfullySyncedWithServer);
		Assert.False(menu.syncingMessage.gameObject.activeSelf);
		Assert.True(menu.syncErrorMessage.gameObject.activeSelf);
		Assert.True(menu.syncButton.activeSelf);
		Assert.True(menu.errorPanel.activeSelf);
		AssertNoErrors();
	}

	private DailyRewardMenu OpenDailyReward()
	{
		InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.DailyReward);
		Assert.Equal(InterfaceManager.MenuType.DailyReward, InterfaceManager.GetInstance().currentMenuType);
		return InterfaceManager.GetInstance().dailyRewardMenu;
	}

	private static DailyRewardChest Chest(DailyRewardMenu menu, int id)
	{
		return Array.Find(menu.GetComponentsInChildren<DailyRewardChest>(), c => c.id == id);
	}

	private static void Tap(DailyRewardMenu menu, int id)
	{
		Chest(menu, id).gameObject.SendMessage("Claim");
	}

	/// <summary>What the player holds that a reward adds to: stored items, gold, royal coins.</summary>
	private struct Reward
	{
		public int items;
		public long gold;
		public long coins;

		public Reward(PlayerActor player)
		{
			items = player.storage.GetEquipmentCount() + player.storage.GetGemCount();
			gold = player.GetGold();
			coins = player.GetRoyalCoins();
		}

		public static Reward operator -(Reward a, Reward b)
		{
			return new Reward { items = a.items - b.items, gold = a.gold - b.gold, coins = a.coins - b.coins };
		}
	}
}
