using System.Threading;
using GooglePlayGames;
using UnityEngine;
using Xunit;
using MenuType = InterfaceManager.MenuType;

/// <summary>
/// Cloud save &amp; sync conflict: saves are uploaded to the signed-in account's cloud slot; the
/// Google Play menu's cloud sync loads that copy, compares it with the local save and, when they disagree,
/// lets the player choose which to play on.
/// </summary>
public class CloudSaveTests : GameTest
{
	// Another device's cloud save makes sync ask; taking the cloud copy reloads the game with that character.
	[Fact]
	public void SyncWithAnotherDevicesSaveAsksAndCanContinueOnTheCloudCharacter()
	{
		string thisDevice = SystemInfo.deviceUniqueIdentifier;
		try
		{
			SystemInfo.deviceUniqueIdentifier = "other-device";
			PlayerActor other = World.CreateCoreWorld();
			SignIn();
			Constants.UPLOAD_SAVE_TO_CLOUD = true;
			other.LevelUp();
			other.LevelUp();
			other.AddGold(5000u);
			SaveData.Save(false, true);
			EngineLoop.RunFrame();

			NewSessionKeepingCloud();
			SystemInfo.deviceUniqueIdentifier = thisDevice;
			World.CreateCoreWorld();
			GameManager.CreateInstance();
			SaveData.Save(false, false);
			SyncConflictMenu conflict = CloudSyncFromMenu();

			Assert.Equal(MenuType.SyncConflict, InterfaceManager.GetInstance().currentMenuType);
			Assert.Contains("Level: 1", conflict.localDataBodyLabel.text);
			Assert.Contains("Level: 3", conflict.cloudDataBodyLabel.text);
			Assert.Contains("Gold Coins: " + 5000.ToString("N0"), conflict.cloudDataBodyLabel.text);

			conflict.SendMessage("UseCloudData");
			Assert.True(SaveData.useCloudData);
			InterfaceManager.GetInstance().informativeMenu.SendMessage("Close");
			EngineLoop.RunFrames(4);
			Assert.Equal(Constants.TOWN_SCENE, Application.loadedLevel);
			Assert.Equal(3, World.CreateCoreWorld().PlayerStats.CurrentLevel);
			AssertNoErrors();
		}
		finally
		{
			SystemInfo.deviceUniqueIdentifier = thisDevice;
		}
	}

	// A newer but lower-level local save of this device makes sync ask; keeping it neither switches data nor reloads.
	[Fact]
	public void NewerLocalSaveWithALowerLevelAsksAndCanKeepTheLocalSave()
	{
		PlayerActor player = World.CreateCoreWorld();
		SignIn();
		Constants.UPLOAD_SAVE_TO_CLOUD = true;
		player.LevelUp();
		SaveData.Save(false, true);
		EngineLoop.RunFrame();
		Thread.Sleep(1100); // save timestamps count whole seconds: the local save must be later

		NewSessionKeepingCloud();
		World.CreateCoreWorld();
		GameManager.CreateInstance();
		SaveData.Save(false, false);
		SyncConflictMenu conflict = CloudSyncFromMenu();

		Assert.Equal(MenuType.SyncConflict, InterfaceManager.GetInstance().currentMenuType);
		conflict.SendMessage("UseLocalData");
		InterfaceManager.GetInstance().informativeMenu.SendMessage("Close");
		EngineLoop.RunFrames(4);
		Assert.False(SaveData.useCloudData);
		Assert.Equal(1, SaveData.statsData.level);
		Assert.True(GameManager.hasInstance);
		AssertNoErrors();
	}

	// With no answer from the cloud, sync fails after a minute using no cloud data; cancelling turns upload off.
	[Fact]
	public void SyncWithoutAnAnswerTimesOutAfterAMinuteAndCanTurnUploadOff()
	{
		World.CreateCoreWorld();
		GameManager.CreateInstance();
		GooglePlayManager.Initialize();
		Constants.UPLOAD_SAVE_TO_CLOUD = true;
		CloudSyncFromMenu();

		EngineLoop.RunFor(59f);
		Assert.True(SaveData.waitingForCloudResponse);
		EngineLoop.RunFor(2f);
		Assert.False(SaveData.waitingForCloudResponse);
		Assert.False(SaveData.cloudDataIsValid);
		Assert.False(SaveData.useCloudData);
		ConfirmationMenu confirm = InterfaceManager.GetInstance().confirmationMenu;
		Assert.True(confirm.isOpen);
		Assert.Equal("Error occurred while syncing with cloud data!", confirm.bodyLabel.text);

		confirm.SendMessage("Cancel");
		Assert.False(Constants.UPLOAD_SAVE_TO_CLOUD);
		AssertNoErrors();
	}

	/// <summary>Signs in as the title does, the answer arriving on the next frame.</summary>
	private static void SignIn()
	{
		GooglePlayManager.Initialize();
		GooglePlayManager.SignIn(null);
		EngineLoop.RunFrame();
		Assert.True(GooglePlayManager.isSignedIn);
	}

	/// <summary>A new run of the app on this device (the title initialises Google Play again); the account's cloud
	/// slots and sign-in live on the service, so they outlast the app.</summary>
	private void NewSessionKeepingCloud()
	{
		PlayGamesPlatform cloud = PlayGamesPlatform.Instance;
		NewSession();
		Statics.Set(typeof(PlayGamesPlatform), "_instance", cloud);
		GooglePlayManager.Initialize();
	}

	/// <summary>Opens the Google Play menu and taps its cloud sync; one frame later the cloud's answer is in.
	/// Registers the menus it leads to (sync conflict) and the loading and town scenes a reload goes to.</summary>
	private static SyncConflictMenu CloudSyncFromMenu()
	{
		World.RegisterMenuPrefab<GooglePlayMenu>("GUI/Menus/GooglePlayMenu");
		World.RegisterMenuPrefab<SyncConflictMenu>("GUI/Menus/SyncConflictMenu");
		Application.RegisterScene(Constants.LOADING_SCENE, "LoadingScene", null);
		Application.RegisterScene(Constants.TOWN_SCENE, "town_01_01", null);

		InterfaceManager.GetInstance().PushMenu(MenuType.GooglePlay);
		InterfaceManager.GetInstance().googlePlayMenu.SendMessage("CloudSync");
		EngineLoop.RunFrame();
		return InterfaceManager.GetInstance().syncConflictMenu;
	}
}
