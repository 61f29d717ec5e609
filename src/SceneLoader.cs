/// <summary>
/// Gates startup on the Android expansion file. Awake hides the download button, progress bar and
/// status label and starts the helper services, then Update checks every frame for Android,
/// external storage and the main OBB. Without the OBB it shows a download prompt until FetchOBB
/// starts the download; once the OBB is found it loads the main menu scene a single time.
/// </summary>
public class SceneLoader : UnityEngine.MonoBehaviour {
	public UnityEngine.GameObject downloadButtonParent;
	public UISlider progressBar;
	public UILabel statusLabel;

	public UIAnchor centerAnchor;

    public SceneLoader() {
    }

	private void Awake () {
		downloadButtonParent.SetActive(false);
		progressBar.gameObject.SetActive(false);
		statusLabel.gameObject.SetActive(false);

		MangoHelper.Init();
		MangoHelper.ShowXPromo();

		GooglePlayManager.Initialize();
	}

	private void Update () {
		if (!GooglePlayDownloader.RunningOnAndroid()) {
			SetStatusLabelText("An Android device is required to play this version of Pylon!");
			return;
		}

		string expPath = GooglePlayDownloader.GetExpansionFilePath();
		_expPath = expPath;
		if (expPath == null) {
			SetStatusLabelText("No external storage device detected! Cannot finish installing Pylon!");
			return;
		}

		string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
		_mainPath = mainPath;
		if (mainPath == null) {
			if (!_downloadStarted) {
				SetStatusLabelText("Pylon needs to download ~180MB of game content.\nIt's recommended to use a WIFI connection.");
				if (!downloadButtonParent.activeSelf) {
					downloadButtonParent.SetActive(true);
				}
			}
		} else if (!_unpackingResources) {
			// The flag is set before LoadLevel so later frames do not request the scene again.
			_unpackingResources = true;
			SetStatusLabelText ("Loading...");
			UnityEngine.Application.LoadLevel(Constants.MAIN_MENU_SCENE);
		}
	}

	private void SetStatusLabelText(string txt) {
		statusLabel.text = txt;
		if (!statusLabel.gameObject.activeSelf) {
			statusLabel.gameObject.SetActive(true);
		}
	}

	private void FetchOBB() {
		// The guard makes repeated calls start only one download.
		if (!_downloadStarted) {
			_downloadStarted = true;
			downloadButtonParent.SetActive(false);
			GooglePlayDownloader.FetchOBB();
			SetStatusLabelText("Downloading additional assets...");
		}
	}

	private string _expPath;
	private string _mainPath;
	private bool _downloadStarted = false;
	private bool _unpackingResources = false;
}
