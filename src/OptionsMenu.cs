/*
 * Drives an options screen with Video, Audio, UI and Debug tabs, and keeps it in step with the
 * static settings in Constants and AudioManager. Initialize loads the slider positions, and Open
 * switches back to the last tab recorded in _currentTab, falling back to Video. Each tab method
 * copies the current settings into its controls, hides the other tab roots, shows its own and
 * recolours the tab backgrounds. The handler methods below work the other way, writing each
 * control's new value straight back into the matching setting. When a controller is in use, focus
 * is handed to a control one frame later through DelayedSetButton.
 */
using UnityEngine;
using System.Collections;

public class OptionsMenu : BaseMenu
{
	public UIPanel mainPanel;

	public UITable videoOptionsTable;
	public UITable uiOptionsTable;

	public GameObject videoOptionsParent;
	public GameObject audioOptionsParent;
	public GameObject uiOptionsParent;
	public GameObject debugOptionsParent;
	public GameObject debugTabParent;

	public UISprite videoTabBg;
	public UISprite audioTabBg;
	public UISprite uiTabBg;
	public UISprite debugTabBg;

	#region AUDIO VARS
	public UICheckbox enableAudioCheckbox;
	public UISlider sfxSlider;
	public UISlider musicSlider;
	public UISlider ambientSlider;
	#endregion

	#region VIDEO VARS
	public GameObject enableShadowsParent;
	public GameObject enableBloodParent;
	public UICheckbox shadowsCheckbox;
	public UICheckbox bloodCheckbox;
	public UICheckbox foliageCheckbox;
	public UICheckbox breakablePhysicsCheckbox;
	#endregion

	#region COMBAT TEXT VARS
	public GameObject generalTabCollider;
	public GameObject combatTextTabCollider;

	/// <summary>
	/// Both sections start expanded; GeneralTab and CombatTextTab flip these and rewire up/down
	/// navigation between the section headers to match.
	/// </summary>
	private bool _generalTabExpanded = true;
	private bool _combatTextExpanded = true;

	/**
	 * General
	 * */
	public UISlider joystickAlphaSlider;
	public UICheckbox lockJoystickCheckbox;
	public UICheckbox showEnemyHealthBarsCheckbox;
	public UICheckbox showGemSlotChangesCheckbox;

	/**
	 * COMBAT TEXT
	 * */
	public UICheckbox useCumulativeTextCheckbox;
	
	public UICheckbox notificationsCheckbox;
	
	public UICheckbox playerDamageCheckbox;
	public UICheckbox playerHealingCheckbox;
	public UICheckbox playerMitigationCheckbox;
	public UICheckbox playerEnergyCheckbox;

	public UICheckbox enemyDamageCheckbox;
	public UICheckbox enemyHealingCheckbox;
	public UICheckbox enemyMitigationCheckbox;

	public UICheckbox goldCheckbox;
	public UICheckbox xpCheckbox;
	#endregion

	//DEBUG VARS
	public UICheckbox godModeCheckbox;
	public UICheckbox unlimitedEnergyCheckbox;
	public UICheckbox showFpsCheckbox;

	//NAVIGATION VARS
	#region NAVIGATION
	private enum CurrentTab
	{
		NONE,
		VIDEO,
		AUDIO,
		UI
	}
	/// <summary>
	/// Defaults to NONE, which Open treats like VIDEO. The enum has no debug entry, and Debug()
	/// never writes this field, so after viewing the debug tab Open goes back to whichever tab was
	/// last recorded.
	/// </summary>
	private CurrentTab _currentTab;

	private GameObject _prevCenteredObject;

	public UINavigableControl videoTab;
	#endregion

	#region OBJECTS

	public GameObject joystickParent;

	#endregion

	#region FUNDAMENTALS

	public UIDraggablePanel videoDraggablePanel;
	public UIDraggablePanel audioDraggablePanel;
	public UIDraggablePanel uiDraggablePanel;

