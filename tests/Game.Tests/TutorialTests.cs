using UnityEngine;
using Xunit;
using Objective = QuestManager.QuestObjective;

/// <summary>
/// Tutorial overlays: InterfaceManager.DisplayOverlayScreen lays an overlay prefab over the game and, for
/// the first-play and ability-menu overlays, lets its TutorialOverlay_* script point its pivots at the live
/// HUD or menu; the cut scene HUD's input blocker takes the tap that dismisses it.
/// </summary>
public class TutorialTests : GameTest
{
	private const string FirstPlayPath = "GUI/TutorialOverlays/FirstPlayOverlay";
	private const string AbilitiesPath = "GUI/TutorialOverlays/AbilityMenuOverlay_General";

	public TutorialTests()
	{
		// The cut scene HUD, whose full-screen input blocker sends any tap to OnAnyInput.
		GameObject hud = Resources.CreatePrefab("GUI/CutScenes/CutSceneHUD");
		UIButtonMessenger blocker = World.AutoWire<CutSceneHeadsUpDisplay>(hud).inputCollider.AddComponent<UIButtonMessenger>();
		blocker.target = hud;
		blocker.onClick = true;
		blocker.onClickMethod = "OnAnyInput";
		Overlay<TutorialOverlay_FirstPlay>(FirstPlayPath);
		Overlay<TutorialOverlay_AbilityMenu>(AbilitiesPath);
	}

	// Rule: when the first-play scene ends the game pauses under the first-play overlay, whose pivots follow the
	// joystick and the ability buttons; taps in the first second are ignored, the next one removes it, resumes
	// the game and starts the walk to the drawbridge.
	[Fact]
	public void FirstPlayOverlayPointsAtTheHudAndATapAfterASecondDismissesIt()
	{
		World.EnterLevel(Constants.JUNGLE_01, "jungle_01_01", () => new GameObject("FirstPlay_New").AddComponent<CutScene>().id = "FirstPlay_New");
		World.CreateCoreWorld();
		GameManager.CreateInstance();
		HeadsUpDisplay hud = InterfaceManager.GetInstance().HUD;
		hud.Joystick.transform.localPosition = new Vector3(-300f, -200f, 0f);
		hud.abilitiesParent.transform.localPosition = new Vector3(280f, -200f, 0f);

		QuestManager.BeginObjective(Objective.FIRST_PLAY);
		EngineLoop.RunFrames(5);
		TutorialOverlay_FirstPlay overlay = Object.FindObjectOfType(typeof(TutorialOverlay_FirstPlay)) as TutorialOverlay_FirstPlay;
		Assert.NotNull(overlay);
		Assert.True(GameManager.isPaused);
		Assert.Equal(-300f, overlay.movementPivot.transform.localPosition.x);
		Assert.Equal(280f, overlay.basicAttackPivot.transform.localPosition.x);
		Assert.Equal(280f, overlay.abilitiesPivot.transform.localPosition.x);

		UICamera.Tap(InterfaceManager.GetInstance().cutSceneHUD.inputCollider);
		EngineLoop.RunFrames(30);
		Assert.True(InterfaceManager.GetInstance().OverlayScreenActive());
		EngineLoop.RunFrames(40);
		UICamera.Tap(InterfaceManager.GetInstance().cutSceneHUD.inputCollider);
		EngineLoop.RunFrame();
		Assert.False(InterfaceManager.GetInstance().OverlayScreenActive());
		Assert.False(overlay);
		Assert.False(GameManager.isPaused);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(Objective.APPROACH_DRAWBRIDGE_01, QuestManager.currentQuestObjective);
		AssertNoErrors();
	}

