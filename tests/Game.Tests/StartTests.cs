using System.IO;
using UnityEngine;
using Xunit;
using Difficulty = Constants.Difficulty;

/// <summary>
/// Start-up and title: scene 0 waits for the expansion file (offering its download), then the
/// title opens; a tap loads the save and offers the difficulties it has unlocked, or offers a new game whose
/// intro leads to the town.
/// </summary>
public class StartTests : GameTest
{
	private const string DifficultyMenuPath = "GUI/Menus/DifficultyMenu";
	private const string TownName = "town_01_01";

	public StartTests()
	{
		RegisterStartScenes();
	}

	// First run: no expansion file shows the download prompt and stays in scene 0; the download leads to the title.
	[Fact]
	public void WithoutExpansionFileTheDownloadIsOfferedThenTheTitleOpens()
	{
		Application.LoadLevel(Constants.SCENE_LOADER);
		EngineLoop.RunFrames(2);
		SceneLoader loader = (SceneLoader)Object.FindObjectOfType(typeof(SceneLoader));
		Assert.True(loader.downloadButtonParent.activeSelf);
		Assert.True(loader.statusLabel.gameObject.activeSelf);
		EngineLoop.RunFrames(5);
		Assert.Equal(Constants.SCENE_LOADER, Application.loadedLevel);

		loader.SendMessage("FetchOBB");
		Assert.False(loader.downloadButtonParent.activeSelf);
		EngineLoop.RunFrames(2);

		Assert.Equal(Constants.MAIN_MENU_SCENE, Application.loadedLevel);
		Assert.True(GameStartMenu.Instance.isOpen);
		Assert.False(GameStartMenu.introPlaying);
		AssertNoErrors();
	}

	// Expansion present: the title opens without the prompt, applies the default options when there is no save,
	// and Escape on the title quits.
	[Fact]
	public void WithExpansionFileTheTitleOpensAtOnceWithDefaultOptionsAndEscapeQuits()
	{
		GooglePlayDownloader.FetchOBB();
		Constants.showXPText = false;
		Application.LoadLevel(Constants.SCENE_LOADER);
		EngineLoop.RunFrame();
		SceneLoader loader = (SceneLoader)Object.FindObjectOfType(typeof(SceneLoader));
		EngineLoop.RunFrame();
		Assert.False(loader.downloadButtonParent.activeSelf);
		EngineLoop.RunFrame();

		Assert.Equal(Constants.MAIN_MENU_SCENE, Application.loadedLevel);
		Assert.True(GameStartMenu.Instance.isOpen);
		Assert.True(Constants.showXPText);
		Assert.False(EngineLoop.QuitRequested);

		Input.SetKey(KeyCode.Escape, true);
		EngineLoop.RunFrame();
		Assert.True(EngineLoop.QuitRequested);
		AssertNoErrors();
	}

	// No save: a tap offers a new game; confirming plays the intro (taps meanwhile do nothing) and it ends in the town.
	[Fact]
	public void NewGamePlaysTheIntroThenLoadsTheTown()
	{
		GameStartMenu title = OpenTitle();
		title.SendMessage("StartGame");
		Assert.False(title.tapToStartLabel.gameObject.activeSelf);
		ConfirmationMenu confirm = title.ConfirmationMenu;
		Assert.True(confirm.isOpen);
		Assert.Equal("gameStartMenu_newGame", confirm.bodyLabel.text);

		confirm.SendMessage("Confirm");
		Assert.True(GameStartMenu.introPlaying);
		EngineLoop.RunFrames(3 * 60);
		Assert.False(confirm.isOpen);
		title.SendMessage("StartGame");
		Assert.False(confirm.isOpen);

		EngineLoop.RunFrames(25 * 60);
		Assert.Equal(TownName, Application.loadedLevelName);
		Assert.False(GameStartMenu.introPlaying);
		AssertNoErrors();
	}

	// Continue offers the difficulties the save reached. A save that reached only Normal keeps Hard and Very Hard
	// locked; one that reached Hard (full version, so not held back by the trial check) unlocks Hard, Very Hard
	// stays locked. Pressing a locked one does nothing; the highest reached asks, then starts the town on it.
	[Theory]
	[InlineData(Difficulty.NORMAL, "Normal", true)]
	[InlineData(Difficulty.HARD, "Hard", false)]
	public void ContinueUnlocksTheDifficultiesTheSaveReached(Difficulty highest, string button, bool hardLocked)
	{
		WriteSave(highest);
		ChangeDifficultyMenu menu = ContinueToDifficultyMenu();
		Assert.Equal(hardLocked, menu.hardLockIcon.enabled);
		Assert.True(menu.veryHardLockIcon.enabled);

		if (hardLocked)
		{
			menu.SendMessage("Hard");
		}
		menu.SendMessage("VeryHard");
		Assert.False(InterfaceManager.genericMenuIsOpen);

		menu.SendMessage(button);
		InterfaceManager.GetInstance().confirmationMenu.SendMessage("Confirm");
		EngineLoop.RunFrames(4);
		Assert.Equal(highest, Constants.gameDifficulty);
		Assert.Equal(TownName, Application.loadedLevelName);
		AssertNoErrors();
	}

