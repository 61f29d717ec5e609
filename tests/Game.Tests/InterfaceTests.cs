using UnityEngine;
using Xunit;
using MenuType = InterfaceManager.MenuType;

/// <summary>
/// The UI shell: InterfaceManager's menu stack, the queued confirmation dialog and the
/// quest/save alerts.
/// </summary>
public class InterfaceTests : GameTest
{
	/// <summary>A jungle level with the core world, the main and options menus, and a GameManager ticking it.</summary>
	private static InterfaceManager BuildWorld()
	{
		World.EnterLevel(Constants.JUNGLE_01, "jungle_01_01");
		RegisterMainMenu();
		World.RegisterMenuPrefab<OptionsMenu>("GUI/Menus/Options/OptionsMenu");
		World.CreateCoreWorld();
		GameManager.CreateInstance();
		return InterfaceManager.GetInstance();
	}

	/// <summary>The main menu prefab: its stats page wired and a collider on each button Close re-enables.</summary>
	private static MainMenu RegisterMainMenu()
	{
		MainMenu menu = World.RegisterMenuPrefab<MainMenu>("GUI/Menus/MainMenu");
		World.AutoWire<StatsPage>(menu.statsPage.gameObject);
		foreach (GameObject button in new[] { menu.abilitiesButton, menu.equipmentButton, menu.gemsButton, menu.statsButton, menu.optionsButton, menu.closeButton })
		{
			button.AddComponent<BoxCollider>();
		}
		return menu;
	}

	// Rule: a pushed menu closes the one below and pauses the game, a menu already in the stack is not
	// pushed again, a pop reopens the one below, and the last pop resumes the game.
	[Fact]
	public void PushingAMenuClosesTheOneBelowAndPoppingReopensItThenResumesTheGame()
	{
		InterfaceManager ui = BuildWorld();

		ui.PushMenu(MenuType.MainMenu);
		ui.PushMenu(MenuType.Options);
		ui.PushMenu(MenuType.MainMenu);
		Assert.Equal(2, ui.numActiveMenus);
		Assert.Equal(MenuType.Options, ui.currentMenuType);
		Assert.False(ui.mainMenu.isOpen);
		Assert.True(ui.optionsMenu.isOpen);
		Assert.Equal(0f, Time.timeScale);

		ui.PopMenu();
		Assert.Equal(MenuType.MainMenu, ui.currentMenuType);
		Assert.True(ui.mainMenu.isOpen);
		Assert.False(ui.optionsMenu.isOpen);

		ui.PopMenu();
		Assert.Equal(MenuType.None, ui.currentMenuType);
		Assert.Equal(0, ui.numActiveMenus);
		Assert.False(ui.mainMenu.isOpen);
		Assert.Equal(1f, Time.timeScale);
		AssertNoErrors();
	}

	// Rule: confirmation requests made while one is up wait in a queue; the next is shown only once the
	// first is answered and its close animation has ended, and each answer runs its own callback.
	[Fact]
	public void ASecondConfirmationWaitsUntilTheFirstIsAnsweredAndClosed()
	{
		InterfaceManager ui = BuildWorld();
		string answered = null;
		ui.ShowConfirmationMenu("first", () => answered = "first");
		ui.ShowConfirmationMenu("second", () => answered = "second");
		ConfirmationMenu dialog = ui.confirmationMenu;
		Assert.Equal("first", dialog.bodyLabel.text);
		Assert.False(InterfaceManager.CanOpenMenuDirectly);

		dialog.gameObject.SendMessage("Confirm");
		Assert.Equal("first", answered);
		EngineLoop.RunFor(0.5f);
		Assert.Equal("first", dialog.bodyLabel.text);

		EngineLoop.RunFor(0.6f);
		Assert.Equal("second", dialog.bodyLabel.text);
		Assert.True(dialog.isOpen);
		dialog.gameObject.SendMessage("Confirm");
		Assert.Equal("second", answered);
		EngineLoop.RunFor(1.1f);
		Assert.False(dialog.isOpen);
		Assert.True(InterfaceManager.CanOpenMenuDirectly);
		AssertNoErrors();
	}

