/*
 * Persistent singleton component that runs the game's frame loop and the set-up and tear-down
 * around scene changes. CreateInstance adopts or creates one object kept across loads;
 * OnLevelWasLoaded calls InitializeAll on each gameplay scene, which prepares UI anchors, the
 * analytics exit hook and the game's managers in a fixed order, and Update then ticks those
 * managers each frame unless IsBusy. Scene changes are bracketed by PreLevelLoad, which sets the
 * loading flag, saves and collects zone data, and PostLevelLoad, which clears the flag, restores
 * zone data and raises postLevelLoaded. The static flags _isQuitting and _isLoading gate the frame
 * loop, while SetTimeScale, PauseGame and ResumeGame share _prevTimeScale. Statistics from the
 * five zone data singletons are sent as analytics events and discarded on pause, exit, reload and
 * return to the main menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Uses realTimeDelta and UpdateRealTimeDelta from IgnoreTimeScale for the waits and ticks that are
/// not driven by Time.deltaTime.
/// </summary>
public class GameManager : IgnoreTimeScale
{
    #region SINGLETON
    /// <summary>
    /// Instance reference
    /// </summary>
    private static GameManager _instance;
    /// <summary>
    /// Static, so it outlives any one instance; PauseGame and ResumeGame test it so that a second
    /// pause cannot overwrite the stored time scale with 0, and Awake resets it for each new
    /// instance.
    /// </summary>
    public static bool isPaused;

    /// <summary>
    /// True after OnApplicationQuit or while the application is paused.
    /// </summary>
    private static bool _isQuitting;
    /// <summary>
    /// Set by ReloadGame, QuitToMainMenu and PreLevelLoad, and cleared by PostLevelLoad or by
    /// CreateInstance when it adopts or creates an instance; while it is true, IsBusy makes Update
    /// skip every tick.
    /// </summary>
    private static bool _isLoading;

    /// <summary>
    /// Check if an instance exists
    /// </summary>
    public static bool hasInstance
    {
        get
        {
            // Relies on Unity's overloaded comparison, so a destroyed instance, such as the one
            // ReloadGame destroys, also reports false here.
            return _instance != null;
        }
    }

    /// <summary>
    /// Create an instance
    /// </summary>
    public static void CreateInstance()
    {
        // Unity's implicit bool conversion is false for a destroyed object as well as for null, so
        // this block also runs again after ReloadGame or QuitToMainMenu destroys the old instance.
        if (!_instance)
        {
            // A GameManager already in the scene is adopted before a new GameObject is made, so
            // repeated calls never create a second manager.
            _instance = (GameManager)FindObjectOfType(typeof(GameManager));

            if (!_instance)
            {
                GameObject go = new GameObject("GameManager");
                _instance = go.AddComponent<GameManager>();
            }

            // Keeping the object across LoadLevel is what lets OnLevelWasLoaded run on this same
            // component for every later scene.
            DontDestroyOnLoad(_instance.gameObject);
            _instance.useGUILayout = false;
            // The flags are reset only when an instance is adopted or created; if a live instance
            // already exists, the whole call does nothing.
            _isQuitting = false;
            _isLoading = false;
        }
    }

    /// <summary>
    /// Give me an instance
    /// </summary>
    /// <returns>GameManager</returns>
    public static GameManager GetInstance()
    {
        // Returns null before CreateInstance has run and after OnApplicationQuit clears the field;
        // SetTimeScale, PauseGame and ResumeGame check for this and do nothing in that case.
        return _instance;
    }

    #endregion SINGLETON

    /// <summary>
    /// In the code below only DetectQuality_Android assigns the device field, choosing iPhone,
    /// iPhone_Retina or iPhone_Retina_Wide; None marks that detection has not run yet.
    /// </summary>
    public enum DeviceType
    {
        None,
        iPad_Retina,
        iPad,
        iPhone_Retina_Wide,
        iPhone_Retina,
        iPhone,
        Console,
        PC
    }

    /// <summary>
    /// Starts at None, the first enum member and the default value, which makes the Device getter
    /// run detection on first read.
    /// </summary>
    private static DeviceType _device;

    public enum QualityLevel
    {
        LowRez,
        MediumRez,
        HighRez,

        /// <summary>
        /// Besides staying last, None is the not-yet-detected value that _quality starts with.
        /// </summary>
        None,       //must leave this here as last entry
    }

    /// <summary>
    /// Starting at None makes the first read of Quality run detection; detection always stores
    /// LowRez or HighRez, so the getter detects only once.
    /// </summary>
    private static QualityLevel _quality = QualityLevel.None;

    /// <summary>
    /// Captured in PreLevelLoad before the scene changes, so OnLevelWasLoaded can still tell which
    /// zone was just left after the new scene has replaced it.
    /// </summary>
    private static int _previousLevelID;
   
    /// <summary>
    /// Time scale that ResumeGame restores; PauseGame and SetTimeScale(float) write it, but the
    /// timed SetTimeScale overload does not.
    /// </summary>
    private float _prevTimeScale;
    private bool _minimized = false;
    /// <summary>
    /// One-shot request read by the next OnLevelWasLoaded for a gameplay scene, which clears it and
    /// discards boss-level items of the zone just left.
    /// </summary>
    private bool _clearItemDataOnLevelLoad;
    /// <summary>
    /// Time.deltaTime cached once per frame, so every simulation manager in Update advances by the
    /// same step.
    /// </summary>
    private float _deltaTime;

    /// <summary>
    /// Raised at the end of PostLevelLoad and set to null by ClearEvents, so subscribers must
    /// register again after ReloadGame or QuitToMainMenu.
    /// </summary>
    public static event System.Action postLevelLoaded;

    public static QualityLevel Quality
    {
        get
        {
            if (_quality == QualityLevel.None)
            {
                DetectQuality();
            }

            return _quality;
        }
    }

    public static DeviceType Device
    {
        get
        {
            // The flags below read _device directly without this lazy check, so until Device or
            // Quality has been read they all return false.
            if (_device == DeviceType.None)
            {
                DetectQuality();
            }

            return _device;
        }
    }

    public static bool DeviceIsIpad
    {
        get
        {
            if (_device == DeviceType.iPad || _device == DeviceType.iPad_Retina)
            {
                return true;
            }

            return false;
        }
    }

    public static bool DeviceIsIphone
    {
        get
        {
            if (_device == DeviceType.iPhone || _device == DeviceType.iPhone_Retina || _device == DeviceType.iPhone_Retina_Wide)
            {
                return true;
            }

            return false;
        }
    }

    public static bool IsLowEndDevice
    {
        get
        {
            // With the detection below, this is true for devices under 512 MB (iPhone) and for
            // larger ones with aspect below 1.77 (iPhone_Retina); for example 1024 MB at aspect
            // 1.78 gives iPhone_Retina_Wide and returns false.
            return (_device == DeviceType.iPad || _device == DeviceType.iPhone || _device == DeviceType.iPhone_Retina);
        }
    }

    public static float TimescaleOffset
    {
        // Reciprocal of the current scale: at 0.5 it returns 2; at a scale of 0, as set by
        // PauseGame, float division gives positive infinity.
        get { return 1.0f / Time.timeScale; }
    }

    public static bool IsBusy
    {
        // Update runs none of its ticks while this is true, whether during loading, after
        // quitting, or while the application is paused.
        get { return _isQuitting || _isLoading; }
    }

    public bool ClearItemDataOnLevelLoad
    {
        get { return _clearItemDataOnLevelLoad; }
        set { _clearItemDataOnLevelLoad = value; }
    }
	
	/// <summary>
	/// Runs once when the component is created; because isPaused is static, this resets a pause
	/// left over from a previous instance that was destroyed by ReloadGame.
	/// </summary>
	public void Awake()
    {
        isPaused = false;
		Time.timeScale = 1f;
        _prevTimeScale = 1f;
	}

    private void OnDestroy()
    {
    }

    /// <summary>
    /// Called from OnLevelWasLoaded for each gameplay scene. Any exception inside the try stops the
    /// remaining steps, is logged and quits the application; the asset-unload coroutine is still
    /// started afterwards.
    /// </summary>
    void InitializeAll()
    {
		// Only console devices get this input setup: mouse input stays on only inside the editor,
		// and touch and keyboard input are turned off. Reading Device here also triggers detection
		// if it has not run.
		if(Constants.Instance != null && Constants.Instance.uiCamera != null && Device == DeviceType.Console)
		{
			Constants.Instance.uiCamera.useMouse = UnityEngine.Application.isEditor;
			Constants.Instance.uiCamera.useTouch = false;
			Constants.Instance.uiCamera.useKeyboard = false;
		}

        try
        {
            // Constants.Instance is not null-checked inside the try, so if it is missing the
            // exception leads to ForceQuit. Each anchor that exists gets Awake and then Tick, and
            // all of this happens before any manager initializes.
            if (Constants.Instance.bottomLeftAnchor)
            {
                Constants.Instance.bottomLeftAnchor.Awake();
                Constants.Instance.bottomLeftAnchor.Tick();
            }

            if (Constants.Instance.bottomAnchor)
            {
                Constants.Instance.bottomAnchor.Awake();
                Constants.Instance.bottomAnchor.Tick();
            }


            if (Constants.Instance.topAnchor)
            {
                Constants.Instance.topAnchor.Awake();
                Constants.Instance.topAnchor.Tick();
            }

            if (Constants.Instance.leftAnchor)
            {
                Constants.Instance.leftAnchor.Awake();
                Constants.Instance.leftAnchor.Tick();
            }

            if (Constants.Instance.rightAnchor)
            {
                Constants.Instance.rightAnchor.Awake();
                Constants.Instance.rightAnchor.Tick();
            }

            if (Constants.Instance.bottomRightAnchor)
            {
                Constants.Instance.bottomRightAnchor.Awake();
                Constants.Instance.bottomRightAnchor.Tick();
            }

            if (Constants.Instance.topLeftAnchor)
            {
                Constants.Instance.topLeftAnchor.Awake();
                Constants.Instance.topLeftAnchor.Tick();
            }

            if (Constants.Instance.topRightAnchor)
            {
                Constants.Instance.topRightAnchor.Awake();
                Constants.Instance.topRightAnchor.Tick();
            }
			
		    // This is called synchronously to make sure the session
		    // starts before anything else can be reported.
		    FlurryAndroid.onStartSession("YOUR_FLURRY_API_KEY", false, false);


            // On the exit event, each zone's statistics are reported before its data is discarded,
            // because discarding drops the containers that ReportZoneAnalytics reads. These are
            // the same steps that OnApplicationPause(true) performs.
            FlurryAndroidManager.onApplicationExitEvent += (a) =>
            {
                ReportZoneAnalytics(JungleMapData.Instance, "jungle", Constants.JUNGLE_01, Constants.JUNGLE_04);
                ReportZoneAnalytics(DesertMapData.Instance, "desert", Constants.DESERT_01, Constants.DESERT_04);
                ReportZoneAnalytics(CaveMapData.Instance, "cave", Constants.CAVE_01, Constants.CAVE_04);
                // The rift passes the same first and last zone, so exactly one container is
                // reported.
                ReportZoneAnalytics(DimensionalRiftData.Instance, "dimensionalRift", Constants.DR_01, Constants.DR_01);
                ReportZoneAnalytics(ArcticMapData.Instance, "arctic", Constants.ARCTIC_01, Constants.ARCTIC_04);

                if (JungleMapData.Instance)
                {
                    JungleMapData.Instance.DiscardAllData();
                }

                if (DesertMapData.Instance)
                {
                    DesertMapData.Instance.DiscardAllData();
                }

                if (CaveMapData.Instance)
                {
                    CaveMapData.Instance.DiscardAllData();
                }

                if (DimensionalRiftData.Instance)
                {
                    DimensionalRiftData.Instance.DiscardAllData();
                }

                if (ArcticMapData.Instance)
                {
                    ArcticMapData.Instance.DiscardAllData();
                }
            };

            InAppManager.Initialize();

            // A sync that succeeded earlier is not repeated on later scene loads;
            // OnApplicationPause(false) performs its own sync when the application resumes.
            if (!TimeManager.successfullySyncedWithServer)
            {
                TimeManager.SyncTimeWithServer(false);
            }

            SoldaTia.FindShaders();
            QualityManager.Initialize();

            GooglePlayManager.Initialize();
            AudioManager.GetInstance().Initialize();
            QuestManager.Initialize();
            CutSceneManager.GetInstance().Initialize();
            LootManager.GetInstance().Initialize();
            AoEManager.GetInstance().Initialize();
            StatusEffectManager.GetInstance().Initialize();
            ActorFactory.Initialize();
            ObjectManager.GetInstance().Initialize();
            ActorManager.GetInstance().Initialize();
            InterfaceManager.GetInstance().Initialize();
            CameraManager.GetInstance().Initialize();
            // Only the input manager and the minimap camera are optional here; every other manager
            // is called directly, so a missing one throws and ends in ForceQuit.
            if (InputManager.hasInstance)
            {
                InputManager.Instance.Initialize();
            }

            if (MinimapCamera.GetInstance()) { MinimapCamera.GetInstance().Initalize(); }
            ProjectileManager.GetInstance().Initialize();            
            ParticleManager.GetInstance().Initialize();
            InitializeShadows();
            InitializeFoliage();           
            // Runs after actors, shadows and foliage are all set up; the HUD is shown after that,
            // and the minimap is switched to standard mode last.
            ActorManager.GetInstance().PostInitialize();

			InterfaceManager.GetInstance().HUD.Show(true);

            if (MinimapCamera.GetInstance()) { MinimapCamera.GetInstance().SetStandardMode(); }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e.ToString());
            ForceQuit();
        }

        StartCoroutine(UnloadAssetsRoutine(3.0f));
    }

    /// <summary>
    /// Waits by subtracting realTimeDelta each frame rather than the scaled Time.deltaTime; with a
    /// delay of 3.0 and a step of 0.016 it loops about 188 frames before unloading assets.
    /// </summary>
    IEnumerator UnloadAssetsRoutine(float delay)
    {
        float lockTime = delay;
        while (lockTime > 0.0f)
        {
            lockTime -= realTimeDelta;
            yield return null;
        }

        Resources.UnloadUnusedAssets();
    }

    #region MAIN LOOP

    /// <summary>
    /// Nothing runs while IsBusy. Time and input are handled first, then the simulation managers
    /// advance with the cached scaled step, and the camera, interface and cut scenes receive
    /// realTimeDelta instead.
    /// </summary>
    void Update()
    {
        try
        {
        if (!IsBusy)
        {
            UpdateRealTimeDelta();

            TimeManager.Tick();
			// Cached after TimeManager.Tick, and then read by every scaled tick below within this
			// same frame.
			_deltaTime = Time.deltaTime;

            if (InputManager.hasInstance)
            {
                InputManager.Instance.Tick();
            }
            LootManager.GetInstance().Tick(_deltaTime);
            StatusEffectManager.GetInstance().Tick(_deltaTime);
            ProjectileManager.GetInstance().Tick(_deltaTime);
            ActorManager.GetInstance().Tick(_deltaTime);
            AoEManager.GetInstance().Tick(_deltaTime);
            CameraManager.GetInstance().Tick(realTimeDelta);

            if (MinimapCamera.GetInstance()) { MinimapCamera.GetInstance().Tick(_deltaTime); }

            InterfaceManager.GetInstance().Tick(realTimeDelta);
            CutSceneManager.GetInstance().Tick(realTimeDelta);

            // In Unity the Escape key also receives the Android back button; the quit prompt
            // appears only on scenes indexed at TOWN_SCENE or later and only when no generic menu
            // is already open.
            if (Input.GetKeyDown(KeyCode.Escape) && Application.loadedLevel >= Constants.TOWN_SCENE && InterfaceManager.genericMenuIsOpen == false)
            {
                InterfaceManager.GetInstance().ShowConfirmationMenu(Localization.instance.Get("quitGame"), ConfirmQuitGame);
            }
        }
        }
        catch(System.Exception)
        {
            // IsBusy may have turned true during this frame, for example when a tick starts a
            // level load; in that case the game quits at once instead of showing a menu whose
            // Close button calls ForceQuit.
            if (IsBusy == false)
            {
                InterfaceManager.GetInstance().ShowInformativeMenu(Localization.instance.Get("informative13"), ForceQuit, "Close Game");
            }
            else
            {
                ForceQuit();
            }
        }
    }

    public static void TickHooks()
    {
	}

	/// <summary>
	/// Waits two frames, then repeats the anchor Awake and Tick pass with explicit null checks,
	/// including a check on Constants.Instance, and finally refreshes every menu. Being a static
	/// iterator, it runs only when it is passed to a coroutine runner.
	/// </summary>
	private static System.Collections.IEnumerator tickAllHooks()
    {
		yield return null;
		yield return null;

		if (Constants.Instance != null)
        {
			if(Constants.Instance.bottomLeftAnchor != null)
            {
                Constants.Instance.bottomLeftAnchor.Awake();
                Constants.Instance.bottomLeftAnchor.Tick();
            }

            if (Constants.Instance.bottomAnchor != null)
            {
                Constants.Instance.bottomAnchor.Awake();
                Constants.Instance.bottomAnchor.Tick();
            }

            if (Constants.Instance.topAnchor != null)
            {
                Constants.Instance.topAnchor.Awake();
                Constants.Instance.topAnchor.Tick();
            }

            if (Constants.Instance.leftAnchor != null)
            {
                Constants.Instance.leftAnchor.Awake();
                Constants.Instance.leftAnchor.Tick();
            }

            if (Constants.Instance.rightAnchor != null)
            {
                Constants.Instance.rightAnchor.Awake();
                Constants.Instance.rightAnchor.Tick();
            }

            if (Constants.Instance.bottomRightAnchor != null)
            {
                Constants.Instance.bottomRightAnchor.Awake();
                Constants.Instance.bottomRightAnchor.Tick();
            }

            if (Constants.Instance.topLeftAnchor != null)
            {
                Constants.Instance.topLeftAnchor.Awake();
                Constants.Instance.topLeftAnchor.Tick();
            }

            if (Constants.Instance.topRightAnchor != null)
            {
                Constants.Instance.topRightAnchor.Awake();
                Constants.Instance.topRightAnchor.Tick();
            }
		}
		
		InterfaceManager.GetInstance().UpdateAllMenus();       
	}

    public static void ForceQuit()
    {
        // Unity ignores Application.Quit inside the editor, so in the editor both error paths
        // leave the game running.
        Application.Quit();
    }

    #endregion MAIN LOOP

    /// <summary>
    /// The quit flag is set first so Update stops ticking. Notifications are scheduled before the
    /// save, then services and resources are cleaned up; clearing _instance turns PauseGame,
    /// ResumeGame and SetTimeScale into no-ops.
    /// </summary>
    public void OnApplicationQuit()
    {
        _isQuitting = true;

        NotificationManager.ScheduleNotifications();        
        SaveData.Save(false, false);

        GooglePlayManager.CleanUp();
        TimeManager.CleanUp();
        MangoHelper.CleanUp();
        ResourceManager.ClearAllResources();

        _instance = null;
    }

    /// <summary>
    /// Follows Constants.ENABLE_AUDIO, not the pause state: it is called on both pause and resume,
    /// and it pauses music and ambient sound whenever audio is disabled and resumes them whenever
    /// it is enabled.
    /// </summary>
    private void SetAudio()
    {
        if (AudioManager.GetInstance() == null)
        {
            return;
        }

        if (!Constants.ENABLE_AUDIO)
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
    /// Pauses or resumes the game depending on pause parameter.
    /// This method is automatically called on either loss of focus or when the application returns to focus.
    /// </summary>
    /// <param name="pause"></param>
    public void OnApplicationPause(bool pause)
    {
        // Mirrors the pause state into the quit flag, so IsBusy stops all ticks while the
        // application is in the background and allows them again on resume.
        _isQuitting = pause;
        SetAudio();

        if (pause)
        {
            // Reporting must happen before discarding, since DiscardAllData removes the containers
            // that are read here; the save follows the discard.
            ReportZoneAnalytics(JungleMapData.Instance, "jungle", Constants.JUNGLE_01, Constants.JUNGLE_04);
            ReportZoneAnalytics(DesertMapData.Instance, "desert", Constants.DESERT_01, Constants.DESERT_04);
            ReportZoneAnalytics(CaveMapData.Instance, "cave", Constants.CAVE_01, Constants.CAVE_04);
            ReportZoneAnalytics(DimensionalRiftData.Instance, "dimensionalRift", Constants.DR_01, Constants.DR_01);
            ReportZoneAnalytics(ArcticMapData.Instance, "arctic", Constants.ARCTIC_01, Constants.ARCTIC_04);

            if (JungleMapData.Instance)
            {
                JungleMapData.Instance.DiscardAllData();
            }

            if (DesertMapData.Instance)
            {
                DesertMapData.Instance.DiscardAllData();
            }

            if (CaveMapData.Instance)
            {
                CaveMapData.Instance.DiscardAllData();
            }

            if (DimensionalRiftData.Instance)
            {
                DimensionalRiftData.Instance.DiscardAllData();
            }

            if (ArcticMapData.Instance)
            {
                ArcticMapData.Instance.DiscardAllData();
            }

            NotificationManager.ScheduleNotifications();
            SaveData.Save(false, false);     
        }
        else
        {
            // On resume, pending notifications are cancelled and the time sync runs with true,
            // while InitializeAll passes false and syncs only if no earlier sync succeeded.
            NotificationManager.CancelNotifications();
            TimeManager.SyncTimeWithServer(true);
        }   
    }

    /// <summary>
    /// The first zone predicate that matches wins; it returns null on scenes outside the five
    /// zones, or when that zone's singleton has not been created.
    /// </summary>
    public static BaseMapData GetCurrenMapData()
    {
        if(Constants.IsJungleMap())
        {
            return JungleMapData.Instance;
        }
        else if(Constants.IsDesertMap())
        {
            return DesertMapData.Instance;
        }
        else if (Constants.IsCaveMap())
        {
            return CaveMapData.Instance;
        }
        else if (Constants.IsDimensionalRiftMap())
        {
            return DimensionalRiftData.Instance;
        }
        else if (Constants.IsArcticMap())
        {
            return ArcticMapData.Instance;
        }

        return null;
    }

    /// <summary>
    /// A null from GetCurrenMapData is passed on as null rather than throwing.
    /// </summary>
    public static BaseMapData.MapDataContainer GetCurrentMapDataContainer()
    {
        var currentMapData = GetCurrenMapData();
        if (currentMapData != null)
        {
            return currentMapData.GetCurrentLevelContainer();
        }

        return null;
    }

    /// <summary>
    /// Sets time scale to the argument.
    /// </summary>
    /// <param name="newScale">New time scale</param>
    public static void SetTimeScale(float newScale)
    {        
        // Also stored as the restore value, so a later PauseGame and ResumeGame pair returns to
        // this scale.
        Time.timeScale = newScale;
        if (_instance)
        {
            _instance._prevTimeScale = newScale;
        }
    }

    /// <summary>
    /// Sets time scale to the argument in a given duratio.
    /// </summary>
    /// <param name="newScale">New time scale</param>
    /// <param name="duration">Duration</param>
    public static void SetTimeScale(float newScale, float duration)
    {
        // Does nothing without an instance; the change runs as a ManagedCoroutine and never
        // updates _prevTimeScale.
        if (_instance)
        {
            ManagedCoroutine.Create(_instance.SetTimeScaleRoutine(newScale, duration));            
        }
    }

    System.Collections.IEnumerator SetTimeScaleRoutine(float newTimeScale, float duration)
    {
        float dur = duration;
        while(dur > 0.0f)
        {
            // The remaining distance is divided by the frames left (dur / realTimeDelta), which
            // moves the scale linearly. Going from 1 to 0.5 over 0.5 s at a step of 0.1 gives 5
            // frames and 0.1 per frame: 0.9, 0.8, 0.7 and so on. If realTimeDelta is 0, the
            // increment is 0 and dur does not shrink that frame.
            float increment = Mathf.Abs(Time.timeScale - newTimeScale) / (dur / realTimeDelta);
            Time.timeScale = Mathf.MoveTowards(Time.timeScale, newTimeScale, increment);
            
            dur -= realTimeDelta;
            yield return null;
        }

        // Snaps to the exact target, which covers float drift and a last step cut short when dur
        // drops below realTimeDelta.
        Time.timeScale = newTimeScale;
    }

    /// <summary>
    /// Completely Pause the game
    /// </summary>
    public static void PauseGame()
    {
        // The current scale is stored before zeroing it; for example SetTimeScale(0.5), then
        // PauseGame, then ResumeGame gives 0.5 again.
        if (!isPaused && _instance)
        {
            _instance._prevTimeScale = Time.timeScale;
            Time.timeScale = 0.0f;
            isPaused = true;
        }
    }

    /// <summary>
    /// Resume the game from paused state. When paused using PauseGame(), resume state will be restored to the timescale before pausing.
    /// </summary>
    public static void ResumeGame()
    {
        if (isPaused && _instance)
        {
            Time.timeScale = _instance._prevTimeScale;
            isPaused = false;
        }
    }

    /// <summary>
    /// This will reload the game back to the dungeon
    /// </summary>
    public static void ReloadGame()
    {
        // The loading flag is set first so Update stops before teardown. It stays set until
        // PostLevelLoad or a fresh CreateInstance clears it, and because this instance is
        // destroyed, the next CreateInstance must find or build a new one.
        _isLoading = true;

        CleanUpMapData();

        QuestManager.currentQuestObjective = QuestManager.QuestObjective.NOTHING;
        QuestManager.previousObjective = QuestManager.QuestObjective.NOTHING;
        QuestManager.checkpointObjective_normal = QuestManager.QuestObjective.NOTHING;
        QuestManager.checkpointObjective_hard = QuestManager.QuestObjective.NOTHING;
        QuestManager.checkpointObjective_veryHard = QuestManager.QuestObjective.NOTHING;
        MiniQuestManager.ClearInitialization();
        LootManager.canPickupLoot = true;
        ClearEvents();
        AudioManager.GetInstance().ClearAudioPool();
        ResourceManager.ClearAllResources();

		// Destroy Player before InterfaceManager
		Destroy (ActorManager.Player.gameObject);
        Destroy(_instance.gameObject);
        LevelLoader.LoadLevel(Constants.TOWN_SCENE, true, 0.0f);
    }
    /// <summary>
    /// Same teardown as ReloadGame, except that it first saves with (true, true), resets the
    /// difficulty, and loads the main menu scene, where OnLevelWasLoaded skips InitializeAll.
    /// </summary>
    public static void QuitToMainMenu()
    {
        _isLoading = true;
        SaveData.Save(true, true);
        CleanUpMapData();

        QuestManager.currentQuestObjective = QuestManager.QuestObjective.NOTHING;
        QuestManager.previousObjective = QuestManager.QuestObjective.NOTHING;
        QuestManager.checkpointObjective_normal = QuestManager.QuestObjective.NOTHING;
        QuestManager.checkpointObjective_hard = QuestManager.QuestObjective.NOTHING;
        QuestManager.checkpointObjective_veryHard = QuestManager.QuestObjective.NOTHING;
        MiniQuestManager.ClearInitialization();
        // The reset comes after CleanUpMapData because ReportZoneAnalytics puts the current
        // difficulty at the start of each event name.
        Constants.gameDifficulty = Constants.Difficulty.NORMAL;
        LootManager.canPickupLoot = true;
        ClearEvents();
        AudioManager.GetInstance().ClearAudioPool();
        ResourceManager.ClearAllResources();

		// Destroy Player before InterfaceManager
		Destroy (ActorManager.Player.gameObject);
        Destroy(_instance.gameObject);
		LevelLoader.LoadLevel(Constants.MAIN_MENU_SCENE, true, 0.0f);
    }

    /// <summary>
    /// Each zone singleton that exists is reported and then discarded. Jungle's 3 to 6 gives four
    /// containers whose events are numbered 1 to 4, because the event name uses i - 2.
    /// </summary>
    private static void CleanUpMapData()
    {
        if (JungleMapData.Instance)
        {
            ReportZoneAnalytics(JungleMapData.Instance, "jungle", 3, 6);
            JungleMapData.Instance.DiscardAllData();
        }

        if (DesertMapData.Instance)
        {
            ReportZoneAnalytics(DesertMapData.Instance, "desert", 7, 10);
            DesertMapData.Instance.DiscardAllData();
        }

        if (CaveMapData.Instance)
        {
            ReportZoneAnalytics(CaveMapData.Instance, "cave", 11, 14);
            CaveMapData.Instance.DiscardAllData();
        }

        if (DimensionalRiftData.Instance)
        {
            ReportZoneAnalytics(DimensionalRiftData.Instance, "dimensionalRift", 15, 15);
            DimensionalRiftData.Instance.DiscardAllData();
        }

        if (ArcticMapData.Instance)
        {
            ReportZoneAnalytics(ArcticMapData.Instance, "arctic", Constants.ARCTIC_01, Constants.ARCTIC_04);
            ArcticMapData.Instance.DiscardAllData();
        }
    }

    /// <summary>
    /// Does nothing for a missing or destroyed instance, and skips null containers. The bounds are
    /// inclusive. Each container sends two events, one with ten keys and one with seven; the shared
    /// dictionary is cleared between them because Dictionary.Add throws on a duplicate key. For
    /// NORMAL difficulty, jungle and i = 3, the names are NORMAL_jungle_1data and
    /// NORMAL_jungle_1data_continued.
    /// </summary>
    private static void ReportZoneAnalytics(BaseMapData dataInstance, string zoneName, int firstZone, int lastZone)
    {
        if (dataInstance)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            for (int i = firstZone; i < lastZone + 1; ++i)
            {
                BaseMapData.MapDataContainer container = dataInstance.GetMapDataContainer(i);
                if (container != null)
                {
                    data.Add("deaths", container.deaths.ToString());
                    data.Add("kills", container.normalKills.ToString());
                    data.Add("elites", container.eliteKills.ToString());
                    data.Add("chests", container.chests.ToString());
                    data.Add("consumes", container.consumes.ToString());
                    data.Add("commonDrops", container.commonDrops.ToString());
                    data.Add("magicDrops", container.magicDrops.ToString());
                    data.Add("rareDrops", container.rareDrops.ToString());
                    data.Add("epicDrops", container.epicDrops.ToString());
                    data.Add("LegendaryDrops", container.LegendaryDrops.ToString());
                    FlurryAndroid.logEvent(Constants.gameDifficulty.ToString() + "_" + zoneName + "_" + (i - 2) + "data", data);
                    data.Clear();

                    data.Add("mapOpens", container.mapOpens.ToString());
                    data.Add("levelUps", container.levelUps.ToString());
                    data.Add("goldDropped", container.goldDropped.ToString());
                    data.Add("breakablesBroken", container.breakablesBroken.ToString());
                    data.Add("potionsUsed", container.potionsUsed.ToString());
                    data.Add("beginningLevel", container.beginningLevel.ToString());
                    data.Add("endingLevel", container.endingLevel.ToString());
                    FlurryAndroid.logEvent(Constants.gameDifficulty.ToString() + "_" + zoneName + "_" + (i - 2) + "data_continued", data);
                    data.Clear();
                }
            }
        }
    }

    /// <summary>
    /// Marks the manager as loading, saves unless this is an arena map, and records the player's
    /// highest level reached in the current zone container. A beginningLevel of 0 means the
    /// container has not been entered yet, so endingLevel is set outright instead of taking the
    /// maximum. The container also stores the level's drops, enemies and chests while the scene
    /// still holds them, for PostLevelLoad's InjectData to put back on return.
    /// </summary>
    public static void PreLevelLoad()
    {
        _isLoading = true;

        // Read before the load replaces the scene; OnLevelWasLoaded uses it to find the zone that
        // was left.
        _previousLevelID = Application.loadedLevel;

        if (!Constants.IsArenaMap())
        {
            SaveData.Save(true, true);
        }

        if (ActorManager.Player)
        {
            ActorManager.Player.PreLoadLevel();
        }

        AudioManager.GetInstance().ClearAudioPool();
        // One last status-effect tick with this frame's delta is applied before the affected
        // actors are cleared.
        StatusEffectManager.GetInstance().Tick(Time.deltaTime);
        StatusEffectManager.GetInstance().ClearAllAffectedActors();

        // Only the first matching zone is updated, and its singleton is created on demand;
        // ActorManager.Player is read without a check in every branch.
        if (Constants.IsJungleMap())
        {
            if (!JungleMapData.Instance)
            {
                JungleMapData.CreateInstance();
            }

            if (JungleMapData.Instance.GetCurrentLevelContainer().beginningLevel == 0)
            {
                JungleMapData.Instance.GetCurrentLevelContainer().endingLevel = ActorManager.Player.Stats.CurrentLevel;
            }
            else
            {                
                // For example, a stored 12 with the player at 10 keeps 12, while the player at 14
                // raises it to 14.
                JungleMapData.Instance.GetCurrentLevelContainer().endingLevel = Mathf.Max(ActorManager.Player.Stats.CurrentLevel, JungleMapData.Instance.GetCurrentLevelContainer().endingLevel);
            }
            JungleMapData.Instance.CollectData();
        }
        else if (Constants.IsDesertMap())
        {
            if (!DesertMapData.Instance)
            {
                DesertMapData.CreateInstance();
            }

            if (DesertMapData.Instance.GetCurrentLevelContainer().beginningLevel == 0)
            {
                DesertMapData.Instance.GetCurrentLevelContainer().endingLevel = ActorManager.Player.Stats.CurrentLevel;
            }
            else
            {
                DesertMapData.Instance.GetCurrentLevelContainer().endingLevel = Mathf.Max(ActorManager.Player.Stats.CurrentLevel, DesertMapData.Instance.GetCurrentLevelContainer().endingLevel);
            }
            DesertMapData.Instance.CollectData();
        }
        else if (Constants.IsCaveMap())
        {
            if (!CaveMapData.Instance)
            {
                CaveMapData.CreateInstance();
            }

            if (CaveMapData.Instance.GetCurrentLevelContainer().beginningLevel == 0)
            {
                CaveMapData.Instance.GetCurrentLevelContainer().endingLevel = ActorManager.Player.Stats.CurrentLevel;
            }
            else
            {
                CaveMapData.Instance.GetCurrentLevelContainer().endingLevel = Mathf.Max(ActorManager.Player.Stats.CurrentLevel, CaveMapData.Instance.GetCurrentLevelContainer().endingLevel);
            }
            CaveMapData.Instance.CollectData();
        }
        else if (Constants.IsDimensionalRiftMap())
        {
            if (!DimensionalRiftData.Instance)
            {
                DimensionalRiftData.CreateInstance();
            }

            if (DimensionalRiftData.Instance.GetCurrentLevelContainer().beginningLevel == 0)
            {
                DimensionalRiftData.Instance.GetCurrentLevelContainer().endingLevel = ActorManager.Player.Stats.CurrentLevel;
            }
            else
            {
                DimensionalRiftData.Instance.GetCurrentLevelContainer().endingLevel = Mathf.Max(ActorManager.Player.Stats.CurrentLevel, DimensionalRiftData.Instance.GetCurrentLevelContainer().endingLevel);
            }
            DimensionalRiftData.Instance.CollectData();
        }
        else if (Constants.IsArcticMap())
        {
            if (!ArcticMapData.Instance)
            {
                ArcticMapData.CreateInstance();
            }

            if (ArcticMapData.Instance.GetCurrentLevelContainer().beginningLevel == 0)
            {
                ArcticMapData.Instance.GetCurrentLevelContainer().endingLevel = ActorManager.Player.Stats.CurrentLevel;
            }
            else
            {
                ArcticMapData.Instance.GetCurrentLevelContainer().endingLevel = Mathf.Max(ActorManager.Player.Stats.CurrentLevel, ArcticMapData.Instance.GetCurrentLevelContainer().endingLevel);
            }
            ArcticMapData.Instance.CollectData();
        }

        if (InterfaceManager.GetInstance() != null)
        {
            InterfaceManager.GetInstance().PreLoadLevel();
        }
        ParticleManager.GetInstance().PreLevelLoad();

        // Resources are cleared last, after the interface and particles have run their own
        // pre-load steps.
        ResourceManager.ClearAllResources();
    }

    /// <summary>
    /// Clears the loading flag first, then restores stored data into the current zone, or creates
    /// its singleton when none exists and there is nothing to restore. beginningLevel keeps the
    /// lowest level at which the player entered: first entry at 8 stores 8, and returning at 11
    /// gives min(11, 8) = 8.
    /// </summary>
    public static void PostLevelLoad()
    {
        _isLoading = false;
        
        if (Constants.IsJungleMap())
        {
            if (JungleMapData.Instance)
            {
                JungleMapData.Instance.InjectData();
            }
            else
            {
                JungleMapData.CreateInstance();
            }

            if (JungleMapData.Instance.GetCurrentLevelContainer().beginningLevel == 0)
            {
                JungleMapData.Instance.GetCurrentLevelContainer().beginningLevel = ActorManager.Player.Stats.CurrentLevel;
            }
            else
            {
                JungleMapData.Instance.GetCurrentLevelContainer().beginningLevel = Mathf.Min(ActorManager.Player.Stats.CurrentLevel, JungleMapData.Instance.GetCurrentLevelContainer().beginningLevel);
            }
        }
        else if (Constants.IsDesertMap())
        {
            if (DesertMapData.Instance)
            {
                DesertMapData.Instance.InjectData();
            }
            else
            {
                DesertMapData.CreateInstance();
            }

            if (DesertMapData.Instance.GetCurrentLevelContainer().beginningLevel == 0)
            {
                DesertMapData.Instance.GetCurrentLevelContainer().beginningLevel = ActorManager.Player.Stats.CurrentLevel;
            }
            else
            {
                DesertMapData.Instance.GetCurrentLevelContainer().beginningLevel = Mathf.Min(ActorManager.Player.Stats.CurrentLevel, DesertMapData.Instance.GetCurrentLevelContainer().beginningLevel);
            }
        }
        else if (Constants.IsCaveMap())
        {
            if (CaveMapData.Instance)
            {
                CaveMapData.Instance.InjectData();
            }
            else
            {
                CaveMapData.CreateInstance();
            }

            if (CaveMapData.Instance.GetCurrentLevelContainer().beginningLevel == 0)
            {
                CaveMapData.Instance.GetCurrentLevelContainer().beginningLevel = ActorManager.Player.Stats.CurrentLevel;
            }
            else
            {
                CaveMapData.Instance.GetCurrentLevelContainer().beginningLevel = Mathf.Min(ActorManager.Player.Stats.CurrentLevel, CaveMapData.Instance.GetCurrentLevelContainer().beginningLevel);
            }
        }
        else if (Constants.IsDimensionalRiftMap())
        {
            if (DimensionalRiftData.Instance)
            {
                DimensionalRiftData.Instance.InjectData();
            }
            else
            {
                DimensionalRiftData.CreateInstance();
            }

            if (DimensionalRiftData.Instance.GetCurrentLevelContainer().beginningLevel == 0)
            {
                DimensionalRiftData.Instance.GetCurrentLevelContainer().beginningLevel = ActorManager.Player.Stats.CurrentLevel;
            }
            else
            {
                DimensionalRiftData.Instance.GetCurrentLevelContainer().beginningLevel = Mathf.Min(ActorManager.Player.Stats.CurrentLevel, DimensionalRiftData.Instance.GetCurrentLevelContainer().beginningLevel);
            }
        }
        else if (Constants.IsArcticMap())
        {
            if (ArcticMapData.Instance)
            {
                ArcticMapData.Instance.InjectData();
            }
            else
            {
                ArcticMapData.CreateInstance();
            }

            if (ArcticMapData.Instance.GetCurrentLevelContainer().beginningLevel == 0)
            {
                ArcticMapData.Instance.GetCurrentLevelContainer().beginningLevel = ActorManager.Player.Stats.CurrentLevel;
            }
            else
            {
                ArcticMapData.Instance.GetCurrentLevelContainer().beginningLevel = Mathf.Min(ActorManager.Player.Stats.CurrentLevel, ArcticMapData.Instance.GetCurrentLevelContainer().beginningLevel);
            }
        }

        if (ActorManager.Player)
        {
            ActorManager.Player.PostLoadLevel();
        }

        // Subscribers run after the player's PostLoadLevel has run, and only if at least one
        // handler is registered.
        if (postLevelLoaded != null)
        {
            postLevelLoaded();
        }

        // The save alert is skipped in the PVP arena, while a cut scene is active, and when the
        // interface or its alert is missing.
        if (Application.loadedLevel != Constants.PVP_ARENA && InterfaceManager.GetInstance() != null && InterfaceManager.GetInstance().saveAlert != null && !CutSceneManager.HasActiveCutScene)
        {
            InterfaceManager.GetInstance().saveAlert.ShowAlert(Localization.instance.Get("gameSavedLabel"));
        }
    }

   

    /// <summary>
    /// Unity callback for each finished scene load; main menu and loading scenes are skipped. Boss
    /// items are discarded for the zone in _previousLevelID, which may differ from the scene just
    /// loaded.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        if (!Constants.IsMainMenuScene(level) && !Constants.IsLoadingScene(level))
        {
            if (_clearItemDataOnLevelLoad)
            {
                _clearItemDataOnLevelLoad = false;

                if (Constants.IsJungleMap(_previousLevelID) && JungleMapData.Instance)
                {
                    JungleMapData.Instance.DiscardBossLevelItems();
                }
                if (Constants.IsDesertMap(_previousLevelID) && DesertMapData.Instance)
                {
                    DesertMapData.Instance.DiscardBossLevelItems();
                }
                if (Constants.IsCaveMap(_previousLevelID) && CaveMapData.Instance)
                {
                    CaveMapData.Instance.DiscardBossLevelItems();
                }
                if (Constants.IsDimensionalRiftMap(_previousLevelID) && DimensionalRiftData.Instance)
                {
                    DimensionalRiftData.Instance.DiscardBossLevelItems();
                }
                if (Constants.IsArcticMap(_previousLevelID) && ArcticMapData.Instance)
                {
                    ArcticMapData.Instance.DiscardBossLevelItems();
                }
            }

            InitializeAll();
        }
    }

    /// <summary>
    /// Call this function to completley clear events from all scripts
    /// Usually call when changind scenes - this needs to be called to release all memory that may be in event lists
    /// </summary>
    public static void ClearEvents()
    {
        // Assigning null drops all handlers at once; only this event and QuestManager's events are
        // cleared here.
        postLevelLoaded = null;
        QuestManager.ClearEvents();
    }

    #region QUALITY

    /// <summary>
    /// Always takes the Android path, whatever the platform.
    /// </summary>
    public static void DetectQuality()
    {
        DetectQuality_Android();
    }

    static void DetectQuality_Android()
    {
        // The frame rate cap, shadows off and quality level 0 apply to every device before the
        // memory test picks the rest.
        Application.targetFrameRate = 60;
        Constants.ENABLE_SHADOWS = false;
        QualitySettings.SetQualityLevel(0);

        // systemMemorySize is in MB
        if (SystemInfo.systemMemorySize >= 512)
        {
            // The threshold is 512 MB: 1024 MB gives HighRez with breakable physics, and 256 MB
            // gives LowRez without it.
            _quality = QualityLevel.HighRez;
            Constants.USE_BREAKABLE_PHYSICS = true;
        }
        else
        {
            _quality = QualityLevel.LowRez;
            Constants.USE_BREAKABLE_PHYSICS = false;
        }

        Constants.USE_RENDER_TEXTURE = false;

        if (_quality == QualityLevel.HighRez)
        {
            // Uses whichever Camera FindObjectOfType returns, and throws if the scene has none.
            // 1920/1080 = 1.778 passes the 1.77 test and 960/640 = 1.5 does not.
            float _aspect = ((Camera)FindObjectOfType(typeof(Camera))).aspect;

            if (_aspect >= 1.77f)
            {
                // 720x1280, 1080x1920, 800x1280
                _device = DeviceType.iPhone_Retina_Wide;
            }
            else
            {
                // 640x960
                _device = DeviceType.iPhone_Retina;
            }
        }
        else
        {
            // 320x480
            _device = DeviceType.iPhone;
        }
    }

    #endregion QUALITY

    /// <summary>
    /// With shadows enabled, quality level 1 is set and actor blob shadows are hidden; otherwise
    /// level 0 is set and blob shadows are shown. FindObjectsOfType returns only active objects, so
    /// inactive actors keep their current state.
    /// </summary>
    public static void InitializeShadows()
    {
        if (Constants.ENABLE_SHADOWS)
        {
            QualitySettings.SetQualityLevel(1);

            BaseActor[] actors = (BaseActor[])FindObjectsOfType(typeof(BaseActor));
            if (actors != null)
            {
                if (actors.Length > 0)
                {
                    for (int i = 0; i < actors.Length; ++i)
                    {
                        actors[i].HideBlobShadow();
                    }
                }
            }
        }
        else
        {
            QualitySettings.SetQualityLevel(0);

            BaseActor[] actors = (BaseActor[])FindObjectsOfType(typeof(BaseActor));
            if (actors != null)
            {
                if (actors.Length > 0)
                {
                    for (int i = 0; i < actors.Length; ++i)
                    {
                        actors[i].ShowBlobShadow();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Initializes every active FoliageParent in the loaded scene; InitializeAll calls this after
    /// shadows and before ActorManager.PostInitialize.
    /// </summary>
    public static void InitializeFoliage()
    {
        FoliageParent[] foliage = (FoliageParent[])FindObjectsOfType(typeof(FoliageParent));
        if (foliage != null)
        {
            if (foliage.Length > 0)
            {
                for (int i = 0; i < foliage.Length; ++i)
                {
                    foliage[i].Initialize();
                }
            }
        }
    }

    #region DEBUG TOOLS

    /// <summary>
    /// Callback for the Escape confirmation in Update; it does not save here, leaving that to
    /// OnApplicationQuit.
    /// </summary>
    void ConfirmQuitGame()
    {        
        Application.Quit();
    }

    /// <summary>
    /// Builds one multi-line report from SystemInfo values, including the device's unique
    /// identifier, and shows it in the informative menu.
    /// </summary>
    void LogDeviceInfo()
    {
        InterfaceManager.GetInstance().ShowInformativeMenu
            (
            "DEBUG INFO:" +
            "\n\nDevice Name: " + SystemInfo.deviceName +
            "\nDevice Model: " + SystemInfo.deviceModel +
            "\nDevice Type: " + SystemInfo.deviceType +
            "\nDevice Unique ID: " + SystemInfo.deviceUniqueIdentifier +
            "\nProcessor Type: " + SystemInfo.processorType +
            "\nProcessor Count: " + SystemInfo.processorCount +
            "\nRAM: " + SystemInfo.systemMemorySize +
            "\nGraphics Device Name: " + SystemInfo.graphicsDeviceName +
            "\nGraphics Device ID: " + SystemInfo.graphicsDeviceID +
            "\nGraphics Device Vendor: " + SystemInfo.graphicsDeviceVendor +
            "\nGraphics Device Vendor ID: " + SystemInfo.graphicsDeviceVendorID +
            "\nGraphics Device Version: " + SystemInfo.graphicsDeviceVersion +
            "\nVRAM: " + SystemInfo.graphicsMemorySize +
            "\nGraphics Pixel FillRate: " + SystemInfo.graphicsPixelFillrate +
            "\nGraphics Shader Level: " + SystemInfo.graphicsShaderLevel +
            "\nMax Texture Size: " + SystemInfo.maxTextureSize
            );
    }

    #endregion DEBUG TOOLS
}