	// Reset game: confirming leaves the game for the title with the save and its backup deleted, so the next tap
	// offers a new game.
	[Fact]
	public void ResetGameDeletesTheSaveAndTheTitleOffersANewGame()
	{
		World.EnterLevel(Constants.TOWN_SCENE, TownName);
		World.CreateCoreWorld();
		GameManager.CreateInstance();
		SaveData.Save(true, false);
		Assert.Equal(2, Directory.GetFiles(dataPath).Length);

		new GameObject("ResetButton").AddComponent<ResetGameReceiver>().SendMessage("OnClick");
		InterfaceManager.GetInstance().confirmationMenu.SendMessage("Confirm");
		EngineLoop.RunFrames(4);

		Assert.Equal(Constants.MAIN_MENU_SCENE, Application.loadedLevel);
		Assert.Empty(Directory.GetFiles(dataPath));
		GameStartMenu.Instance.SendMessage("StartGame");
		Assert.Equal("gameStartMenu_newGame", GameStartMenu.Instance.ConfirmationMenu.bodyLabel.text);
		AssertNoErrors();
	}

	// An unreadable save file: the tap reports the load error, and closing it offers Continue or Try Again.
	[Fact]
	public void CorruptSaveReportsTheErrorThenOffersContinueOrRetry()
	{
		WriteSave(Difficulty.NORMAL);
		foreach (string file in Directory.GetFiles(dataPath))
		{
			File.WriteAllText(file, "not a save");
		}
		GameStartMenu title = OpenTitle();

		title.SendMessage("StartGame");
		InformativeMenu info = title.InformativeMenu;
		Assert.True(SaveData.hadErrorWhileLoading);
		Assert.True(info.isOpen);
		Assert.Equal(SaveData.errorMessage, info.bodyLabel.text);

		info.SendMessage("Close");
		ConfirmationMenu confirm = title.ConfirmationMenu;
		Assert.True(confirm.isOpen);
		Assert.Equal("Continue", confirm.confirmLabel.text);
		Assert.Equal("Try Again", confirm.cancelLabel.text);
		AssertNoErrors();
	}

	/// <summary>Scenes 0 to 3 (expansion check, title, loading, town) and the prefabs the title loads: the quality
	/// asset lists (HD: the stand-in device has 1 GB), the generic menus and the difficulty menu.</summary>
	private static void RegisterStartScenes()
	{
		Application.RegisterScene(Constants.SCENE_LOADER, "SceneLoader", () => World.AutoWire<SceneLoader>(new GameObject("SceneLoader")));
		Application.RegisterScene(Constants.MAIN_MENU_SCENE, "MainScene", BuildTitle);
		Application.RegisterScene(Constants.LOADING_SCENE, "LoadingScene", () => new GameObject("Progress").AddComponent<UISlider>());
		Application.RegisterScene(Constants.TOWN_SCENE, TownName, null);
		foreach (string set in new[] { "Atlases", "iPhoneWide", "iPhone", "iPad" })
		{
			Resources.CreatePrefab("Quality/MainScene/MainSceneQuality_" + set + "_HD").AddComponent<Quality_AssetList>();
		}
		World.RegisterGenericMenus();
		World.RegisterMenuPrefab<ChangeDifficultyMenu>(DifficultyMenuPath);
	}

	/// <summary>Scene 1 as its scene file holds it: the scene core and the title menu under the interface camera,
	/// each intro panel with a renderer.</summary>
	private static void BuildTitle()
	{
		Constants constants = World.BuildSceneCore();
		GameStartMenu title = World.AutoWire<GameStartMenu>(World.Child(constants.uiCamera.gameObject, "GameStartMenu"));
		title.introBG1.AddComponent<MeshRenderer>();
		title.introBG2.AddComponent<MeshRenderer>();
		title.introBG3.AddComponent<MeshRenderer>();
	}

	private static GameStartMenu OpenTitle()
	{
		Application.LoadLevel(Constants.MAIN_MENU_SCENE);
		EngineLoop.RunFrame();
		return GameStartMenu.Instance;
	}

	/// <summary>A save of a new character whose highest difficulty reached is the given one, written by the game in
	/// an earlier session; then the session starts over.</summary>
	private void WriteSave(Difficulty highest)
	{
		World.EnterLevel(Constants.TOWN_SCENE, TownName);
		PlayerActor player = World.CreateCoreWorld();
		player.highestDifficulty = highest;
		SaveData.Save(true, false);
		NewSession();
		RegisterStartScenes();
	}

	private ChangeDifficultyMenu ContinueToDifficultyMenu()
	{
		GameStartMenu title = OpenTitle();
		title.SendMessage("StartGame");
		Assert.False(SaveData.hadErrorWhileLoading, SaveData.errorMessage);
		ChangeDifficultyMenu menu = title.DifficultyMenu;
		Assert.True(menu.isOpen);
		return menu;
	}
}