	// Rule: the ability menu's info overlay points at the menu's passive slots and ability points and lines its
	// stats callout up with the first ability card; after a second a tap dismisses it and the menu stays open.
	[Fact]
	public void AbilityMenuInfoOverlayFollowsTheMenuAndATapLeavesTheMenuOpen()
	{
		World.RegisterAbilityMenu();
		World.CreateCoreWorld();
		GameManager.CreateInstance();
		QuestManager.currentQuestObjective = Objective.ENTER_JUNGLE_LVL_01_03;
		InterfaceManager ui = InterfaceManager.GetInstance();
		ui.PushMenu(InterfaceManager.MenuType.Skills);
		EngineLoop.RunFrame();
		AbilityMenu menu = ui.abilityMenu;
		menu.passiveAbilitySlotsParent.transform.localPosition = new Vector3(150f, 0f, 0f);
		menu.abilityPointsParent.transform.localPosition = new Vector3(-90f, 0f, 0f);
		Assert.NotEqual(0f, menu.abilityTable.children[0].position.x);

		menu.SendMessage("Info");
		TutorialOverlay_AbilityMenu overlay = Object.FindObjectOfType(typeof(TutorialOverlay_AbilityMenu)) as TutorialOverlay_AbilityMenu;
		Assert.Same(menu.passiveAbilitySlotsParent.transform, overlay.assignedAbilsHook.hookTo);
		Assert.Equal(150f, overlay.assignedAbilsHook.transform.localPosition.x);
		Assert.Equal(-90f, overlay.abilityPointsHook.transform.localPosition.x);
		Assert.Equal(menu.abilityTable.children[0].position.x, overlay.abilityStatsObject.transform.position.x);

		EngineLoop.RunFrames(70);
		UICamera.Tap(InterfaceManager.GetInstance().cutSceneHUD.inputCollider);
		EngineLoop.RunFrame();
		Assert.False(ui.OverlayScreenActive());
		Assert.False(overlay);
		Assert.Equal(InterfaceManager.MenuType.Skills, ui.currentMenuType);
		AssertNoErrors();
	}

	// Rule: a tutorial spawner with a delay spawns its enemies once the delay has passed, then goes.
	[Fact]
	public void DelayedTutorialSpawnerSpawnsItsEnemyAfterTheDelay()
	{
		GameObject prefab = Resources.CreatePrefab("Characters/Jungle/Prefabs/Melee");
		World.AutoWire<MeleeEnemy_Jungle_Melee>(prefab);
		World.Child(prefab, "Model").AddComponent<Animation>();
		World.EnterLevel(Constants.JUNGLE_02, "jungle_01_02");
		World.CreateCoreWorld();
		GameManager.CreateInstance();
		Constants.Instance.enemyStyle = Constants.EnemyStyle.JUNGLE;
		QuestManager.currentQuestObjective = Objective.FIRST_PLAY;

		SpawnEnemyMessenger_Tutorial spawner = new GameObject("TutorialSpawn").AddComponent<SpawnEnemyMessenger_Tutorial>();
		spawner.delay = 1f;
		spawner.spawnContainers = new[] { new SpawnEnemyMessenger_Tutorial.SpawnContainer { enemyType = SpawnEnemyMessenger_Tutorial.SpawnType.Melee, spawnPosTransform = new GameObject("At").transform } };
		EngineLoop.RunFrames(30);
		Assert.Null(Object.FindObjectOfType(typeof(MeleeEnemy_Jungle_Melee)));

		EngineLoop.RunFrames(40);
		Enemy enemy = Object.FindObjectOfType(typeof(MeleeEnemy_Jungle_Melee)) as Enemy;
		Assert.NotNull(enemy);
		Assert.Equal("TutorialSpawn", enemy.SpawnName);
		Assert.False(spawner);
		AssertNoErrors();
	}

	/// <summary>An overlay prefab: a UIPanel and the overlay script with a UIHook on each pivot.</summary>
	private static void Overlay<T>(string path) where T : TutorialOverlay_Base
	{
		GameObject prefab = Resources.CreatePrefab(path);
		prefab.AddComponent<UIPanel>();
		World.AutoWire<T>(prefab);
	}
}
