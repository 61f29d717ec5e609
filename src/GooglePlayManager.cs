using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GooglePlayManager : OnStateLoadedListener  {
	
	private const int CLOUD_SAVE_SLOT = 0;

	/// <summary>
	/// Placeholder ids, like the boss ids the boss classes pass, for beating the game on each difficulty.
	/// </summary>
	public const string ACHIEVEMENT_DIFFICULTY_BEAT_NORMAL = "ACHIEVEMENT_ID_DIFFICULTY_BEAT_NORMAL";
	public const string ACHIEVEMENT_DIFFICULTY_BEAT_HARD = "ACHIEVEMENT_ID_DIFFICULTY_BEAT_HARD";
	public const string ACHIEVEMENT_DIFFICULTY_BEAT_VERY_HARD = "ACHIEVEMENT_ID_DIFFICULTY_BEAT_VERY_HARD";

	private static GooglePlayManager _instance;


	/// <summary>
	/// Returns whether or not a user is currently signed in.
	/// </summary>
	/// <value><c>true</c> currently signed in; otherwise, <c>false</c>.</value>
	public static bool isSignedIn {
		get {
			try {
				return PlayGamesPlatform.Instance.IsAuthenticated();
			} catch {
				return false;
			}
		}
	}

	/// <summary>
	/// Returns the username, or empty string if not signed in.
	/// </summary>
	/// <value>The username.</value>
	public static string username {
		get {
			return isSignedIn ? PlayGamesPlatform.Instance.GetUserDisplayName() : string.Empty;
		}
	}



	/// <summary>
	/// Activates the tools necessary for a platform.
	/// </summary>
	public static void Initialize() {
		if (_instance == null) {
			_instance = new GooglePlayManager();
			PlayGamesPlatform.Activate();
		}
	}


	/// <summary>
	/// Clean up.
	/// </summary>
	public static void CleanUp() {
		if (_instance != null) {
			_instance = null;
		}
	}


	/// <summary>
	/// Sign in to the platform.
	/// </summary>
	public static void SignIn(Action<bool> onSuccessOrFailure) {
		if (!isSignedIn) {
			PlayGamesPlatform.Instance.Authenticate(Social.localUser, onSuccessOrFailure);
		}
	}

	/// <summary>
	/// Sign out of the platform.
	/// </summary>
	public static void SignOut() {
		if (isSignedIn) {
			PlayGamesPlatform.Instance.SignOut();
		}
	}

	/// <summary>
	/// Save cloud data
	/// </summary>
	public static void SaveCloudData(DataPack_CloudSave cloudPack) {
		if (isSignedIn) {
			MemoryStream stream = null;
			BinaryFormatter formatter = null;
			
			byte[] data = null;
			try {
				stream = new MemoryStream();
				formatter = new BinaryFormatter();
				formatter.Serialize(stream, cloudPack);

				data = stream.GetBuffer();
				
				stream.Close();
				stream.Dispose();
				stream = null;
				formatter = null;
			} catch {
				data = null;
			}
			
			if (data != null) {
				PlayGamesPlatform.Instance.UpdateState(CLOUD_SAVE_SLOT, data, _instance);
			}
		}
	}

	/// <summary>
	/// Load cloud data
	/// </summary>
	public static void LoadCloudData() {
		if (isSignedIn) {
			PlayGamesPlatform.Instance.LoadState(CLOUD_SAVE_SLOT, _instance);
		}
	}

	/// <summary>
	/// Callback from OnStateLoaded
	/// </summary>
	public void OnStateLoaded(bool success, int slot, byte[] data) {
		if (slot == CLOUD_SAVE_SLOT && SaveData.waitingForCloudResponse) {
			if (success) {
				SaveData.OnLoadCloudDataSuccess(data);
			} else {
				SaveData.OnLoadCloudDataFailure();
			}
		}
	}

	/// <summary>
	/// Called when there is a conflict in save file data
	/// </summary>
	public byte[] OnStateConflict(int slot, byte[] localData, byte[] serverData) {
		return serverData;
	}

	/// <summary>
	/// Called when the state has been saved.
	/// </summary>
	public void OnStateSaved(bool success, int slot) { }

	/// <summary>
	/// Show the achievement UI.
	/// </summary>
	public static void ShowAchievementsUI() {
		if (isSignedIn) {
			PlayGamesPlatform.Instance.ShowAchievementsUI();
		}
	}
	
	/// <summary>
	/// Reveals the achievement.
	/// </summary>
	/// <param name="achievementId">Achievement identifier.</param>
	public static void RevealAchievement(string achievementId) {
		if (isSignedIn) {
			PlayGamesPlatform.Instance.ReportProgress(achievementId, 0.0f, RevealAchievementSuccessOrFailure);
		}
	}

	/// <summary>
	/// Unlocks the achievement.
	/// </summary>
	/// <param name="achievementId">Achievement identifier.</param>
	public static void UnlockAchievement(string achievementId) {
		if (isSignedIn) {
			PlayGamesPlatform.Instance.ReportProgress(achievementId, 100.0f, UnlockAchievementSuccessOrFailure);
		}
	}

	/// <summary>
	/// Increment an incremental achievement.
	/// </summary>
	/// <param name="achievementId">Achievement identifier.</param>
	/// <param name="amount">Amount.</param>
	public static void IncrementAchievement(string achievementId, int amount) {
		if (isSignedIn) {
			PlayGamesPlatform.Instance.IncrementAchievement(achievementId, amount, UnlockAchievementSuccessOrFailure);
		}
	}
	
	/// <summary>
	/// Reveal achievement callback.
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	private static void RevealAchievementSuccessOrFailure(bool success) {
		if (!success) {
			Debug.LogError("Failed To Reveal Achievement!  Did you use the correct id?");
		}
	}
	
	/// <summary>
	/// Unlock achievement callback.
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	private static void UnlockAchievementSuccessOrFailure(bool success) {
		if (!success) {
			Debug.LogError("Failed To Unlock Achievement!  Did you use the correct id and function?");
		}
	}
	
}
