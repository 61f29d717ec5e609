using System.IO;
using UnityEngine;
using Xunit;
using SpawnLocation = Constants.SpawnLocation;

/// <summary>
/// Level loading and scene start, and the app going to the background or quitting: a gameplay
/// scene's LevelInitializer makes the GameManager, whose level load sets every manager up; LevelLoader goes
/// through the loading scene to the next level; pause saves and schedules reminders, resume cancels them.
/// </summary>
public class LevelTests : GameTest
{
	private static readonly Vector3 WaypointPosition = new Vector3(10f, 0f, 20f);
	private static readonly Vector3 NextBorderPosition = new Vector3(-30f, 0f, 5f);

	public LevelTests()
	{
		World.RegisterCorePrefabs();
		// The quality profiles a jungle level applies (HD: the stand-in device has 1 GB).
		foreach (string profile in new[] { "Global/GlobalQuality", "EquipmentAndDrops/EquipmentAndDropsQuality", "Jungle/JungleQuality",
			"Jungle/JungleQuality_01", "Jungle/JungleQuality_02", "Jungle/JungleQuality_03" })
		{
			Resources.CreatePrefab("Quality/" + profile + "_HD").AddComponent<Quality_AssetList>();
		}
		Application.RegisterScene(Constants.MAIN_MENU_SCENE, "MainScene", null);
		Application.RegisterScene(Constants.LOADING_SCENE, "LoadingScene", () => new GameObject("Progress").AddComponent<UISlider>());
		Application.RegisterScene(Constants.JUNGLE_01, "jungle_01_01", BuildLevel);
		// Spelt as the trial check lists it: only the trial would send this name elsewhere.
		Application.RegisterScene(Constants.JUNGLE_02, "Jungle_01_02", BuildLevel);
		Application.RegisterScene(Constants.JUNGLE_03, "jungle_01_03", BuildLevel);
		Application.RegisterScene(Constants.TRIAL_SCENE, "EndTrialScene", null);
	}

	// A gameplay scene sets the whole game up by itself and puts the player at the level's waypoint.
	[Fact]
	public void LoadingAGameplaySceneInitializesEveryManagerAndPlacesThePlayer()
	{
		Application.LoadLevel(Constants.JUNGLE_01);
		EngineLoop.RunFrames(2);

		Assert.False(EngineLoop.QuitRequested, Errors);
		Assert.True(GameManager.hasInstance);
		Assert.NotNull(InterfaceManager.GetInstance().HUD);
		Assert.Equal(WaypointPosition, ActorManager.Player.transform.position);
		Assert.False(GameManager.IsBusy);
		AssertNoErrors();
	}

	// Travel, by name or by index: the game saves on leaving, arrives at the asked level (not the trial's end
	// scene: the full version) at the asked border, records the zone's starting level, says it saved and
	// reports postLevelLoaded once per load.
	[Fact]
	public void TravelSavesThenLoadsTheAskedLevelAtTheAskedBorder()
	{
		Application.LoadLevel(Constants.JUNGLE_01);
		EngineLoop.RunFrames(2);
		PlayerActor player = ActorManager.Player;
		int loaded = 0;
		GameManager.postLevelLoaded += () => loaded++;

		Assert.False(SaveData.localSaveFileExists);
		ActorManager.SpawnPoint = SpawnLocation.NEXT_LEVEL_BORDER;
		LevelLoader.LoadLevel("Jungle_01_02", false);
		Assert.True(GameManager.IsBusy);
		EngineLoop.RunFrames(4);

		Assert.Equal("Jungle_01_02", Application.loadedLevelName);
		Assert.False(GameManager.IsBusy);
		Assert.Equal(1, loaded);
		Assert.True(SaveData.localSaveFileExists);
		Assert.Same(player, ActorManager.Player);
		Assert.Equal(NextBorderPosition, player.transform.position);
		Assert.Equal(player.Stats.CurrentLevel, JungleMapData.Instance.GetCurrentLevelContainer().beginningLevel);
		Assert.True(LabelShows("gameSavedLabel"));

		LevelLoader.LoadLevel(Constants.JUNGLE_03, false);
		EngineLoop.RunFrames(4);
		Assert.Equal(Constants.JUNGLE_03, Application.loadedLevel);
		Assert.Equal(2, loaded);
		AssertNoErrors();
	}

