/*
 * Runs the title screen, from loading the save to starting play. Awake prepares managers, quality
 * assets and options and starts the flashing prompt. StartGame loads the local save, and
 * PostLoadGame decides whether to sync with the cloud. The sync steps (sign-in with a timeout,
 * cloud load, timestamp comparison) all end in the difficulty menu, a retry prompt or the new-game
 * prompt. Confirming a new game plays a three-panel intro and then loads the first level. The
 * static SaveData and Constants flags carry the chosen save and options between these steps.
 */
using UnityEngine;
using System;
using System.Collections;
using AI;

public class GameStartMenu : BaseMenu
{
	public UILabel tapToStartLabel;
	public UILabel	introLabel1;
	public UILabel	introLabel2;
	public UILabel	introLabel3;
	
	public GameObject introBG1;
	public GameObject	introBG2;
	public GameObject	introBG3;
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no title menu exists.
	/// </summary>
	public static GameStartMenu Instance = null;
	/// <summary>
	/// Static, so it survives this object. While true, StartGame does nothing, which keeps a second
	/// tap from reloading the save during the intro.
	/// </summary>
	public static bool introPlaying = false;
	
	private ChangeDifficultyMenu _difficultyMenu;
	private ConfirmationMenu _confirmationMenu;
	private InformativeMenu _informativeMenu;
	private SyncConflictMenu _syncConflictMenu;
	private LoadingPanel _loadingPanel;
	