	// Rule: an alert fades in during play, holds 3 s, fades out and parks at the dead zone; while
	// the main menu (which shows the quest text itself) is up it stays hidden.
	[Fact]
	public void AnAlertFadesInDuringPlayThenLeavesButStaysHiddenUnderTheMainMenu()
	{
		InterfaceManager ui = BuildWorld();
		ui.saveAlert.ShowAlert("saved");
		UILabel label = LabelShowing("saved");
		Assert.Equal(Vector3.zero, label.transform.parent.localPosition);

		EngineLoop.RunFor(1f);
		Assert.Equal(1f, label.alpha, 2);
		EngineLoop.RunFor(4f);
		Assert.Equal(Constants.Instance.deadZone.position, label.transform.parent.position);
		Assert.Equal(string.Empty, label.text);

		ui.PushMenu(MenuType.MainMenu);
		ui.saveAlert.ShowAlert("again");
		EngineLoop.RunFor(0.8f);
		Assert.Equal(0f, label.alpha);
		ui.PopMenu();
		EngineLoop.RunFor(1f);
		Assert.Equal(1f, label.alpha, 2);
		AssertNoErrors();
	}

	// The open map zooms with two fingers: spreading them shrinks the minimap camera's view, pinching them
	// together widens it, never past the standard minimap size or the map menu's size.
	[Fact]
	public void PinchingTheOpenMapZoomsWithinTheMinimapAndMenuSizes()
	{
		MapMenu map = World.RegisterMenuPrefab<MapMenu>("GUI/Menus/MapMenu");
		map.dragCameraMessenger.onPress = true;
		map.dragCameraMessenger.onPressMethod = "OnPress";
		map.dragCameraMessenger.onDrag = true;
		map.dragCameraMessenger.onDragMethod = "OnDrag";
		InterfaceManager ui = BuildWorld();
		Camera cam = MinimapCamera.GetInstance().cachedCamera;
		cam.orthographic = true;
		ui.PushMenu(MenuType.Map);
		GameObject surface = ui.mapMenu.dragCameraMessenger.gameObject;
		Assert.Equal(120f, cam.orthographicSize);

		UICamera.Press(surface, new Vector2(400f, 300f), 0);
		UICamera.Press(surface, new Vector2(500f, 300f), 1);
		UICamera.Drag(new Vector2(-50f, 0f), 0);
		Assert.Equal(120f, cam.orthographicSize);
		UICamera.Drag(new Vector2(-50f, 0f), 0);
		Assert.Equal(110f, cam.orthographicSize);
		for (int i = 0; i < 20; i++)
		{
			UICamera.Drag(new Vector2(-50f, 0f), 0);
		}
		Assert.Equal(Constants.MinimapOrthoSize, cam.orthographicSize);

		UICamera.Drag(new Vector2(-50f, 0f), 1);
		Assert.Equal(Constants.MinimapOrthoSize + 10f, cam.orthographicSize);
		for (int i = 0; i < 10; i++)
		{
			UICamera.Drag(new Vector2(50f, 0f), 0);
		}
		Assert.Equal(120f, cam.orthographicSize);
		AssertNoErrors();
	}

	// A map that doesn't scroll still has its camera centred on the map bounds when the map opens, not left
	// over the player.
	[Fact]
	public void OpeningAMapThatDoesNotScrollCentresItsCamera()
	{
		World.RegisterMenuPrefab<MapMenu>("GUI/Menus/MapMenu");
		InterfaceManager ui = BuildWorld();
		MinimapCamera minimap = MinimapCamera.GetInstance();
		minimap.cachedCamera.orthographic = true;
		minimap.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		minimap.mapIsScrollable = false;
		ActorManager.Player.transform.position = new Vector3(30f, 0f, 20f);
		EngineLoop.RunFrame();
		Assert.Equal(30f, minimap.transform.position.x);

		ui.PushMenu(MenuType.Map);
		Assert.Equal(0f, minimap.transform.position.x);
		Assert.Equal(0f, minimap.transform.position.z);
		AssertNoErrors();
	}

	// An element set to grow instead of move, on an object without a panel, is left as it is.
	[Fact]
	public void AStickThatGrowsWithoutAPanelIsLeftAlone()
	{
		UIStick stick = new GameObject("Stick").AddComponent<UIStick>();
		stick.padding = new RectOffset();
		stick.side = UIAnchor.Side.Right;
		stick.alterSizeInsteadOfPosition = true;
		EngineLoop.RunFrame();
		Assert.Equal(Vector3.zero, stick.transform.localPosition);
		AssertNoErrors();
	}

	/// <summary>The label (of the alert) that shows this text.</summary>
	private static UILabel LabelShowing(string text)
	{
		foreach (UILabel label in Object.FindObjectsOfType(typeof(UILabel)))
		{
			if (label.text == text)
			{
				return label;
			}
		}
		throw new Xunit.Sdk.XunitException("no label shows \"" + text + "\"");
	}
}
