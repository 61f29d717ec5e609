using UnityEngine;
using Xunit;
using MenuType = InterfaceManager.MenuType;

/// <summary>
/// Keyboard and controller input (InputManager): keys come from the interface camera as OnKey and go to
/// the registered key receivers (AbilityButton, UIButtonMessenger); a connected pad is identified by
/// name, its buttons mapped and read each tick of GameManager into abilities and menus.
/// </summary>
public class InputTests : GameTest
{
	// A number key reaches the HUD's ability button through InputManager and runs the ability in that slot.
	[Fact]
	public void NumberKeyRunsTheAbilityInItsSlot()
	{
		PlayerActor player = Level();
		World.EquipProtection(player);
		int energy = player.GetCurrentEnergy();

		Press(KeyCode.Alpha1);
		EngineLoop.RunFrames(5);
		Assert.True(player.GetCurrentEnergy() < energy, "the ability in slot 1 ran");
		AssertNoErrors();
	}

	// Tab, bound on the HUD to the portrait's handler, opens the main menu and closes it again; number keys wait
	// for it to close.
	[Fact]
	public void TabTogglesTheMainMenuAndAbilityKeysWaitWhileItIsOpen()
	{
		HeadsUpDisplay hud = World.RegisterHudPrefab();
		UIButtonMessenger portraitKey = World.Child(hud.gameObject, "PortraitKey").AddComponent<UIButtonMessenger>();
		portraitKey.target = hud.gameObject;
		portraitKey.onKey = true;
		portraitKey.onKeyCode = KeyCode.Tab;
		portraitKey.onKeyMethod = "OnPortraitTapped";
		PlayerActor player = Level();
		World.EquipProtection(player);
		int energy = player.GetCurrentEnergy();

		Press(KeyCode.Tab);
		EngineLoop.RunFrames(5);
		Assert.Equal(MenuType.MainMenu, Menus.currentMenuType);

		Press(KeyCode.Alpha1);
		EngineLoop.RunFrames(5);
		Assert.False(player.AbilityIsQueued(1));
		Assert.Equal(energy, player.GetCurrentEnergy());

		Press(KeyCode.Tab);
		EngineLoop.RunFrames(5);
		Assert.Equal(MenuType.None, Menus.currentMenuType);
		AssertNoErrors();
	}

	// A connected pad is identified by its name: holding X keeps ability 1 queued until it is let go, Start
	// opens the main menu and B closes it.
	[Fact]
	public void PadButtonsRunAbilitiesAndOpenAndCloseTheMainMenu()
	{
		Input.SetJoystickNames("Controller (Xbox 360 Wireless Gamepad)");
		PlayerActor player = Level();
		World.EquipProtection(player);

		Input.SetKey(KeyCode.Joystick1Button3, true);
		EngineLoop.RunFrames(3);
		Assert.True(player.AbilityIsQueued(1));
		Input.SetKey(KeyCode.Joystick1Button3, false);
		EngineLoop.RunFrames(3);
		Assert.False(player.AbilityIsQueued(1));

		Press(KeyCode.Joystick1Button11);
		EngineLoop.RunFrames(5);
		Assert.Equal(MenuType.MainMenu, Menus.currentMenuType);
		Press(KeyCode.Joystick1Button1);
		EngineLoop.RunFrames(5);
		Assert.Equal(MenuType.None, Menus.currentMenuType);
		AssertNoErrors();
	}

	// A d-pad axis half pushed one way is that direction only: the opposite half of the same axis stays up.
	[Fact]
	public void HalfPushedDpadCountsOnlyForItsOwnDirection()
	{
		Input.SetJoystickNames("Controller (Xbox 360 Wireless Gamepad)");
		Level();
		InputManager input = InputManager.Instance;

		Input.SetAxis("Joy1 Axis 5", 0.5f);
		EngineLoop.RunFrame();
		Assert.Equal(InputManager.ButtonState.PRESSED, input.dPadRight.currentState);
		Assert.Equal(InputManager.ButtonState.UP, input.dPadLeft.currentState);

		Input.SetAxis("Joy1 Axis 5", -0.5f);
		EngineLoop.RunFrames(2);
		Assert.Equal(InputManager.ButtonState.UP, input.dPadRight.currentState);
		Assert.Equal(InputManager.ButtonState.DOWN, input.dPadLeft.currentState);
	}

	private static InterfaceManager Menus
	{
		get { return InterfaceManager.GetInstance(); }
	}

	/// <summary>A key goes down for one frame and comes up again.</summary>
	private static void Press(KeyCode key)
	{
		Input.SetKey(key, true);
		EngineLoop.RunFrame();
		Input.SetKey(key, false);
	}

	/// <summary>A gameplay level past the tutorial (the HUD shows the ability buttons) whose scene holds the
	/// InputManager, started as GameManager.InitializeAll starts it, on a device with a keyboard (the interface
	/// camera sends keys), with the cut scene HUD and the main menu (a collider on each button it re-enables).</summary>
	private static PlayerActor Level()
	{
		World.EnterLevel(Constants.JUNGLE_01, "level4");
		new GameObject("InputManager").AddComponent<InputManager>();
		World.AutoWire<CutSceneHeadsUpDisplay>(Resources.CreatePrefab("GUI/CutScenes/CutSceneHUD"));
		MainMenu menu = World.RegisterMenuPrefab<MainMenu>(World.MainMenuPath);
		World.AutoWire<StatsPage>(menu.statsPage.gameObject);
		foreach (GameObject button in new[] { menu.abilitiesButton, menu.equipmentButton, menu.gemsButton, menu.statsButton, menu.optionsButton, menu.closeButton })
		{
			button.AddComponent<BoxCollider>();
		}
		PlayerActor player = World.CreateCoreWorld();
		QuestManager.currentQuestObjective = QuestManager.QuestObjective.ENTER_JUNGLE_LVL_01_03;
		InterfaceManager.GetInstance().HUD.Show(true);
		InputManager.Instance.Initialize();
		Constants.Instance.uiCamera.useKeyboard = true;
		GameManager.CreateInstance();
		EngineLoop.RunFrame();
		return player;
	}
}
