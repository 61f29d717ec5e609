using System;
using UnityEngine;
using Xunit;
using MenuType = InterfaceManager.MenuType;

/// <summary>
/// Stamina and energy: arriving in a level past the first jungle maps costs a stamina
/// point that comes back after half an hour of clock time; an empty bar blocks travel until it is
/// refilled for a royal coin; abilities spend energy only when there is enough.
/// </summary>
public class StaminaTests : GameTest
{
	// Rule: arriving at level 6 through a waypoint costs 1 of 5 stamina and starts a 30 min recharge;
	// once the clock has moved on 31 minutes the point is back.
	[Fact]
	public void ArrivalCostsAPointThatComesBackAfterHalfAnHour()
	{
		PlayerActor player = BuildLevel();
		ActorManager.SpawnPoint = Constants.SpawnLocation.WAYPOINT;
		GameManager.PostLevelLoad();
		Assert.Equal(4, player.staminaRemaining);
		Assert.InRange(player.GetTimeUntilStaminaFull().TotalMinutes, 29.9, 30.0);

		GameManager.CreateInstance();
		EngineLoop.RunFrames(29, 60f);
		Assert.Equal(4, player.staminaRemaining);
		EngineLoop.RunFrames(2, 60f);
		Assert.Equal(5, player.staminaRemaining);
		Assert.Equal(TimeSpan.Zero, player.GetTimeUntilStaminaFull());
		AssertNoErrors();
	}

	// Rule: arriving through the town portal, or with stamina switched off, costs nothing.
	[Fact]
	public void PortalArrivalAndDisabledStaminaCostNothing()
	{
		PlayerActor player = BuildLevel();
		ActorManager.SpawnPoint = Constants.SpawnLocation.PORTAL_LOCATION;
		GameManager.PostLevelLoad();
		Assert.Equal(5, player.staminaRemaining);

		Constants.STAMINA_DISABLED = true;
		ActorManager.SpawnPoint = Constants.SpawnLocation.WAYPOINT;
		GameManager.PostLevelLoad();
		Assert.Equal(5, player.staminaRemaining);
		AssertNoErrors();
	}

	// Rule: with no stamina left, travel asks for a refill instead of leaving; the refill costs one royal
	// coin (none: the coin shop opens instead), fills the bar and returns to the travel menu.
	[Fact]
	public void EmptyStaminaBlocksTravelUntilARoyalCoinRefillsIt()
	{
		PlayerActor player = BuildLevel();
		ActorManager.SpawnPoint = Constants.SpawnLocation.WAYPOINT;
		for (int i = 0; i < 5; i++)
		{
			GameManager.PostLevelLoad();
		}
		Assert.Equal(0, player.staminaRemaining);

		InterfaceManager ui = InterfaceManager.GetInstance();
		bool travelled = false;
		ui.PushMenu(MenuType.ExitLevel, menu => ((ExitLevelMenu)menu).Initialize(7, () => travelled = true));
		ui.exitLevelMenu.SendMessage("ConfirmTravel");
		Assert.False(travelled);
		Assert.Equal(MenuType.RefillStamina, ui.currentMenuType);

		ui.refillStaminaMenu.SendMessage("RefillStamina");
		Assert.Equal(MenuType.InApp_Dynamic, ui.currentMenuType);
		Assert.Equal(0, player.staminaRemaining);
		ui.PopMenu();

		player.AddRoyalCoins(1u);
		ui.refillStaminaMenu.SendMessage("RefillStamina");
		Assert.Equal(5, player.staminaRemaining);
		Assert.Equal(0u, player.GetRoyalCoins());
		Assert.Equal(MenuType.ExitLevel, ui.currentMenuType);

		ui.exitLevelMenu.SendMessage("ConfirmTravel");
		Assert.True(travelled);
		Assert.Equal(MenuType.None, ui.currentMenuType);
		AssertNoErrors();
	}

	// Rule: energy is spent only when there is enough for the whole cost, comes back over time, and
	// with unlimited energy nothing is taken.
	[Fact]
	public void EnergyIsSpentOnlyWhenThereIsEnoughAndRegenerates()
	{
		PlayerActor player = BuildLevel();
		int full = player.GetCurrentEnergy();
		Assert.False(player.ConsumeEnergy(full + 1));
		Assert.Equal(full, player.GetCurrentEnergy());
		Assert.True(player.ConsumeEnergy(full));
		Assert.Equal(0, player.GetCurrentEnergy());

		GameManager.CreateInstance();
		EngineLoop.RunFor(2f);
		Assert.InRange(player.GetCurrentEnergy(), 1, full - 1);

		Constants.unlimitedEnergy = true;
		int energy = player.GetCurrentEnergy();
		Assert.True(player.ConsumeEnergy(full));
		Assert.Equal(energy, player.GetCurrentEnergy());
		AssertNoErrors();
	}

	/// <summary>
	/// Level 6 (the first level whose arrival costs stamina) with stamina switched on, the clock
	/// synced (its fallback is the device clock), the core world and the travel and refill menus.
	/// </summary>
	private static PlayerActor BuildLevel()
	{
		Constants.STAMINA_DISABLED = false;
		TimeManager.SyncTimeWithServer(true);
		World.EnterLevel(Constants.JUNGLE_03, "jungle_01_03");
		World.RegisterMenuPrefab<ExitLevelMenu>("GUI/Menus/ExitLevelMenu");
		World.RegisterMenuPrefab<RefillStaminaMenu>("GUI/Menus/RefillStaminaMenu");
		World.RegisterMenuPrefab<InAppMenu_Dynamic>("GUI/Menus/InAppMenu_Dynamic");
		return World.CreateCoreWorld();
	}
}