	/// <summary>
	/// Sets every slider that is assigned from its stored volume or transparency, so the screen
	/// shows current values before any tab is built.
	/// </summary>
	public override void Initialize ()
	{
		canCloseMenu = true;
		
		if(sfxSlider)
		{
			// Routes the slider's change notifications to this object, which holds
			// OnSfxVolumeChanged and its siblings.
			sfxSlider.eventReceiver = gameObject;
			
			sfxSlider.sliderValue = AudioManager.sfxVolume;
		}
		
		if(musicSlider)
		{
			musicSlider.eventReceiver = gameObject;
			
			musicSlider.sliderValue = AudioManager.musicVolume;
		}
		
		if(ambientSlider)
		{
			ambientSlider.eventReceiver = gameObject;
			
			ambientSlider.sliderValue = AudioManager.ambientVolume;
		}

		if(joystickAlphaSlider)
		{
			joystickAlphaSlider.sliderValue = Constants.joystickTransparency;
		}

		// The debug tab starts hidden each time the menu is initialized.
		debugTabParent.SetActive(false);
	}

	public override void Open()
	{
		SoldaTia.UpdateUIHooks(gameObject);

		// Restores the last visible tab so reopening the menu returns the player to where they
		// left off; NONE falls through to the Video case.
		switch(_currentTab)
		{
		case CurrentTab.NONE:
		case CurrentTab.VIDEO:
			Video();
			break;
		case CurrentTab.AUDIO:
			Audio();
			break;
		case CurrentTab.UI:
			UI ();
			break;
		}

		base.Open();
	}

	public override void Close ()
	{		
		base.Close ();
	}

	/// <summary>
	/// Pops this menu off the InterfaceManager stack only when canCloseMenu allows it; Initialize
	/// sets that flag to true.
	/// </summary>
	public void CloseMenu()
	{
		if(canCloseMenu)
		{
			InterfaceManager.GetInstance().PopMenu();
		}
	}

	#endregion

	#region VIDEO

	/// <summary>
	/// Refreshes the video checkboxes from Constants before switching tabs, so the boxes show the
	/// stored values rather than whatever was last clicked.
	/// </summary>
	public void Video()
	{
		if(shadowsCheckbox)
		{
			shadowsCheckbox.isChecked = Constants.ENABLE_SHADOWS;
		}

		if(bloodCheckbox)
		{
			bloodCheckbox.isChecked = Constants.ENABLE_BLOOD;
		}

		if(foliageCheckbox)
		{
			foliageCheckbox.isChecked = Constants.ENABLE_FOLIAGE;
		}

		if(breakablePhysicsCheckbox)
		{
			breakablePhysicsCheckbox.isChecked = Constants.USE_BREAKABLE_PHYSICS;
		}

		#region TABS
		// Each other tab root is turned off only when it is active; the video root is then
		// switched on whatever its state.
		if(audioOptionsParent != null)
		{
			if(audioOptionsParent.activeSelf)
			{
				audioOptionsParent.SetActive(false);
			}
		}

		if(uiOptionsParent != null)
		{
			if(uiOptionsParent.activeSelf)
			{
				uiOptionsParent.SetActive(false);
			}
		}

		if(debugOptionsParent != null)
		{
			if(debugOptionsParent.activeSelf)
			{
				debugOptionsParent.SetActive(false);
			}
		}

		if(videoOptionsParent != null)
		{
			videoOptionsParent.SetActive(true);
		}

		if(audioTabBg)
		{
			audioTabBg.color = ColorBank.DarkDarkGray;
		}

		if(uiTabBg)
		{
			uiTabBg.color = ColorBank.DarkDarkGray;
		}

		if(debugTabBg)
		{
			debugTabBg.color = ColorBank.DarkDarkGray;
		}

		// The selected tab is drawn in DarkGreen and the other three in DarkDarkGray; every tab
		// method repeats this pattern for its own tab.
		if(videoTabBg)
		{
			videoTabBg.color = ColorBank.DarkGreen;
		}
		#endregion

		// The foliage row is hidden on every visit, so the activeSelf checks below and in
		// ResetVideoNavigation skip it.
		foliageCheckbox.gameObject.SetActive(false);

		_currentTab = CurrentTab.VIDEO;

		// Hides the shadows row when the hardware lacks shadow support or
		// Constants.isSamsungDevice is set, then asks the table to reposition so the remaining
		// rows close the gap.
		if(!SystemInfo.supportsShadows || Constants.isSamsungDevice)
		{
			enableShadowsParent.SetActive(false);

			if(videoOptionsTable)
			{
				videoOptionsTable.repositionNow = true;
			}
		}

		// Controller navigation is rebuilt only after rows have been hidden, because the linking
		// depends on which rows are still active.
		if(SoldaTia.PlatformSupportsController())
		{
			ResetVideoNavigation();

			// Initial focus goes to the first active row in the order breakable physics, foliage,
			// shadows, blood; with foliage hidden and shadows supported, focus lands on
			// breakablePhysicsCheckbox.
			if(breakablePhysicsCheckbox && breakablePhysicsCheckbox.gameObject.activeSelf)
			{
				ManagedCoroutine.Create(DelayedSetButton(breakablePhysicsCheckbox));
			}
			else if(foliageCheckbox && foliageCheckbox.gameObject.activeSelf)
			{
				ManagedCoroutine.Create(DelayedSetButton(foliageCheckbox));
			}
			else if(shadowsCheckbox && shadowsCheckbox.gameObject.activeSelf)
			{
				ManagedCoroutine.Create(DelayedSetButton(shadowsCheckbox));
			}
			else if(bloodCheckbox && bloodCheckbox.gameObject.activeSelf)
			{
				ManagedCoroutine.Create(DelayedSetButton(bloodCheckbox));
			}
		}
	}
	#endregion VIDEO

