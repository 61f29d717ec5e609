/*
 * Drives the in-game pause menu: opening it freezes the world view, fills the player's stats,
 * currency, level, quest, difficulty and new-item badges, and starts a coroutine that refreshes
 * the stamina readout about once a second until Close kills it. Close restores the cameras and
 * re-enables the six main buttons, which HighlightButton can switch off while pointing a tutorial
 * arrow at one of them. Initialize must run before Open, since it strips child objects that the
 * menu no longer uses.
 */
using UnityEngine;
using System.Collections;
using AI;

[AddComponentMenu("Pylon/UI/Menus/MainMenu")]
public class MainMenu : BaseMenu
{	
	private const float HIGHLIGHT_INTERVAL = 1;
	
	private const float GOLD_ICON_OFFSET = 2f;
	private const float STAMINA_UPDATE_INTERVAL = 1;
	
	public enum HighlightTarget { None, Abilities, Equipment, Gems, MainMenu, Difficulty, Options, Close, CurrentQuest, GameStats }
	
	public StatsPage statsPage;
	public UIDraggablePanel statsDraggablePanel;
	
	// Stats Page
	public UILabel goldLabel;
	public UISprite goldIcon;
	public UILabel royalCoinLabel;
	public UISprite royalCoinIcon;
	public UILabel levelLabel;
	public UISlider xpSlider;
	
	public UILabel questLabel;
	public UILabel difficultyLabel;
	
	public GameObject staminaParent;
	public UILabel staminaLabel;
	public UILabel staminaTimerLabel;
	
	// Buttons
	public GameObject abilitiesButton;
	public GameObject equipmentButton;
	public GameObject gemsButton;
	public GameObject statsButton;
	public GameObject optionsButton;
	public GameObject closeButton;
	public GameObject controllerButton;
	public GameObject mouseButton;
	public GameObject infoButton;
	public GameObject mainMenuButton;
	
	public GameObject equipmentNewItemLabel;
	public GameObject gemsNewItemLabel;
	public GameObject abilitiesNewItemLabel;
	
	public Transform rightSide;
	public Transform leftSide;
	
	public GameObject levelUpButton;
	
	// Stamina
	private ManagedCoroutine _staminaRoutine;
	/// <summary>
	/// Seconds left until the next stamina refresh; UpdateStaminaBars resets it to
	/// STAMINA_UPDATE_INTERVAL and the coroutine counts it down.
	/// </summary>
	private float _staminaUpdateTime;
	/// <summary>
	/// Starts at -1, so the first refresh writes the stamina label unless the stamina value is
	/// itself -1.
	/// </summary>
	private int _lastStamina = -1;
	
	[HideInInspector]
	public UINavigableControl lastControlSelected;
	
	/// <summary>
	/// Lets the menu be closed (the base state) and removes the social, controller, mouse and level-up
	/// objects from this menu for good, so later code must not rely on them.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();
		Transform social = transform.FindChild("Social");
		if(social)
			Destroy(social.gameObject);
		
		Transform control = transform.FindChild("ControllerButton");
		if(control)
			Destroy(control.gameObject);
		
		Transform mouse = transform.FindChild("MouseButton");
		if(mouse)
			Destroy(mouse.gameObject);
		
		Destroy(levelUpButton);
		