	/// <summary>
	/// True only between starting a sign-in and the first answer, which is either the callback or
	/// the timeout. OnSignIn ignores every call once it is false, so a late callback after a
	/// timeout has no effect.
	/// </summary>
	private bool _waitingForSignInResponse=false;
	private ManagedCoroutine _signInTimeoutRoutine;
	
	
	/// <summary>
	/// Unlike the other lazy menus, this one never searches the scene. It creates its own copy from
	/// the prefab at the dead zone and places it beside this menu under the same parent. Unity's
	/// destroyed-object check on the field makes it rebuild after destruction.
	/// </summary>
	public ConfirmationMenu ConfirmationMenu
	{
		get
		{
			if (!_confirmationMenu)
			{	
				_confirmationMenu = ((GameObject) Instantiate (Resources.Load ("GUI/Menus/GenericMenus/ConfirmationMenu_Scrollable"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<ConfirmationMenu>();
				_confirmationMenu.transform.parent = transform.parent;
				_confirmationMenu.transform.localScale = Vector3.one;		
				_confirmationMenu.Initialize();
			}
			return _confirmationMenu;
		}
	}
	
	
	/// <summary>
	/// Reuses any InformativeMenu already in the scene before loading the prefab. In both cases it
	/// is moved under this menu's parent and initialized once.
	/// </summary>
	public InformativeMenu InformativeMenu
	{
		get
		{
			if (!_informativeMenu)
			{	
				_informativeMenu = (InformativeMenu) FindObjectOfType(typeof(InformativeMenu));
				if (!_informativeMenu)
				{
					_informativeMenu = ((GameObject) Instantiate (Resources.Load ("GUI/Menus/GenericMenus/InformativeMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<InformativeMenu>();
				}
				_informativeMenu.transform.parent = transform.parent;
				_informativeMenu.transform.localScale = Vector3.one;		
				_informativeMenu.Initialize();
			}
			return _informativeMenu;
		}
	}

	public SyncConflictMenu syncConflictMenu
	{
		get
		{
			if (!_syncConflictMenu)
			{	
				_syncConflictMenu = (SyncConflictMenu) FindObjectOfType(typeof(SyncConflictMenu));
				if (!_syncConflictMenu)
				{
					_syncConflictMenu = ((GameObject) Instantiate (Resources.Load ("GUI/Menus/SyncConflictMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<SyncConflictMenu>();
				}
				_syncConflictMenu.transform.parent = transform.parent;
				_syncConflictMenu.transform.localScale = Vector3.one;		
				_syncConflictMenu.Initialize();
			}
			return _syncConflictMenu;
		}
	}

	/// <summary>
	/// Parented to this menu itself rather than its parent, and not initialized. It is shown and
	/// hidden only by moving it.
	/// </summary>
	public LoadingPanel loadingPanel
	{
		get
		{
			if (!_loadingPanel)
			{	
				_loadingPanel = (LoadingPanel) FindObjectOfType(typeof(LoadingPanel));
				if (!_loadingPanel)
				{
					_loadingPanel = ((GameObject) Instantiate (Resources.Load ("GUI/Menus/LoadingPanel"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<LoadingPanel>();
				}
				_loadingPanel.transform.parent = transform;
				_loadingPanel.transform.localScale = Vector3.one;		
			}
			return _loadingPanel;
		}
	}
	
	
	/// <summary>
	/// Cleared save data and cloud use are set before InitializeOptions, so options here come from
	/// whatever SaveData still holds, or the defaults. The UI camera is limited to touch input.
	/// </summary>
	private void Awake()
	{
		Instance = this;
		
		GameManager.SetTimeScale(1f);
		GooglePlayManager.Initialize();
		
		
		SaveData.ClearAllLoadedInfo();
		SaveData.useCloudData=false;
		
		AudioManager.GetInstance().Initialize();
		if (InputManager.hasInstance)
		{
			InputManager.Instance.Initialize();
		}
		if (Constants.Instance != null && Constants.Instance.uiCamera != null)
		{
			Constants.Instance.uiCamera.useMouse = false;
			Constants.Instance.uiCamera.useKeyboard = false;
			Constants.Instance.uiCamera.useController = false;
			Constants.Instance.uiCamera.useTouch = true;
		}
		
		if( GameManager.Quality == GameManager.QualityLevel.HighRez )
			(Resources.Load("Quality/MainScene/MainSceneQuality_Atlases_HD") as GameObject).GetComponent<Quality_AssetList>().InitializeAssets(true);
		else
			(Resources.Load("Quality/MainScene/MainSceneQuality_Atlases_SD") as GameObject).GetComponent<Quality_AssetList>().InitializeAssets(true);
		
		// These are shared materials, so the tint changes every renderer using them. Resetting
		// alpha to zero here keeps the intro panels invisible until IntroRoutine fades them in.
		introBG1.renderer.sharedMaterial.SetColor("_TintColor",new Color (0.5f, 0.5f, 0.5f, 0.0f));
		introBG2.renderer.sharedMaterial.SetColor("_TintColor",new Color (0.5f, 0.5f, 0.5f, 0.0f));
		introBG3.renderer.sharedMaterial.SetColor("_TintColor",new Color (0.5f, 0.5f, 0.5f, 0.0f));

		SetBGTexture();
		
		InitializeOptions();
		Localization.instance.currentLanguage = Localization.instance.startingLanguage;
		Constants.Instance.uiCamera.RecalculateScreenSize();
		// This routine loops for good, pulsing the prompt until the object goes away.
		ManagedCoroutine.Create(this.FlashTapToBeginRoutine());
		
		Open();
	}
	
	
	private void OnApplicationQuit()
	{
		GooglePlayManager.CleanUp();
		TimeManager.CleanUp();
		MangoHelper.CleanUp();
		NotificationManager.ScheduleNotifications();
	}
	
	
	public override void Open()
	{
		isOpen = true;
		SoldaTia.UpdateUIHooks( gameObject );
	}
	
	
	
	/// <summary>
	/// Picks a background asset set by the first camera's aspect ratio and quality. A 16:9 screen
	/// (1.78) takes the first set, 3:2 (1.5) takes the second, and 4:3 (1.33) falls through to the
	/// last.
	/// </summary>
	private void SetBGTexture()
	{
		
		float currentAspect = ((Camera)FindObjectOfType(typeof(Camera))).aspect;
		
		if (currentAspect >= 1.77) // iPhone 5
		{
			if( GameManager.Quality == GameManager.QualityLevel.HighRez )
				(Resources.Load("Quality/MainScene/MainSceneQuality_iPhoneWide_HD") as GameObject).GetComponent<Quality_AssetList>().InitializeAssets(true);
			else
				(Resources.Load("Quality/MainScene/MainSceneQuality_iPhoneWide_SD") as GameObject).GetComponent<Quality_AssetList>().InitializeAssets(true);
		}
		else if (currentAspect >= 1.45f) // iPhone 3GS
		{
			if( GameManager.Quality == GameManager.QualityLevel.HighRez )
				(Resources.Load("Quality/MainScene/MainSceneQuality_iPhone_HD") as GameObject).GetComponent<Quality_AssetList>().InitializeAssets(true);
			else
				(Resources.Load("Quality/MainScene/MainSceneQuality_iPhone_SD") as GameObject).GetComponent<Quality_AssetList>().InitializeAssets(true);
		}
		else 	// iPad
		{
			if( GameManager.Quality == GameManager.QualityLevel.HighRez )
				(Resources.Load("Quality/MainScene/MainSceneQuality_iPad_HD") as GameObject).GetComponent<Quality_AssetList>().InitializeAssets(true);
			else
				(Resources.Load("Quality/MainScene/MainSceneQuality_iPad_SD") as GameObject).GetComponent<Quality_AssetList>().InitializeAssets(true);
		}
	}
	
	/// <summary>
	/// Copies saved options into the global Constants and AudioManager settings. With no options
	/// data it falls back to Constants.SetDefaultOptions.
	/// </summary>
	private void InitializeOptions()
	{
		if (SaveData.optionsData!=null)
		{
			DataPack_Options opData = SaveData.optionsData;
			Constants.ENABLE_FOLIAGE = opData.enableFoliage;
			Constants.ENABLE_SHADOWS = opData.enableShadows;
			Constants.ENABLE_BLOOD = opData.enableBlood;
			Constants.USE_BREAKABLE_PHYSICS = opData.useBreakablePhysics;
			
			Constants.ENABLE_AUDIO = opData.enableAudio;
			AudioManager.sfxVolume = opData.sfxVolume;
			AudioManager.musicVolume = opData.musicVolume;
			AudioManager.ambientVolume = opData.ambientVolume;
			Constants.SHOW_GEM_SLOT_CHANGES = opData.gemSlotChanges;
			Constants.useCumulativeText = opData.cumulativeText;
			
			Constants.joystickTransparency = opData.joystickTransparency;
			Constants.LOCK_JOYSTICK = opData.lockJoystick;
			Constants.showEnemyHealthBars = opData.enemyHealthBars;
			
			Constants.showPlayerDamageText = opData.playerDamage;
			Constants.showPlayerHealingText = opData.playerHealing;
			Constants.showPlayerMitigationText = opData.playerMitigation;
			Constants.showPlayerEnergyText = opData.playerEnergy;
			
			Constants.showEnemyDamageText = opData.enemyDamage;
			Constants.showEnemyHealingText = opData.enemyHealing;
			Constants.showEnemyMitigationText = opData.enemyMitigation;
			
			Constants.showNotificationsText = opData.notifications;
			
			Constants.showGoldText = opData.gold;
			Constants.showXPText = opData.xp;
		}
		else
		{
			Constants.SetDefaultOptions();
		}
	}
	
	// Update is called once per frame
	private void Update()
	{
		if (InputManager.hasInstance)
		{
			InputManager.Instance.Tick();
		}
		
		// Hides the start prompt while the difficulty menu is open and shows it again once that
		// menu closes. Nothing changes before that menu exists.
		if (_difficultyMenu)
		{
			if (_difficultyMenu.isOpen)
			{
				if ( tapToStartLabel.enabled)
				{
					tapToStartLabel.enabled = false;
				}
			}
			else
			{
				if ( !tapToStartLabel.enabled )
				{
					tapToStartLabel.enabled = true;
				}
			}
		}
		
		// Unity also reports the Android back button as Escape, so either one quits from the title
		// screen.
		if( Input.GetKeyDown(KeyCode.Escape) )
			Application.Quit();
	}
	
	
	
	
	/// <summary>
	/// Hides the prompt for good and then, unless the intro is running, reloads the save from
	/// scratch. A load error shows the message first. No local file goes straight to the new-game
	/// prompt.
	/// </summary>
	private void StartGame()
	{
		tapToStartLabel.gameObject.SetActive(false);

		if (!introPlaying)
		{
			SaveData.ClearAllLoadedInfo();

			if (SaveData.localSaveFileExists)
			{
				SaveData.LoadFromLocal();
				if (SaveData.hadErrorWhileLoading)
				{
					InformativeMenu.Open( SaveData.errorMessage, OnCloseSaveErrorMessage, Localization.instance.Get("informativeButton"));
				}
				else
				{
					PostLoadGame();
				}
			}
			else
			{				
				ShowNewGameMenu();
			}
		}
	}
	
	/// <summary>
	/// Offers to continue, which runs PostLoadGame with whatever backup data SaveData reports, or
	/// to retry, which runs StartGame again. A null or empty backup message is replaced by a fixed
	/// text.
	/// </summary>
	private void OnCloseSaveErrorMessage()
	{
		string message = SaveData.backupDataMessage;
		if (string.IsNullOrEmpty(message))
		{
			message = "Error While Loading Backup Save Data!";
		}
		ConfirmationMenu.Open( message, PostLoadGame, TryLoadingAgain, "Continue", "Try Again");
	}
	
	/// <summary>
	/// Without a successful load this falls back to the new-game prompt. With options, cloud sync
	/// runs only when both auto sign-in and upload are on.
	/// </summary>
	private void PostLoadGame()
	{
		if (SaveData.successfullyLoadedGame)
		{
			if (SaveData.optionsData != null)
			{
				if (SaveData.optionsData.autoSignInToGoogle)
				{
					if (SaveData.optionsData.uploadSaveToCloud)
					{
						SyncCloudData();
					}
					else
					{
						// Signs in with no callback, so play goes on with the local save whatever
						// the outcome.
						GooglePlayManager.SignIn(null);
						ShowDifficultyMenu();
					}
				}
				else // Cloud Save is off
				{
					// Turns upload off in both the saved options and the global flag, so the two
					// stay in agreement.
					SaveData.optionsData.uploadSaveToCloud = false;
					Constants.UPLOAD_SAVE_TO_CLOUD = false;
					ShowDifficultyMenu();
				}
			}
			else
			{
				ShowDifficultyMenu();
			}
		}
		else // New game / Save wasn't found
		{
			ShowNewGameMenu();
		}

	}
	
	private void TryLoadingAgain()
	{
		StartGame();
	}
	
	public ChangeDifficultyMenu DifficultyMenu
	{
		get{ return _difficultyMenu; }
	}
	
	public void ShowDifficultyMenu()
	{
		// Awake clears the loaded save before its InitializeOptions, so the chosen save's options
		// (local or cloud) are applied here, before play starts.
		InitializeOptions();
		if (!_difficultyMenu)
		{
			_difficultyMenu = (ChangeDifficultyMenu) FindObjectOfType(typeof(ChangeDifficultyMenu));
			if (!_difficultyMenu)
			{
				_difficultyMenu = ((GameObject) Instantiate (Resources.Load ("GUI/Menus/DifficultyMenu"), Constants.Instance.deadZone.position, Quaternion.identity)).GetComponent<ChangeDifficultyMenu>();
			}
			_difficultyMenu.transform.parent = transform;
			_difficultyMenu.transform.localScale = Vector3.one;		
			_difficultyMenu.Initialize();
		}
		_difficultyMenu.Open();
	}
	
	public void HideDifficultyMenu()
	{
		if (_difficultyMenu)
		{
			_difficultyMenu.Close();
		}
	}
	
	public void ShowNewGameMenu()
	{
		ConfirmationMenu.Open( Localization.instance.Get("gameStartMenu_newGame"),PlayIntro, null, Localization.instance.Get("confirmButton"), Localization.instance.Get("cancelButton"));
	}

	/// <summary>
	/// Shows the loading panel. If already signed in, it loads cloud data at once; otherwise the
	/// timeout routine is started before the sign-in request, so a slow answer cannot be missed.
	/// </summary>
	private void SyncCloudData()
	{
		ShowLoadingPanel();
		
		if (GooglePlayManager.isSignedIn)
		{
			SaveData.LoadFromCloud(OnFinishedCloudLoading);
		}
		else
		{
			_waitingForSignInResponse=true;
			// If this routine ends without being killed, OnSignInRoutineFinished reports a failed
			// sign-in.
			_signInTimeoutRoutine = ManagedCoroutine.Create(SignInTimeoutRoutine());
			_signInTimeoutRoutine.onFinished += OnSignInRoutineFinished;			
			GooglePlayManager.SignIn(OnSignIn);
		}
	}
	
	
	/// <summary>
	/// Kills the timeout before acting. On failure, cloud use and upload are switched off and the
	/// user chooses between retrying the whole sync and using the local data.
	/// </summary>
	private void OnSignIn(bool success)
	{
		if (!_waitingForSignInResponse) return;
		
		_waitingForSignInResponse = false;
		if (_signInTimeoutRoutine != null)
		{
			_signInTimeoutRoutine.Kill();
		}
		
		if (success)
		{
			SaveData.LoadFromCloud(OnFinishedCloudLoading);
		}
		else
		{
			HideLoadingPanel();
			SaveData.useCloudData = false;
			Constants.UPLOAD_SAVE_TO_CLOUD = false;
			ConfirmationMenu.Open("Error occurred while signing in with Google+",SyncCloudData, UseLocalData, "Try Again", "Use Local Data");
		}
	}
	
	/// <summary>
	/// Counts scaled frame time until GOOGLE_PLAY_TIMEOUT seconds have passed. With time scale 1,
	/// as set in Awake, a value of 10 ends it after about ten seconds.
	/// </summary>
	private static IEnumerator SignInTimeoutRoutine()
	{
		float time = 0f;
		while (time < Constants.GOOGLE_PLAY_TIMEOUT)
		{
			time += Time.deltaTime;
			yield return null;
		}
	}
	
	/// <summary>
	/// A killed routine means OnSignIn already answered. Otherwise time ran out, and the flag still
	/// being true lets OnSignIn(false) take the failure path.
	/// </summary>
	void OnSignInRoutineFinished(bool killed)
	{
		_signInTimeoutRoutine=null;
		if (!killed)
		{
			OnSignIn(false);
		}
	}
	
	
	
	/// <summary>
	/// Invalid cloud data means the local save is used. Valid cloud data with no local file means
	/// the cloud save is used. When both can be valid, CompareLocalAndCloudSaves decides.
	/// </summary>
	private void OnFinishedCloudLoading(bool success)
	{
		HideLoadingPanel();
		if (success)
		{
			if (!SaveData.cloudDataIsValid)
			{
				SaveData.useCloudData = false;
				ShowDifficultyMenu();
			}
			else
			{
				if (!SaveData.localSaveFileExists )
				{
					SaveData.useCloudData = true;
					ShowDifficultyMenu();
				}
				else if (!SaveData.localDataIsValid)
				{
					// Local data is loaded again and checked once more before deciding; if it is
					// still invalid, the cloud save wins.
					SaveData.LoadFromLocal();
					if (!SaveData.localDataIsValid)
					{
						SaveData.useCloudData = true;
						ShowDifficultyMenu();
					}
					else
					{
						CompareLocalAndCloudSaves();
					}
				}
				else
				{
					CompareLocalAndCloudSaves();
				}
			}
		}
		else
		{
			SaveData.useCloudData = false;
			Constants.UPLOAD_SAVE_TO_CLOUD = false;
			ConfirmationMenu.Open("Error occurred while syncing with cloud data!",SyncCloudData, UseLocalData, "Try Again", "Use Local Data");
		}
	}
	
	/// <summary>
	/// Only saves from this same device are compared automatically, by timestamp. For example,
	/// local 10:00 and cloud 11:00 gives Compare &lt; 0, so the cloud save is used. Equal times
	/// keep the local save.
	/// </summary>
	private void CompareLocalAndCloudSaves()
	{
		if (SaveData.uniqueDeviceID == SaveData.cloudDeviceID )
		{
			DateTime localSaveTime;
			if (DateTime.TryParse(SaveData.localDataTimestamp, out localSaveTime))
			{
				DateTime cloudSaveTime;
				if (DateTime.TryParse(SaveData.cloudDataTimestamp, out cloudSaveTime))
				{
					int timeDiff = DateTime.Compare(localSaveTime, cloudSaveTime);
					if ( timeDiff < 0) // local save is older
					{
						SaveData.useCloudData = true;
						ShowDifficultyMenu();
					}
					else if (timeDiff > 0) //cloud save is older
					{
						SaveData.useCloudData = false;
						ShowDifficultyMenu();
					}
					else
					{
						// same time
						SaveData.useCloudData = false;
						ShowDifficultyMenu();
					}
				}
				else
				{
					// An unparseable timestamp or a different device leaves the choice to the
					// user. Closing that menu always goes on to the difficulty menu.
					syncConflictMenu.Open(OnSyncConflictMenuClosed);
				}
			}
			else
			{
				syncConflictMenu.Open(OnSyncConflictMenuClosed);
			}
		}
		else
		{
			// Device IDs don't match... let the user decide.
			syncConflictMenu.Open(OnSyncConflictMenuClosed);
		}
	}
	
	/// <summary>
	/// Chosen after a failed sign-in or cloud load. If the local save has not been loaded yet, it
	/// loads it here, with the same error and missing-file handling as StartGame.
	/// </summary>
	private void UseLocalData()
	{
		SaveData.useCloudData = false;
		if (!SaveData.successfullyLoadedGame)
		{
			if (SaveData.localSaveFileExists )
			{
				SaveData.LoadFromLocal();
				if (SaveData.hadErrorWhileLoading)
				{
					InformativeMenu.Open( SaveData.errorMessage, OnCloseSaveErrorMessage, Localization.instance.Get("informativeButton"));
				}
				else if (SaveData.successfullyLoadedGame)
				{
					ShowDifficultyMenu();
				}
			}
			else
			{
				ShowNewGameMenu();
			}
		}
		else
		{			
			ShowDifficultyMenu();
		}
	}

	private void OnSyncConflictMenuClosed()
	{
		ShowDifficultyMenu();
	}
	
	/// <summary>
	/// Clears controller focus and closes this menu before the intro. The flag is set here as well
	/// as in the routine, so StartGame is blocked from this frame on.
	/// </summary>
	public void PlayIntro()
	{
		if (InputManager.hasInstance)
		{
			InputManager.Instance.SetCurrentButton(null);
			InputManager.Instance.ClearPreviousButton();
		}
		
		Close();
		introPlaying = true;
		ManagedCoroutine.Create(IntroRoutine());
	}
	

	
	/// <summary>
	/// Each of the three panels is moved into view, faded in over 2 s, held for 5 s and faded out
	/// over 2 s. That is about 27 s in total before the first level loads.
	/// </summary>
	private IEnumerator IntroRoutine()
	{
		introPlaying = true;
		
		SoldaTia.UpdateUIHooks( introBG1 );
		SoldaTia.UpdateUIHooks( introBG2 );
		SoldaTia.UpdateUIHooks( introBG3 );
		
		// Background goes behind (z 5) and caption in front (z -5), near the bottom of the screen.
		introBG1.transform.localPosition = new Vector3(0, 0, 5);
		introLabel1.transform.localPosition = new Vector3(0, -321.5f, -5);
		float fadeInTime = 2f;
		while (fadeInTime > 0)
		{
			float fuzzyTime = FuzzyLogic.IsItMin(fadeInTime, 0, 2, true);
			float fuzzyAlpha = FuzzyLogic.Defuzzify(fuzzyTime, 0f, 0.5f);
			
			introBG1.renderer.sharedMaterial.SetColor("_TintColor",new Color (0.5f, 0.5f, 0.5f, fuzzyAlpha));
			
			introLabel1.alpha = Mathf.Max(fuzzyTime, 0.01f);
			
			fadeInTime -= Time.deltaTime;
			yield return null;
		}
		// Real seconds are used here, while the fades count scaled frame time.
		yield return new WaitForSeconds(5f);
		
		fadeInTime = 2f;
		while (fadeInTime > 0)
		{
			float fuzzyTime = FuzzyLogic.IsItMax(fadeInTime, 0, 2, true);
			float fuzzyAlpha = FuzzyLogic.Defuzzify(fuzzyTime, 0f, 0.5f);
			
			introBG1.renderer.sharedMaterial.SetColor("_TintColor",new Color (0.5f, 0.5f, 0.5f, fuzzyAlpha));
			
			
			introLabel1.alpha = fuzzyTime;
			
			fadeInTime -= Time.deltaTime;
			yield return null;
		}
		// Moving the finished panel to the dead zone takes it off screen before the next panel is
		// shown.
		introBG1.transform.position = Constants.Instance.deadZone.position;
		introLabel1.transform.position = Constants.Instance.deadZone.position;
		
		
		
		introBG2.transform.localPosition = new Vector3(0, 0, 5);
		introLabel2.transform.localPosition = new Vector3(0, -321.5f, -5);
		fadeInTime = 2f;
		while (fadeInTime > 0)
		{
			float fuzzyTime = FuzzyLogic.IsItMin(fadeInTime, 0, 2, true);
			float fuzzyAlpha = FuzzyLogic.Defuzzify(fuzzyTime, 0f, 0.5f);
			
			introBG2.renderer.sharedMaterial.SetColor("_TintColor",new Color (0.5f, 0.5f, 0.5f, fuzzyAlpha));
			
			
			
			introLabel2.alpha = Mathf.Max(fuzzyTime, 0.01f);
			
			fadeInTime -= Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(5f);
		
		fadeInTime = 2f;
		while (fadeInTime > 0)
		{
			float fuzzyTime = FuzzyLogic.IsItMax(fadeInTime, 0, 2, true);
			float fuzzyAlpha = FuzzyLogic.Defuzzify(fuzzyTime, 0f, 0.5f);
			
			introBG2.renderer.sharedMaterial.SetColor("_TintColor",new Color (0.5f, 0.5f, 0.5f, fuzzyAlpha));
			
			
			
			introLabel2.alpha = fuzzyTime;
			
			fadeInTime -= Time.deltaTime;
			yield return null;
		}
		introBG2.transform.position = Constants.Instance.deadZone.position;
		introLabel2.transform.position = Constants.Instance.deadZone.position;

		

		
		introBG3.transform.localPosition = new Vector3(0, 0, 5);
		introLabel3.transform.localPosition = new Vector3(0, -321.5f, -5);
		fadeInTime = 2f;
		while (fadeInTime > 0)
		{
			float fuzzyTime = FuzzyLogic.IsItMin(fadeInTime, 0, 2, true);
			float fuzzyAlpha = FuzzyLogic.Defuzzify(fuzzyTime, 0f, 0.5f);
			
			introBG3.renderer.sharedMaterial.SetColor("_TintColor",new Color (0.5f, 0.5f, 0.5f, fuzzyAlpha));




			introLabel3.alpha = Mathf.Max(fuzzyTime, 0.01f);
			
			fadeInTime -= Time.deltaTime;
			yield return null;
		}
		yield return new WaitForSeconds(5f);
		
		fadeInTime = 2f;
		while (fadeInTime > 0)
		{
			float fuzzyTime = FuzzyLogic.IsItMax(fadeInTime, 0, 2, true);
			float fuzzyAlpha = FuzzyLogic.Defuzzify(fuzzyTime, 0f, 0.5f);
			
			introBG3.renderer.sharedMaterial.SetColor("_TintColor",new Color (0.5f, 0.5f, 0.5f, fuzzyAlpha));




			introLabel3.alpha = fuzzyTime;
			
			fadeInTime -= Time.deltaTime;
			yield return null;
		}
		
		
		
		// Clears the flag and the audio pool before the level load replaces this scene.
		introPlaying = false;
		AudioManager.GetInstance().ClearAudioPool();
		LevelLoader.LoadLevel("town_01_01");
	}

	private void OnDestroy()
	{
		Instance = null;
	}
	
	/// <summary>
	/// Shown by moving it to its parent's origin and hidden by moving it to the dead zone; its
	/// active state never changes.
	/// </summary>
	private void ShowLoadingPanel()
	{
		loadingPanel.transform.localPosition = Vector3.zero;
	}
	
	private void HideLoadingPanel()
	{
		loadingPanel.transform.position = Constants.Instance.deadZone.position;
	}
	
	/// <summary>
	/// Sets flashTime bouncing between 0 and 0.8 s; going up, it is clamped at 0.8 and turns back,
	/// and going down, it is clamped at 0. The colour is read once, so only its alpha changes.
	/// </summary>
	private IEnumerator FlashTapToBeginRoutine()
	{
		bool brighten=true;
		float flashTime = 0;
		Color c = tapToStartLabel.color;
		while (true)
		{
			if (brighten)
			{
				flashTime += Time.deltaTime;
				if (flashTime>=0.8f)
				{
					flashTime = 0.8f;
					brighten=false;
				}
			}
			else
			{
				flashTime -= Time.deltaTime;
				if (flashTime <=0 )
				{
					flashTime = 0;
					brighten = true;
				}
			}

			// The position in that 0 to 0.8 range is mapped through FuzzyLogic to an alpha between
			// the bounds 0.5 and 1, so the prompt pulses without ever disappearing.
			float fuzzyTime = FuzzyLogic.IsItMax(flashTime, 0, 0.8f, true);
			c.a = FuzzyLogic.Defuzzify(fuzzyTime, 0.5f, 1f);				
			tapToStartLabel.color = c;

			yield return null;
		}
	}
	
}