	#region AUDIO
	/// <summary>
	/// Focus is requested before the audio root is turned on, but DelayedSetButton waits a frame,
	/// so the switch below has finished by the time focus is set.
	/// </summary>
	public void Audio()
	{
		ManagedCoroutine.Create(DelayedSetButton(enableAudioCheckbox));

		if(enableAudioCheckbox)
		{
			enableAudioCheckbox.isChecked = Constants.ENABLE_AUDIO;
		}

		#region TABS
		if(videoOptionsParent != null)
		{
			if(videoOptionsParent.activeSelf)
			{
				videoOptionsParent.SetActive(false);
			}
		}

		if(uiOptionsParent != null)
		{
			if(uiOptionsParent.activeSelf)
			{
				uiOptionsParent.SetActive(false);
			}
		}

		if(debugOptionsParent != null)
		{
			if(debugOptionsParent.activeSelf)
			{
				debugOptionsParent.SetActive(false);
			}
		}

		if(audioOptionsParent != null)
		{
			audioOptionsParent.SetActive(true);
		}

		if(videoTabBg)
		{
			videoTabBg.color = ColorBank.DarkDarkGray;
		}

		if(uiTabBg)
		{
			uiTabBg.color = ColorBank.DarkDarkGray;
		}

		if(debugTabBg)
		{
			debugTabBg.color = ColorBank.DarkDarkGray;
		}

		if(audioTabBg)
		{
			audioTabBg.color = ColorBank.DarkGreen;
		}
		#endregion TABS

		_currentTab = CurrentTab.AUDIO;
	}
	
	/// <summary>
	/// Writes the flag first, then pauses or resumes both music and looping ambient sound so
	/// playback matches the checkbox.
	/// </summary>
	private void EnableAudio(bool isChecked)
	{
		Constants.ENABLE_AUDIO = isChecked;
		
		if(!isChecked)
		{
			AudioManager.GetInstance().PauseAllMusic();
			AudioManager.GetInstance().PauseLoopingAmbient();
		}
		else
		{
			AudioManager.GetInstance().ResumeAllMusic();
			AudioManager.GetInstance().ResumeLoopingAmbient();
		}
	}
	
	/// <summary>
	/// The three volume handlers copy their slider value straight into the matching AudioManager
	/// volume; Initialize loads the same fields back into the sliders.
	/// </summary>
	private void OnSfxVolumeChanged()
	{
		AudioManager.sfxVolume = sfxSlider.sliderValue;
	}
	
	private void OnMusicVolumeChanged()
	{
		AudioManager.musicVolume = musicSlider.sliderValue;
	}
	
	private void OnAmbientVolumeChanged()
	{
		AudioManager.ambientVolume = ambientSlider.sliderValue;
	}

	#endregion AUDIO