		UpdateHooks();
	}
	
	public override void Open()
	{
		// With stamina disabled, the whole stamina group is hidden, but the refresh coroutine
		// still starts further down.
		if(Constants.STAMINA_DISABLED)
		{
			staminaParent.SetActive(false);
		}
		
		base.Open();
		
		// Any portal in progress is stopped and queued abilities are dropped, so nothing carries
		// on behind the menu.
		if(ActorManager.Player.IsPortingOut)
			ActorManager.Player.StopPortal();
			
		ActorManager.Player.DequeueAbility();
		
		// A culling mask of 0 makes the main camera render no layers while the menu is up; Close
		// restores Constants.MainCamCullingMask and turns multi-touch back on.
		Constants.Instance.uiCamera.allowMultiTouch = false;
		Constants.Instance.mainCam.cullingMask = 0;
		
		// Hooks and scale are refreshed again on every open, not only in Initialize.
		UpdateHooks();
		
		UpdateQuestText();
		
		UpdateStaminaBars();
		statsPage.ShowStatsFor( ActorManager.Player );
		goldLabel.text = ActorManager.Player.GetGold().ToString("N0");
		royalCoinLabel.text = ActorManager.Player.GetRoyalCoins().ToString("N0");
		levelLabel.text = Localization.instance.Get("globalSave_level") + " " + ActorManager.Player.Stats.CurrentLevel.ToString("N0");
		
		// The label is a localized header line followed by the difficulty name; a difficulty
		// outside the three cases leaves only the header.
		difficultyLabel.text = "-" + Localization.instance.Get("difficultyLabel") + "-\n";
		switch(Constants.gameDifficulty)
		{
		case Constants.Difficulty.NORMAL:
			difficultyLabel.text += Localization.instance.Get("difficultyNormal");
			break;
		case Constants.Difficulty.HARD:
			difficultyLabel.text += Localization.instance.Get("difficultyHard");
			break;
		case Constants.Difficulty.VERY_HARD:
			difficultyLabel.text += Localization.instance.Get("difficultyVeryHard");
			break;
		}
		
		// The XP bar value comes from FuzzyLogic.IsItMax, fed the current XP with a range from 0
		// to the XP needed for the next level.
		xpSlider.sliderValue = FuzzyLogic.IsItMax(ActorManager.Player.GetCurrentXp(), 0, ActorManager.Player.GetXpToNextLevel());
		
		equipmentNewItemLabel.SetActive(ActorManager.Player.storage.HasNewEquipmentItemInStorage());
		gemsNewItemLabel.SetActive(ActorManager.Player.storage.HasNewGemItemInStorage());
		// The abilities badge shows whenever at least one ability point is unspent.
		abilitiesNewItemLabel.SetActive( ActorManager.Player.PlayerStats.UnspentAbilityPoints > 0 );
		
		// A new routine is started on each Open; Close is what stops the previous one.
		_staminaRoutine = ManagedCoroutine.Create( UpdateStaminaRoutine() );
	}
	
	public override void Close()
	{
		Constants.Instance.uiCamera.allowMultiTouch = true;
		Constants.Instance.mainCam.cullingMask = Constants.MainCamCullingMask;
		
		base.Close();
		
		// Close can run without a matching Open having started a routine, so the handle is checked
		// first.
		if(_staminaRoutine != null)
		{
			_staminaRoutine.Kill();
			_staminaRoutine = null;
		}
		
		// Reenable highlighted buttons
		abilitiesButton.collider.enabled = true;
		equipmentButton.collider.enabled = true;
		gemsButton.collider.enabled = true;
		statsButton.collider.enabled = true;
		optionsButton.collider.enabled = true;
		closeButton.collider.enabled = true;
	}
	
	private void CloseMenu() {
		InterfaceManager.GetInstance().PopMenu();
	}

	public void UpdateQuestText()
	{
		questLabel.text = QuestManager.currentQuestText;
	}
	
	public void UpdateHooks()
	{
		SoldaTia.UpdateUIHooks( gameObject );
		SoldaTia.UpdateScaleBetweenTransforms( gameObject );
	}
	
	private void UpdateStaminaBars()
	{
		// Resetting the countdown here means the coroutine refreshes about once per
		// STAMINA_UPDATE_INTERVAL (1 second).
		_staminaUpdateTime = STAMINA_UPDATE_INTERVAL;
		
		// only update text if the number has changed
		if( ActorManager.Player.staminaRemaining != _lastStamina )
		{
			staminaLabel.text = ActorManager.Player.staminaRemaining.ToString("N0") + "/" + ActorManager.Player.maxStamina.ToString("N0");
			_lastStamina = ActorManager.Player.staminaRemaining;
		}
		
		// The enabled flag is only written when it actually changes.
		if( ActorManager.Player.staminaIsFull )
		{
			if( staminaTimerLabel.enabled )
				staminaTimerLabel.enabled = false;
		}
		else
		{
			// The countdown text is rebuilt on every refresh while stamina is not full, even if
			// the stamina count is unchanged.
			staminaTimerLabel.text = "Next Stamina In: " + ActorManager.Player.staminaRechargeTimeRemaining_formatted;
			
			if( !staminaTimerLabel.enabled )
				staminaTimerLabel.enabled = true;
		}
	}
	
	/// <summary>
	/// Runs once per frame until killed, and the countdown pauses while GameManager.IsBusy is set.
	/// At 60 frames per second with a realTimeDelta of about 0.0167, the 1-second countdown reaches
	/// zero after about 60 frames; that frame refreshes instead of subtracting.
	/// </summary>
	private IEnumerator UpdateStaminaRoutine()
	{
		while(true)
		{
			if( !GameManager.IsBusy )
			{
				if( _staminaUpdateTime <= 0 )
				{
					// update stamina
					UpdateStaminaBars();
				}
				else
				{
					// Uses the GameManager's real-time delta when an instance exists, so the
					// countdown does not depend on game time scale, and otherwise falls back to
					// Time.fixedDeltaTime.
					_staminaUpdateTime -= GameManager.hasInstance ? GameManager.GetInstance().realTimeDelta : Time.fixedDeltaTime;
				}
			}
			
			yield return null;
		}
	}	
	
	/// <summary>
	/// Places the shared highlight arrow next to one main button, or hides it for None and other
	/// values (MainMenu, Difficulty, CurrentQuest). With disableAllOthers, only the target's
	/// collider stays enabled among the six buttons. Colliders stay in that state until Close or
	/// another call with disableAllOthers; a call without it leaves them untouched.
	/// </summary>
	public void HighlightButton(HighlightTarget buttonToHighlight, bool disableAllOthers)
	{
		bool active = true;
		
		Vector3 position = Vector3.zero;
		Vector3 rotation = Vector3.zero;
		
		switch( buttonToHighlight )
		{
		case HighlightTarget.Abilities:
			// Offsets are in UI units and are scaled by the UI root's scale to become world units;
			// for example, a root scale of 0.0025 turns 60 into 0.15 world units to the left of
			// the button.
			position.x = abilitiesButton.transform.position.x - 60 * Constants.Instance.uiRoot.transform.localScale.x;
			position.y = abilitiesButton.transform.position.y;
			
			if(disableAllOthers)
			{
				abilitiesButton.collider.enabled = true;
				equipmentButton.collider.enabled = false;
				gemsButton.collider.enabled = false;
				statsButton.collider.enabled = false;
				optionsButton.collider.enabled = false;
				closeButton.collider.enabled = false;
			}
			break;
			
		case HighlightTarget.Equipment:
			position.x = equipmentButton.transform.position.x - 60 * Constants.Instance.uiRoot.transform.localScale.x;
			position.y = equipmentButton.transform.position.y;

			if(disableAllOthers)
			{
				abilitiesButton.collider.enabled = false;
				equipmentButton.collider.enabled = true;
				gemsButton.collider.enabled = false;
				statsButton.collider.enabled = false;
				optionsButton.collider.enabled = false;
				closeButton.collider.enabled = false;
			}
			break;
			
		case HighlightTarget.Gems:
			position.x = gemsButton.transform.position.x - 60 * Constants.Instance.uiRoot.transform.localScale.x;
			position.y = gemsButton.transform.position.y;

			if(disableAllOthers)
			{
				abilitiesButton.collider.enabled = false;
				equipmentButton.collider.enabled = false;
				gemsButton.collider.enabled = true;
				statsButton.collider.enabled = false;
				optionsButton.collider.enabled = false;
				closeButton.collider.enabled = false;
			}
			break;
			
		case HighlightTarget.GameStats:
			position.x = statsButton.transform.position.x - 60 * Constants.Instance.uiRoot.transform.localScale.x;
			position.y = statsButton.transform.position.y;

			if(disableAllOthers)
			{
				abilitiesButton.collider.enabled = false;
				equipmentButton.collider.enabled = false;
				gemsButton.collider.enabled = false;
				statsButton.collider.enabled = true;
				optionsButton.collider.enabled = false;
				closeButton.collider.enabled = false;
			}
			break;

		case HighlightTarget.Options:
			// The options arrow sits below the button and is rotated 90 degrees instead of being
			// offset to the left.
			position.x = optionsButton.transform.position.x;
			position.y = optionsButton.transform.position.y - 60 * Constants.Instance.uiRoot.transform.localScale.y;
			rotation.z = 90;
	
			if(disableAllOthers)
			{
				abilitiesButton.collider.enabled = false;
				equipmentButton.collider.enabled = false;
				gemsButton.collider.enabled = false;
				statsButton.collider.enabled = false;
				optionsButton.collider.enabled = true;
				closeButton.collider.enabled = false;
			}
			break;

		case HighlightTarget.Close:
			// The close arrow sits to the right of and below the button, rotated 180 degrees.
			position.x = closeButton.transform.position.x + 90 * Constants.Instance.uiRoot.transform.localScale.x;
			position.y = closeButton.transform.position.y - 40 * Constants.Instance.uiRoot.transform.localScale.y;
			rotation.z = 180;
	
			if(disableAllOthers)
			{
				closeButton.collider.enabled = true;
				abilitiesButton.collider.enabled = false;
				equipmentButton.collider.enabled = false;
				gemsButton.collider.enabled = false;
				statsButton.collider.enabled = false;
				optionsButton.collider.enabled = false;
			}
			break;
			
		case HighlightTarget.None:
		default:
			active = false;
			break;
		}
		
		if(active == true)
		{
			// Depth is taken from the menu itself, offset by 50 scaled units, and not from the
			// button.
			position.z = transform.position.z - 50 * Constants.Instance.uiRoot.transform.localScale.z;

			InterfaceManager.GetInstance().ShowHighlightArrow(position, Quaternion.Euler(rotation));
		}
		else
		{
			InterfaceManager.GetInstance().HideHighlightArrow();
		}
	}

	
	private void OnCancel()
	{
		// While a generic menu is open, cancel is ignored; otherwise the whole menu stack is
		// cleared, not just this menu.
		if(InterfaceManager.genericMenuIsOpen == false)
		{
			InterfaceManager.GetInstance().ClearMenuStack();
		}
	}
	
	
	private void QuitToMainMenu()
	{
		// The two localized messages are joined with a blank line between them; confirming quits,
		// and declining passes no callback.
		InterfaceManager.GetInstance().ShowConfirmationMenu(
			Localization.instance.Get("confirmation13") + "\n\n" +
			Localization.instance.Get("confirmation12"),
			ConfirmQuitToMainMenu, null);		
	}
	
	private void ConfirmQuitToMainMenu()
	{
		GameManager.QuitToMainMenu();
	}
	
	private void Info()
	{
		InterfaceManager.GetInstance().cutSceneHUD.Show();
		InterfaceManager.GetInstance().cutSceneHUD.WaitForInput(HideInfo);
		
		InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.MainMenu);
	}
	
	private void ControllerInfo()
	{
		InterfaceManager.GetInstance().cutSceneHUD.Show();
		InterfaceManager.GetInstance().cutSceneHUD.WaitForInput(HideInfo);
		
		InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.ControllerInfo);
	}
	
	private void MouseInfo()
	{
		InterfaceManager.GetInstance().cutSceneHUD.Show();
		InterfaceManager.GetInstance().cutSceneHUD.WaitForInput(HideInfo);
		
		InterfaceManager.GetInstance().DisplayOverlayScreen(InterfaceManager.TutorialOverlay.MouseInfo);
	}
	
	private void Save()
	{
		// Only ConfirmSave does the actual save, after the player accepts.
		InterfaceManager.GetInstance().ShowConfirmationMenu("Would you like to save your game?", ConfirmSave, null, "Yes", "No");
	}
	
	private void ConfirmSave()
	{
		SaveData.Save(true, true);
		InterfaceManager.GetInstance().ShowInformativeMenu("Game Has Been Saved!");
	}
	
	private void GooglePlay()
	{
		InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.GooglePlay);
	}
	
	/// <summary>
	/// Gives the control that navigation should start on: the last selected one if set, otherwise
	/// the abilities button.
	/// </summary>
	public UINavigableControl GetDefaultControl()
	{
		if( lastControlSelected == null )
			return abilitiesButton.GetComponent<UINavigableControl>();
		
		return lastControlSelected;
	}
}
