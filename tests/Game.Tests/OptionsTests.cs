using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Options: the options menu's checkboxes and sliders set the game's option flags and volumes,
/// which take effect at once and are kept in the save.
/// </summary>
public class OptionsTests : GameTest
{
	private const string OptionsMenuPath = "GUI/Menus/Options/OptionsMenu";

	// Unticking gold text stops gold combat text at once; the joystick opacity slider sets the HUD joystick at once.
	[Fact]
	public void UiTabOptionsTakeEffectAtOnce()
	{
		PlayerActor player = CreateWorldWithOptionsMenu();
		OptionsMenu menu = OpenOptions();
		menu.SendMessage("UI");
		Assert.True(menu.goldCheckbox.isChecked);
		player.AddGold(1234u);
		Assert.True(CombatTextShown(1234u));

		UICamera.Tap(menu.goldCheckbox.gameObject);
		Assert.False(Constants.showGoldText);
		player.AddGold(4321u);
		Assert.False(CombatTextShown(4321u));

		menu.joystickAlphaSlider.sliderValue = 0.4f;
		Assert.Equal(0.4f, Constants.joystickTransparency, 3);
		VirtualJoystick joystick = InterfaceManager.GetInstance().HUD.Joystick;
		Assert.Equal(0.4f, joystick.outlinePanel.alpha, 3);
		Assert.Equal(0.4f, joystick.nubPanel.alpha, 3);
		AssertNoErrors();
	}

	// Options chosen in an earlier session are saved and take effect again when that save is continued.
	[Fact]
	public void SavedOptionsComeBackWhenTheSaveIsContinued()
	{
		CreateWorldWithOptionsMenu();
		OptionsMenu menu = OpenOptions();
		menu.SendMessage("UI");
		UICamera.Tap(menu.goldCheckbox.gameObject);
		UICamera.Tap(menu.lockJoystickCheckbox.gameObject);
		menu.sfxSlider.sliderValue = 0.3f;
		SaveData.Save(true, false);

		NewSession();
		RegisterTitle();
		Application.LoadLevel(Constants.MAIN_MENU_SCENE);
		EngineLoop.RunFrame();
		Assert.True(Constants.showGoldText);
		Assert.True(Constants.LOCK_JOYSTICK);
		GameStartMenu.Instance.SendMessage("StartGame");

		Assert.True(GameStartMenu.Instance.DifficultyMenu.isOpen);
		Assert.False(Constants.showGoldText);
		Assert.False(Constants.LOCK_JOYSTICK);
		Assert.True(Constants.showXPText);
		Assert.Equal(0.3f, AudioManager.sfxVolume, 3);
		AssertNoErrors();
	}

	// Audio off pauses the playing music and on resumes it; the music slider sets the playing music's volume.
	[Fact]
	public void AudioTabPausesResumesAndSetsTheVolumeOfPlayingMusic()
	{
		CreateWorldWithOptionsMenu();
		AudioManager.GetInstance().PlayMusic(new AudioClip { name = "music" });
		AudioSource music = ((SoundEffect[])Object.FindObjectsOfType(typeof(SoundEffect))).Single(s => s.IsPlaying).AudioSrc;
		OptionsMenu menu = OpenOptions();
		menu.SendMessage("Audio");

		UICamera.Tap(menu.enableAudioCheckbox.gameObject);
		Assert.False(Constants.ENABLE_AUDIO);
		Assert.False(music.isPlaying);
		UICamera.Tap(menu.enableAudioCheckbox.gameObject);
		Assert.True(Constants.ENABLE_AUDIO);
		Assert.True(music.isPlaying);

		float fullVolume = music.volume;
		menu.musicSlider.sliderValue = 0.5f;
		Assert.Equal(0.5f, AudioManager.musicVolume, 3);
		Assert.Equal(fullVolume * 0.5f, music.volume, 3);
		AssertNoErrors();
	}

	/// <summary>The core world and the options menu prefab, its controls sending to the menu the handlers
	/// its scene object names.</summary>
	private static PlayerActor CreateWorldWithOptionsMenu()
	{
		OptionsMenu menu = World.RegisterMenuPrefab<OptionsMenu>(OptionsMenuPath);
		Wire(menu.goldCheckbox, "Gold");
		Wire(menu.lockJoystickCheckbox, "LockJoystick");
		Wire(menu.enableAudioCheckbox, "EnableAudio");
		menu.sfxSlider.functionName = "OnSfxVolumeChanged";
		menu.musicSlider.functionName = "OnMusicVolumeChanged";
		menu.joystickAlphaSlider.eventReceiver = menu.gameObject;
		menu.joystickAlphaSlider.functionName = "OnJoystickAlphaChanged";
		return World.CreateCoreWorld();
	}

	/// <summary>The title (scene 1: scene core and the title menu with its intro panels) and the prefabs it loads.</summary>
	private static void RegisterTitle()
	{
		Application.RegisterScene(Constants.MAIN_MENU_SCENE, "MainScene", () =>
		{
			Constants constants = World.BuildSceneCore();
			GameStartMenu title = World.AutoWire<GameStartMenu>(World.Child(constants.uiCamera.gameObject, "GameStartMenu"));
			title.introBG1.AddComponent<MeshRenderer>();
			title.introBG2.AddComponent<MeshRenderer>();
			title.introBG3.AddComponent<MeshRenderer>();
		});
		foreach (string set in new[] { "Atlases", "iPhoneWide", "iPhone", "iPad" })
		{
			Resources.CreatePrefab("Quality/MainScene/MainSceneQuality_" + set + "_HD").AddComponent<Quality_AssetList>();
		}
		World.RegisterGenericMenus();
		World.RegisterMenuPrefab<ChangeDifficultyMenu>("GUI/Menus/DifficultyMenu");
	}

	private static void Wire(UICheckbox checkbox, string handler)
	{
		checkbox.eventReceiver = checkbox.transform.parent.gameObject;
		checkbox.functionName = handler;
	}

	private static OptionsMenu OpenOptions()
	{
		InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.Options);
		Assert.Equal(InterfaceManager.MenuType.Options, InterfaceManager.GetInstance().currentMenuType);
		return InterfaceManager.GetInstance().optionsMenu;
	}

	/// <summary>Whether a combat text showing that amount is up.</summary>
	private static bool CombatTextShown(uint amount)
	{
		return ((ScrollingCombatText[])Object.FindObjectsOfType(typeof(ScrollingCombatText)))
			.Any(t => t.Text != null && t.Text.text.Contains(amount.ToString("N0")));
	}
}