	#region UI
	public void UI()
	{
		ManagedCoroutine.Create(DelayedSetButton(useCumulativeTextCheckbox));

		// The fourth argument climbs evenly in steps of 1/13 across the fourteen checkboxes in row
		// order, from 0 for lockJoystickCheckbox to 1 for xpCheckbox; for example
		// notificationsCheckbox, the fifth, gets 4/13, about 0.31.
		lockJoystickCheckbox.Initialize(null, uiDraggablePanel, false, 0f);
		useCumulativeTextCheckbox.Initialize(null, uiDraggablePanel, false, 1f / 13f);

		showEnemyHealthBarsCheckbox.Initialize(null, uiDraggablePanel, false, 2f / 13f);
		showGemSlotChangesCheckbox.Initialize(null, uiDraggablePanel, false, 3f / 13f);
		notificationsCheckbox.Initialize(null, uiDraggablePanel, false, 4f / 13f);
		playerDamageCheckbox.Initialize(null, uiDraggablePanel, false, 5f / 13f);
		playerHealingCheckbox.Initialize(null, uiDraggablePanel, false, 6f / 13f);
		playerMitigationCheckbox.Initialize(null, uiDraggablePanel, false, 7f / 13f);
		playerEnergyCheckbox.Initialize(null, uiDraggablePanel, false, 8f / 13f);

		enemyDamageCheckbox.Initialize(null, uiDraggablePanel, false, 9f / 13f);
		enemyHealingCheckbox.Initialize(null, uiDraggablePanel, false, 10f / 13f);

		enemyMitigationCheckbox.Initialize(null, uiDraggablePanel, false, 11f / 13f);

		goldCheckbox.Initialize(null, uiDraggablePanel, false, 12f / 13f);
		xpCheckbox.Initialize(null, uiDraggablePanel, false, 1f);

		// After Initialize, each checkbox is synced to its stored flag so the tab opens showing
		// the current settings.
		if(showEnemyHealthBarsCheckbox)
		{
			showEnemyHealthBarsCheckbox.isChecked = Constants.showEnemyHealthBars;
		}

		if(showGemSlotChangesCheckbox)
		{
			showGemSlotChangesCheckbox.isChecked = Constants.SHOW_GEM_SLOT_CHANGES;
		}

		if(lockJoystickCheckbox)
		{
			lockJoystickCheckbox.isChecked = Constants.LOCK_JOYSTICK;
		}

		if(useCumulativeTextCheckbox)
		{
			useCumulativeTextCheckbox.isChecked = Constants.useCumulativeText;
		}

		if(notificationsCheckbox)
		{
			notificationsCheckbox.isChecked = Constants.showNotificationsText;
		}

		if(playerDamageCheckbox)
		{
			playerDamageCheckbox.isChecked = Constants.showPlayerDamageText;
		}

		if(playerHealingCheckbox)
		{
			playerHealingCheckbox.isChecked = Constants.showPlayerHealingText;
		}

		if(playerMitigationCheckbox)
		{
			playerMitigationCheckbox.isChecked = Constants.showPlayerMitigationText;
		}

		if(playerEnergyCheckbox)
		{
			playerEnergyCheckbox.isChecked = Constants.showPlayerEnergyText;
		}

		if(enemyDamageCheckbox)
		{
			enemyDamageCheckbox.isChecked = Constants.showEnemyDamageText;
		}

		if(enemyHealingCheckbox)
		{
			enemyHealingCheckbox.isChecked = Constants.showEnemyHealingText;
		}

		if(enemyMitigationCheckbox)
		{
			enemyMitigationCheckbox.isChecked = Constants.showEnemyMitigationText;
		}

		if(goldCheckbox)
		{
			goldCheckbox.isChecked = Constants.showGoldText;
		}

		if(xpCheckbox)
		{
			xpCheckbox.isChecked = Constants.showXPText;
		}

		if(videoOptionsParent != null)
		{
			if(videoOptionsParent.activeSelf)
			{
				videoOptionsParent.SetActive(false);
			}
		}
		if(audioOptionsParent != null)
		{
			if(audioOptionsParent.activeSelf)
			{
				audioOptionsParent.SetActive(false);
			}
		}
		
		if(debugOptionsParent != null)
		{
			if(debugOptionsParent.activeSelf)
			{
				debugOptionsParent.SetActive(false);
			}
		}

		if(uiOptionsParent != null)
		{
			uiOptionsParent.SetActive(true);
		}

		if(videoTabBg)
		{
			videoTabBg.color = ColorBank.DarkDarkGray;
		}
		
		if(audioTabBg)
		{
			audioTabBg.color = ColorBank.DarkDarkGray;
		}
		
		if(debugTabBg)
		{
			debugTabBg.color = ColorBank.DarkDarkGray;
		}

		if(uiTabBg)
		{
			uiTabBg.color = ColorBank.DarkGreen;
		}

		_currentTab = CurrentTab.UI;
	}