	// Quit to the title: saved, difficulty back to Normal, quest progress cleared, scene 1 loaded.
	[Fact]
	public void QuitToMainMenuSavesAndResetsDifficultyAndQuest()
	{
		Constants.gameDifficulty = Constants.Difficulty.HARD;
		Application.LoadLevel(Constants.JUNGLE_01);
		EngineLoop.RunFrames(2);
		QuestManager.currentQuestObjective = QuestManager.QuestObjective.RETURN_TO_TOWN_01;

		GameManager.QuitToMainMenu();
		EngineLoop.RunFrames(4);

		Assert.Equal(Constants.MAIN_MENU_SCENE, Application.loadedLevel);
		Assert.True(SaveData.localSaveFileExists);
		Assert.Equal(Constants.Difficulty.NORMAL, Constants.gameDifficulty);
		Assert.Equal(QuestManager.QuestObjective.NOTHING, QuestManager.currentQuestObjective);
		Assert.False(GameManager.hasInstance);
		AssertNoErrors();
	}

	// Going to the background while stamina recharges: saved, a reminder for full stamina plus the two later ones,
	// and the game stands still; coming back cancels them and the game runs again.
	[Fact]
	public void PauseSavesSchedulesRemindersAndFreezesTheGameUntilResumed()
	{
		Constants.STAMINA_DISABLED = false;
		Application.LoadLevel(Constants.JUNGLE_01);
		EngineLoop.RunFrames(2);
		LevelLoader.LoadLevel(Constants.JUNGLE_03, false);
		EngineLoop.RunFrames(4);
		Assert.Equal(ActorManager.Player.maxStamina - 1, ActorManager.Player.staminaRemaining);
		DeleteSaves();

		EngineLoop.SendApplicationPause(true);
		Assert.True(SaveData.localSaveFileExists);
		Assert.Equal(3, NotificationManager.NotificationIDs.Count);
		Assert.True(GameManager.IsBusy);
		System.DateTime frozen = TimeManager.currentTime;
		EngineLoop.RunFrames(2 * 60);
		Assert.Equal(frozen, TimeManager.currentTime);

		EngineLoop.SendApplicationPause(false);
		Assert.Empty(NotificationManager.NotificationIDs);
		Assert.False(GameManager.IsBusy);
		EngineLoop.RunFrames(2 * 60);
		Assert.True(TimeManager.currentTime > frozen.AddSeconds(1));
		AssertNoErrors();
	}

	// Quitting with full stamina: saved, only the two later reminders, and the GameManager is gone.
	[Fact]
	public void QuitWithFullStaminaSavesAndSchedulesOnlyTheLaterReminders()
	{
		Application.LoadLevel(Constants.JUNGLE_01);
		EngineLoop.RunFrames(2);
		Assert.True(ActorManager.Player.staminaIsFull);

		Application.Quit();

		Assert.True(SaveData.localSaveFileExists);
		Assert.Equal(2, NotificationManager.NotificationIDs.Count);
		Assert.False(GameManager.hasInstance);
		AssertNoErrors();
	}

	private void DeleteSaves()
	{
		foreach (string file in Directory.GetFiles(dataPath))
		{
			File.Delete(file);
		}
		Assert.False(SaveData.localSaveFileExists);
	}

	/// <summary>A gameplay scene as its scene file holds it: the scene core with its spawn points placed, and
	/// the LevelInitializer.</summary>
	private static void BuildLevel()
	{
		Constants constants = World.BuildSceneCore();
		constants.spawnPoint_waypoint.position = WaypointPosition;
		constants.spawnPoint_levelBorder_next.position = NextBorderPosition;
		new GameObject("LevelInitializer").AddComponent<LevelInitializer>();
	}

	private static bool LabelShows(string text)
	{
		foreach (UILabel label in Object.FindObjectsOfType(typeof(UILabel)))
		{
			if (label.text == text)
			{
				return true;
			}
		}
		return false;
	}
}
