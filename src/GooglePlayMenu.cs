/*
 * Drives the Google Play panel: on open it shows either a sign-in screen or a main screen with the
 * player's name and a cloud-saving toggle, chosen from GooglePlayManager.isSignedIn. The open and
 * close animations are advanced by hand in Update from a time counter, and closing waits in a
 * coroutine for the close clip before calling BaseClose. Sign-in races GooglePlayManager's
 * callback against a timeout coroutine, and _waitingForSignInResponse decides which of the two is
 * handled. Enabling cloud saving runs a cloud load whose result sets SaveData.useCloudData to
 * choose the local or cloud save, and the game reloads when the cloud save wins.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AI;

public class GooglePlayMenu : BaseMenu
{
    public GameObject signInScreenParent;
    public GameObject mainScreenParent;

    public UILabel userLabel;

    public UISprite cloudColorSprite;
    public UILabel cloudLabel;
    public UIButtonColor cloudButtonColor;

    private Animation _animation;

    /// <summary>
    /// Seconds elapsed in the clip named by _currentAnim; Update turns this into the clip's
    /// normalizedTime each frame.
    /// </summary>
    private float _currentAnimTime;
    private string _currentAnim;

    /// <summary>
    /// True only between SignIn and the first of its callback or timeout; whichever arrives second
    /// sees false and is ignored.
    /// </summary>
    private bool _waitingForSignInResponse;
    private ManagedCoroutine _signInTimeoutRoutine;

    public override bool showOverOtherMenus
    {
        get { return true; }
    }

    /// <summary>
    /// Both clips get speed 0 so Unity never advances them itself; Update sets their position
    /// instead, which lets them play while Time.timeScale is near zero. ClampForever holds the last
    /// frame rather than rewinding when a clip ends.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();

        _animation = GetComponentInChildren<Animation>();

        _animation["Open"].wrapMode = WrapMode.ClampForever;
        _animation["Open"].speed = 0f;

        _animation["Close"].wrapMode = WrapMode.ClampForever;
        _animation["Close"].speed = 0f;
    }

    void InitializeScreen()
    {
        // Called on every open and after each sign-in or sign-out, so the visible screen follows
        // the current sign-in state rather than whatever was shown last time.
        if(GooglePlayManager.isSignedIn)
        {
            signInScreenParent.SetActive(false);
            mainScreenParent.SetActive(true);

            userLabel.text = GooglePlayManager.username;

            InitializeCloudButton();
        }
        else
        {
            signInScreenParent.SetActive(true);
            mainScreenParent.SetActive(false);
        }
    }

    /// <summary>
    /// Mirrors Constants.UPLOAD_SAVE_TO_CLOUD in the label, sprite and button colours: green when
    /// enabled, red when disabled. Hover is set equal to the default colour so the tint does not
    /// change under the pointer.
    /// </summary>
    void InitializeCloudButton()
    {
        if(Constants.UPLOAD_SAVE_TO_CLOUD)
        {
            cloudLabel.text = "Cloud Saving Enabled";

            cloudColorSprite.color = new Color(0f, 158f/255f, 0f);

            cloudButtonColor.defaultColor = new Color(0f, 158f / 255f, 0f);
            cloudButtonColor.hover = new Color(0f, 158f / 255f, 0f);
        }
        else
        {
            cloudLabel.text = "Cloud Saving Disabled";

            cloudColorSprite.color = new Color(220f/255f, 75f/255f, 57f/255f);

            cloudButtonColor.defaultColor = new Color(220f/255f, 75f/255f, 57f/255f);
            cloudButtonColor.hover = new Color(220f/255f, 75f/255f, 57f/255f);
        }
    }

    /// <summary>
    /// Rewinds both the counter and the Open clip so every opening starts from its first frame,
    /// then picks the screen before base.Open runs.
    /// </summary>
    public override void Open()
    {
        _currentAnimTime = 0f;
        _currentAnim = "Open";

        _animation[_currentAnim].normalizedTime = 0f;
        _animation.Play(_currentAnim);

		InitializeScreen();

        base.Open();
    }

    public override void Close()
    {
        // The Open clip stays clamped on its last frame until it is stopped here, so only Close
        // plays from this point on.
        _animation.Stop("Open");

        _currentAnimTime = 0f;
        _currentAnim = "Close";

		_animation[_currentAnim].normalizedTime = 0f;
        _animation.Play(_currentAnim);

		// base.Close is not called here; BaseClose runs from CloseRoutine once the Close clip has
		// played to its end.
		ManagedCoroutine.Create(CloseRoutine());
    }

    IEnumerator CloseRoutine()
    {
        // Polled once per frame; the clip's time only advances because Update writes
        // normalizedTime from _currentAnimTime.
        while (_animation["Close"].time < _animation["Close"].length)
        {
            yield return null;
        }

        _animation.Stop("Close");

        BaseClose();
    }

    public void Update()
    {
        // Animation is frozen while the menu is closed, and outside the main menu scene also while
        // GameManager reports busy.
        if((!Constants.IsMainMenuScene() && GameManager.IsBusy) || !isOpen)
            return;

        // With the time scale near zero Time.deltaTime is near zero too, so real elapsed time from
        // GameManager is used, or Time.fixedDeltaTime when no GameManager exists. Example: with
        // realTimeDelta about 0.0167, a 0.5 second clip reaches its end after about 30 frames.
        if (Time.timeScale < 0.001f)
        {
            float tempDelta = GameManager.hasInstance ?
                GameManager.GetInstance().realTimeDelta :
                Time.fixedDeltaTime;

            _currentAnimTime += tempDelta;

            _animation[_currentAnim].normalizedTime = FuzzyLogic.IsItMax(_currentAnimTime, 0f, _animation[_currentAnim].length, true);
        }
        else
        {
            // Same mapping as the paused branch; only the source of the elapsed time differs.
            _currentAnimTime += Time.deltaTime;

            _animation[_currentAnim].normalizedTime = FuzzyLogic.IsItMax(_currentAnimTime, 0f, _animation[_currentAnim].length, true);
        }
    }

    /// <summary>
    /// Popping is gated by canCloseMenu; when it is false the request is ignored.
    /// </summary>
    void CloseMenu()
    {
        if(canCloseMenu)
        {
            InterfaceManager.GetInstance().PopMenu();
        }
    }

    /// <summary>
    /// The flag and the timeout routine are set up before GooglePlayManager.SignIn is called, so
    /// even a callback that arrives immediately finds the routine to kill and the flag set.
    /// </summary>
    void SignIn()
    {
		InterfaceManager.GetInstance().ShowLoadingPanel();

        _waitingForSignInResponse = true;
        _signInTimeoutRoutine = ManagedCoroutine.Create(SignInTimeoutRoutine());
        // OnSignInRoutineFinished learns whether the timer was killed by a response or ran out on
        // its own.
        _signInTimeoutRoutine.onFinished += OnSignInRoutineFinished;

        GooglePlayManager.SignIn(OnSignIn);
    }

    void OnSignIn(bool success)
    {
        // A late answer after the timeout, or a second answer, returns here without touching the
        // UI.
        if(!_waitingForSignInResponse)
        {
            return;
        }

		InterfaceManager.GetInstance().HideLoadingPanel();

        _waitingForSignInResponse = false;

        // Null once the timeout routine has already finished, so only a still-running timer is
        // killed.
        if (_signInTimeoutRoutine != null)
        {
            _signInTimeoutRoutine.Kill();
        }

        if (success)
        {
            InitializeScreen();
        }
        else
        {
            // The Try Again button calls SignIn again, which restarts the timeout; Cancel passes
            // null, so nothing runs.
            InterfaceManager.GetInstance().ShowConfirmationMenu
            (
                "An error occurred while attempting to sign in to Google+",
                SignIn,
                null,
                "Try Again",
                "Cancel"
            );
        }
    }

    void SignOut()
    {
		GooglePlayManager.SignOut();

        // The screen is rebuilt straight after signing out so it reflects the new sign-in state.
        InitializeScreen();
    }

	void Achievements()
    {
        GooglePlayManager.ShowAchievementsUI();
	}

	/// <summary>
	/// Enable sets the flag and starts a sync; Disable only clears the flag and refreshes the
	/// button.
	/// </summary>
	void CloudSaving()
    {
        InterfaceManager.GetInstance().ShowConfirmationMenu(
            "Do you want to enable cloud saving on this device?",
            ConfirmSaveToCloud,
            CancelSaveToCloud,
            "Enable",
            "Disable"
        );
    }

    void ConfirmSaveToCloud()
    {
        Constants.UPLOAD_SAVE_TO_CLOUD = true;

        InitializeCloudButton();
        // The button is refreshed before CloudSync so it already shows the enabled state while the
        // load runs.
        CloudSync();
    }

    void CancelSaveToCloud()
    {
        Constants.UPLOAD_SAVE_TO_CLOUD = false;

        InitializeCloudButton();
    }

    public void CloudSync()
    {
        // Previously loaded save info is cleared before the cloud load, whose outcome is handled
        // in OnFinishedCloudLoading.
        SaveData.ClearAllLoadedInfo();

        InterfaceManager.GetInstance().ShowLoadingPanel();

        SaveData.LoadFromCloud(OnFinishedCloudLoading);
    }

    /// <summary>
    /// Counts GOOGLE_PLAY_TIMEOUT seconds of real frame time, falling back to Time.deltaTime when
    /// no GameManager exists; the routine yields no result, only its ending matters.
    /// </summary>
    private static IEnumerator SignInTimeoutRoutine()
    {
        float time = 0f;

        while(time < Constants.GOOGLE_PLAY_TIMEOUT)
        {
            time += GameManager.hasInstance ? GameManager.GetInstance().realTimeDelta : Time.deltaTime;

            yield return null;
        }
    }

    /// <summary>
    /// killed true means OnSignIn already handled a response and stopped the timer; false means
    /// time ran out, which is reported as a failed sign-in.
    /// </summary>
    private void OnSignInRoutineFinished(bool killed)
    {
        _signInTimeoutRoutine = null;

        if(!killed)
        {
            OnSignIn(false);
        }
    }

    /// <summary>
    /// Decision order: no valid cloud data keeps local data; cloud data but no local file takes the
    /// cloud save; an invalid local file is reloaded once and, if still invalid, the cloud save
    /// wins; otherwise the two are compared. Only outcomes that leave useCloudData true lead to a
    /// reload through FinishedCloudSyncing.
    /// </summary>
    void OnFinishedCloudLoading(bool success)
    {
        InterfaceManager.GetInstance().HideLoadingPanel();

        if(success)
        {
            //if there's no cloud data, use local data
            if(!SaveData.cloudDataIsValid)
            {
                SaveData.useCloudData = false;

                InterfaceManager.GetInstance().ShowInformativeMenu("No cloud data has been saved on this account!");
            }
            //if there is cloud data, but no local save file, initialize local data to cloud data
            else if(!SaveData.localSaveFileExists)
            {
                SaveData.useCloudData = true;

                InterfaceManager.GetInstance().ShowInformativeMenu
                (
                    "Successfully synced with cloud save!",
                    FinishedCloudSyncing
                );
            }
            //if local file and cloud data exists, but local data is invalid, attempt to validate local data
            else if(!SaveData.localDataIsValid)
            {
                SaveData.LoadFromLocal();

                //if local data IS valid on the second try, compare saves; otherwise, use cloud data
                if(!SaveData.localDataIsValid)
                {
                    SaveData.useCloudData = true;

                    InterfaceManager.GetInstance().ShowInformativeMenu
                    (
                        "Successfully synced with cloud save!",
                        FinishedCloudSyncing
                    );
                }
                else
                {
                    CompareLocalAndCloudSaves();
                }
            }
            //if local and cloud data are both valid, compare saves
            else
            {
                CompareLocalAndCloudSaves();
            }
        }
        else
        {
            // A failed load keeps local data; Try Again reruns CloudSync and Cancel turns cloud
            // saving off.
            SaveData.useCloudData = false;
            InterfaceManager.GetInstance().ShowConfirmationMenu
            (
                "Error occurred while syncing with cloud data!",
                CloudSync,
                CancelCloudSync,
                "Try Again",
                "Cancel"
            );
        }
    }

    /// <summary>
    /// A save from another device, or one with an unparsable timestamp, goes straight to the sync
    /// conflict menu. For the same device the newer timestamp wins, except that a newer local save
    /// with a lower level than the cloud save also leaves the choice to the player.
    /// </summary>
    void CompareLocalAndCloudSaves()
    {
        if(SaveData.uniqueDeviceID == SaveData.cloudDeviceID)
        {
            System.DateTime localSaveTime;
            if(System.DateTime.TryParse(SaveData.localDataTimestamp, out localSaveTime))
            {
                System.DateTime cloudSaveTime;
                if(System.DateTime.TryParse(SaveData.cloudDataTimestamp, out cloudSaveTime))
                {
                    int comparison = System.DateTime.Compare(localSaveTime, cloudSaveTime);

                    //local is older than cloud
                    if(comparison < 0)
                    {
                        SaveData.useCloudData = true;

                        InterfaceManager.GetInstance().ShowInformativeMenu
                        (
                            "Successfully synced with cloud save!",
                            FinishedCloudSyncing
                        );
                    }
                    //local is newer than cloud
                    else if(comparison > 0)
                    {
                        // useCloudData is switched between the two reads so statsData.level is
                        // read once under each setting; a missing statsData counts as level -1.
                        // Example: local level 12 and cloud level 15 give 12 < 15, so the conflict
                        // menu opens with useCloudData still true.
                        SaveData.useCloudData = false;
                        int localLevel = SaveData.statsData != null ? SaveData.statsData.level : -1;
                        SaveData.useCloudData = true;
                        int cloudLevel = SaveData.statsData != null ? SaveData.statsData.level : -1;

                        // Equal levels keep the newer local save.
                        if(localLevel >= cloudLevel)
                        {
                            SaveData.useCloudData = false;

                            InterfaceManager.GetInstance().ShowInformativeMenu
                            (
                                "Successfully synced with cloud save!",
                                FinishedCloudSyncing
                            );
                        }
                        else
                        {
                            InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.SyncConflict, null, OnSyncConflictMenuClosed);
                        }
                    }
                    //local equals cloud (shouldn't happen, but whatever)
                    else
                    {
                        // An identical timestamp keeps local data, so no reload follows.
                        SaveData.useCloudData = false;

                        InterfaceManager.GetInstance().ShowInformativeMenu
                        (
                            "Successfully synced with cloud save!",
                            FinishedCloudSyncing
                        );
                    }
                }
                else
                {
                    InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.SyncConflict, null, OnSyncConflictMenuClosed);
                }
            }
            else
            {
                InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.SyncConflict, null, OnSyncConflictMenuClosed);
            }
        }
        else
        {
            InterfaceManager.GetInstance().PushMenu(InterfaceManager.MenuType.SyncConflict, null, OnSyncConflictMenuClosed);
        }
    }

    void CancelCloudSync()
    {
        Constants.UPLOAD_SAVE_TO_CLOUD = false;

        InitializeCloudButton();
    }

    /// <summary>
    /// Whatever the conflict menu left in useCloudData decides, in FinishedCloudSyncing, whether
    /// the game reloads.
    /// </summary>
    void OnSyncConflictMenuClosed()
    {
        InterfaceManager.GetInstance().ShowInformativeMenu
        (
            "Successfully synced with cloud save!",
            FinishedCloudSyncing
        );
    }

    void FinishedCloudSyncing()
    {
        // Reloads only when the cloud save was chosen; when local data is kept nothing further
        // happens.
        if(SaveData.useCloudData)
        {
            GameManager.ReloadGame();
        }
    }
}