	/// <summary>
	/// Acts only on Return. Expanding makes Down from the general header go to the joystick alpha
	/// slider and Up from the combat text header go back to showEnemyHealthBarsCheckbox; collapsing
	/// links the two headers directly, so navigation skips the hidden rows.
	/// </summary>
	private void GeneralTab(KeyCode key)
	{
		if(key == KeyCode.Return)
		{
			_generalTabExpanded = !_generalTabExpanded;

			if(_generalTabExpanded)
			{
				generalTabCollider.GetComponent<UIButtonKeys>().selectOnDown = joystickAlphaSlider.GetComponent<UIButtonKeys>();
				combatTextTabCollider.GetComponent<UIButtonKeys>().selectOnUp = showEnemyHealthBarsCheckbox.GetComponent<UIButtonKeys>();
			}
			else
			{
				generalTabCollider.GetComponent<UIButtonKeys>().selectOnDown = combatTextTabCollider.GetComponent<UIButtonKeys>();
				combatTextTabCollider.GetComponent<UIButtonKeys>().selectOnUp = generalTabCollider.GetComponent<UIButtonKeys>();
			}
		}
	}

	/// <summary>
	/// The combat text counterpart of GeneralTab: expanded, Down from its header enters at
	/// notificationsCheckbox and Up from the general header wraps to xpCheckbox; collapsed, the two
	/// headers point at each other again.
	/// </summary>
	private void CombatTextTab(KeyCode key)
	{
		if(key == KeyCode.Return)
		{
			_combatTextExpanded = !_combatTextExpanded;

			if(_combatTextExpanded)
			{
				combatTextTabCollider.GetComponent<UIButtonKeys>().selectOnDown = notificationsCheckbox.GetComponent<UIButtonKeys>();
				generalTabCollider.GetComponent<UIButtonKeys>().selectOnUp = xpCheckbox.GetComponent<UIButtonKeys>();
			}
			else
			{
				combatTextTabCollider.GetComponent<UIButtonKeys>().selectOnDown = generalTabCollider.GetComponent<UIButtonKeys>();
				generalTabCollider.GetComponent<UIButtonKeys>().selectOnUp = combatTextTabCollider.GetComponent<UIButtonKeys>();
			}
		}
	}

	private void LockJoystick(bool isChecked)
	{
		Constants.LOCK_JOYSTICK = isChecked;
	}

	/// <summary>
	/// Stores the new transparency and pushes it to the HUD joystick at once, so the change shows
	/// while dragging; Initialize reads the same value back into the slider.
	/// </summary>
	private void OnJoystickAlphaChanged()
	{
		Constants.joystickTransparency = joystickAlphaSlider.sliderValue;
		InterfaceManager.GetInstance().HUD.Joystick.SetAlpha(Constants.joystickTransparency);
	}

	/// <summary>
	/// These checkbox handlers each write one flag to Constants and do nothing else; the UI tab
	/// reads the same flags back when it opens.
	/// </summary>
	private void ShowEnemyHealthBars(bool isChecked)
	{
		Constants.showEnemyHealthBars = isChecked;
	}
	private void ShowGemSlotChanges(bool isChecked)
	{
		Constants.SHOW_GEM_SLOT_CHANGES = isChecked;
	}
	private void CumulativeText(bool isChecked)
	{
		Constants.useCumulativeText = isChecked;
	}
	private void Notifications(bool isChecked)
	{
		Constants.showNotificationsText = isChecked;
	}

	private void PlayerDamage(bool isChecked)
	{
		Constants.showPlayerDamageText = isChecked;
	}
	private void PlayerHealing(bool isChecked)
	{
		Constants.showPlayerHealingText = isChecked;
	}
	private void PlayerMitigation(bool isChecked)
	{
		Constants.showPlayerMitigationText = isChecked;
	}
	private void PlayerEnergy(bool isChecked)
	{
		Constants.showPlayerEnergyText = isChecked;
	}

	private void EnemyDamage(bool isChecked)
	{
		Constants.showEnemyDamageText = isChecked;
	}
	private void EnemyHealing(bool isChecked)
	{
		Constants.showEnemyHealingText = isChecked;
	}

	private void EnemyMitigation(bool isChecked)
	{
		Constants.showEnemyMitigationText = isChecked;
	}

	private void Gold(bool isChecked)
	{
		Constants.showGoldText = isChecked;
	}
	private void XP(bool isChecked)
	{
		Constants.showXPText = isChecked;
	}

	#endregion UI

	#region DEBUG

	/// <summary>
	/// Works like the other tab methods: focus is set a frame later on the god mode checkbox, the
	/// other roots are hidden, the boxes are loaded from Constants and the debug tab is
	/// highlighted.
	/// </summary>
	public void Debug()
	{
		ManagedCoroutine.Create(DelayedSetButton(godModeCheckbox));

		if(videoOptionsParent != null)
		{
			if(videoOptionsParent.activeSelf)
			{
				videoOptionsParent.SetActive(false);
			}
		}
		if(audioOptionsParent != null)
		{
			if(audioOptionsParent.activeSelf)
			{
				audioOptionsParent.SetActive(false);
			}
		}
		
		if(uiOptionsParent != null)
		{
			if(uiOptionsParent.activeSelf)
			{
				uiOptionsParent.SetActive(false);
			}
		}

		if(debugOptionsParent != null)
		{
			debugOptionsParent.SetActive(true);
		}

		if(godModeCheckbox)
		{
			godModeCheckbox.isChecked = Constants.playerIsImmortal;
		}

		if(unlimitedEnergyCheckbox)
		{
			unlimitedEnergyCheckbox.isChecked = Constants.unlimitedEnergy;
		}

		if(showFpsCheckbox)
		{
			showFpsCheckbox.isChecked = Constants.SHOW_FPS;
		}

		if(videoTabBg)
		{
			videoTabBg.color = ColorBank.DarkDarkGray;
		}
		
		if(audioTabBg)
		{
			audioTabBg.color = ColorBank.DarkDarkGray;
		}
		
		if(uiTabBg)
		{
			uiTabBg.color = ColorBank.DarkDarkGray;
		}

		if(debugTabBg)
		{
			debugTabBg.color = ColorBank.DarkGreen;
		}
	}

	private void GodMode(bool isChecked)
	{
	}

	private void UnlimitedEnergy(bool isChecked)
	{
	}

	private void ShowFPS(bool isChecked)
	{
	}

	private void ResetRoyalCoins(bool isChecked)
	{
	}

	#endregion DEBUG

	#region VIDEO

	/// <summary>
	/// The flag is written before GameManager.InitializeShadows runs, so anything that call reads
	/// from Constants sees the new value; Foliage follows the same order.
	/// </summary>
	void Shadows(bool isChecked)
	{
		Constants.ENABLE_SHADOWS = isChecked;
		GameManager.InitializeShadows();
	}

	void Blood(bool isChecked)
	{
		Constants.ENABLE_BLOOD = isChecked;
	}

	void Foliage(bool isChecked)
	{
		Constants.ENABLE_FOLIAGE = isChecked;
		GameManager.InitializeFoliage();
	}

	void BreakablePhysics(bool isChecked)
	{
		Constants.USE_BREAKABLE_PHYSICS = isChecked;
	}

	#endregion VIDEO

	/// <summary>
	/// yield return null puts off the focus change until the next frame, after the caller has
	/// finished showing its tab. If no InputManager instance exists by then, focus is left
	/// unchanged.
	/// </summary>
	IEnumerator DelayedSetButton(UINavigableControl button)
	{
		yield return null;
		if(InputManager.hasInstance)
		{
			InputManager.Instance.SetCurrentButton(button);
		}
	}

	/// <summary>
	/// Links each active video row Down to the next active row in the cycle breakable physics,
	/// foliage, shadows, blood and back, skipping hidden rows, and sets the matching Up link in
	/// reverse. With foliage hidden and shadows shown: breakable to shadows, shadows to blood,
	/// blood to breakable. With shadows also hidden, breakable and blood point at each other.
	/// </summary>
	void ResetVideoNavigation()
	{
		if(breakablePhysicsCheckbox && breakablePhysicsCheckbox.gameObject.activeSelf)
		{
			if(foliageCheckbox && foliageCheckbox.gameObject.activeSelf)
			{
				breakablePhysicsCheckbox.OnDownControl = foliageCheckbox;
				foliageCheckbox.OnUpControl = breakablePhysicsCheckbox;
			}
			else if(shadowsCheckbox && shadowsCheckbox.gameObject.activeSelf)
			{
				breakablePhysicsCheckbox.OnDownControl = shadowsCheckbox;
				shadowsCheckbox.OnUpControl = breakablePhysicsCheckbox;
			}
			else if(bloodCheckbox && bloodCheckbox.gameObject.activeSelf)
			{
				breakablePhysicsCheckbox.OnDownControl = bloodCheckbox;
				bloodCheckbox.OnUpControl = breakablePhysicsCheckbox;
			}
		}
		
		if(foliageCheckbox && foliageCheckbox.gameObject.activeSelf)
		{
			if(shadowsCheckbox && shadowsCheckbox.gameObject.activeSelf)
			{
				foliageCheckbox.OnDownControl = shadowsCheckbox;
				shadowsCheckbox.OnUpControl = foliageCheckbox;
			}
			else if(bloodCheckbox && bloodCheckbox.gameObject.activeSelf)
			{
				foliageCheckbox.OnDownControl = bloodCheckbox;
				bloodCheckbox.OnUpControl = foliageCheckbox;
			}
			else if(breakablePhysicsCheckbox && breakablePhysicsCheckbox.gameObject.activeSelf)
			{
				foliageCheckbox.OnDownControl = breakablePhysicsCheckbox;
				breakablePhysicsCheckbox.OnUpControl = foliageCheckbox;
			}
		}
		
		if(shadowsCheckbox && shadowsCheckbox.gameObject.activeSelf)
		{
			if(bloodCheckbox && bloodCheckbox.gameObject.activeSelf)
			{
				shadowsCheckbox.OnDownControl = bloodCheckbox;
				bloodCheckbox.OnUpControl = shadowsCheckbox;
			}
			else if(breakablePhysicsCheckbox && breakablePhysicsCheckbox.gameObject.activeSelf)
			{
				shadowsCheckbox.OnDownControl = breakablePhysicsCheckbox;
				breakablePhysicsCheckbox.OnUpControl = shadowsCheckbox;
			}
			else if(foliageCheckbox && foliageCheckbox.gameObject.activeSelf)
			{
				shadowsCheckbox.OnDownControl = foliageCheckbox;
				foliageCheckbox.OnUpControl = shadowsCheckbox;
			}
		}
		
		if(bloodCheckbox && bloodCheckbox.gameObject.activeSelf)
		{
			if(breakablePhysicsCheckbox && breakablePhysicsCheckbox.gameObject.activeSelf)
			{
				bloodCheckbox.OnDownControl = breakablePhysicsCheckbox;
				breakablePhysicsCheckbox.OnUpControl = bloodCheckbox;
			}
			else if(foliageCheckbox && foliageCheckbox.gameObject.activeSelf)
			{
				bloodCheckbox.OnDownControl = foliageCheckbox;
				foliageCheckbox.OnUpControl = bloodCheckbox;
			}
			else if(shadowsCheckbox && shadowsCheckbox.gameObject.activeSelf)
			{
				bloodCheckbox.OnDownControl = shadowsCheckbox;
				shadowsCheckbox.OnUpControl = bloodCheckbox;
			}
		}
	}

	/// <summary>
	/// The video tab control is the one offered as this menu's default for controller focus.
	/// </summary>
	public UINavigableControl GetDefaultControl()
	{
		return videoTab;
	}
}
