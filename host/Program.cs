// The start: plays Unity's part for the first two scenes. It builds scene 0 (SceneLoader, the expansion-file
// check) and scene 1 (the title, GameStartMenu) as their scene files would hold them, with blank placeholder
// objects for the fields their scripts read, registers the prefabs that path loads from Resources, runs the
// frame loop and prints what the game shows. When the expansion file is absent it presses the download button
// as a player would. It stops once the title waits for a tap.
// usage: host [persistentDataPath]  (default: a fresh folder under the system temp folder, removed at the end)
using System;
using System.IO;
using System.Text;
using UnityEngine;

internal static class Program
{
	/// <summary>Frames (at 60 per second) the start may take before it counts as stuck.</summary>
	private const int MaxFrames = 600;

	// scene 0's download button and status label, kept to press the one and read the other
	private static SceneLoader _loader;
	private static UILabel _statusLabel;

	private static int Main(string[] args)
	{
		bool ownFolder = args.Length == 0;
		string dataPath = ownFolder ? Path.Combine(Path.GetTempPath(), "game-start-" + Guid.NewGuid().ToString("N")) : args[0];
		Application.persistentDataPath = dataPath;
		ExceptionWatch exceptions = new ExceptionWatch(Console.Error);
		Console.SetError(exceptions);

		Application.RegisterScene(Constants.SCENE_LOADER, "SceneLoader", BuildSceneLoader);
		Application.RegisterScene(Constants.MAIN_MENU_SCENE, "MainScene", BuildTitle);
		RegisterPrefabs();

		Console.WriteLine("data folder: " + dataPath);
		Application.LoadLevel(Constants.SCENE_LOADER);
		EngineLoop.RunFrame();

		int level = -1;
		string status = string.Empty;
		bool waiting = false;
		for (int frame = 0; frame < MaxFrames && !waiting && !EngineLoop.QuitRequested; frame++)
		{
			// the label of a scene just unloaded is destroyed (== null) but still holds its last text
			if ((object)_statusLabel != null && _statusLabel.text != status)
			{
				status = _statusLabel.text;
				Console.WriteLine("status: " + status.Replace("\n", " / "));
			}
			if (Application.loadedLevel != level)
			{
				level = Application.loadedLevel;
				Console.WriteLine("scene " + level + " loaded: " + Application.loadedLevelName);
			}
			if (level == Constants.SCENE_LOADER && _loader && _loader.downloadButtonParent.activeSelf)
			{
				// what the button's NGUI message does: call FetchOBB on the SceneLoader
				Console.WriteLine("> pressing the download button");
				_loader.SendMessage("FetchOBB");
				continue;
			}
			waiting = TitleWaitsForTap();
			if (!waiting) EngineLoop.RunFrame();
		}

		int result = 0;
		if (waiting)
		{
			Console.WriteLine("title: waiting for a tap");
			foreach (UILabel label in (UILabel[])UnityEngine.Object.FindObjectsOfType(typeof(UILabel)))
				if (label.enabled && !string.IsNullOrEmpty(label.text))
					Console.WriteLine("label " + label.name + ": " + label.text);
		}
		else
		{
			Console.WriteLine("failed: the title did not wait for a tap within " + MaxFrames + " frames");
			result = 1;
		}
		if (exceptions.count > 0)
		{
			Console.WriteLine("failed: " + exceptions.count + " exception(s) logged");
			result = 1;
		}
		if (ownFolder)
		{
			try { Directory.Delete(dataPath, true); } catch (IOException) { }
		}
		return result;
	}

	/// <summary>The title is open, no intro is playing, and the tap prompt is shown and flashing (its alpha
	/// animated below 1 by the title's routine).</summary>
	private static bool TitleWaitsForTap()
	{
		GameStartMenu title = GameStartMenu.Instance;
		return title && title.isOpen && !GameStartMenu.introPlaying
			&& title.tapToStartLabel.gameObject.activeInHierarchy && title.tapToStartLabel.enabled
			&& title.tapToStartLabel.alpha < 1f;
	}

	/// <summary>Scene 0: the SceneLoader and the NGUI objects it shows and hides.</summary>
	private static void BuildSceneLoader()
	{
		_loader = new GameObject("SceneLoader").AddComponent<SceneLoader>();
		Transform t = _loader.transform;
		_loader.downloadButtonParent = new GameObject("DownloadButton");
		_loader.downloadButtonParent.transform.parent = t;
		_loader.progressBar = Add<UISlider>("ProgressBar", t);
		_loader.statusLabel = _statusLabel = Add<UILabel>("StatusLabel", t);
		_loader.centerAnchor = Add<UIAnchor>("CenterAnchor", t);
	}

	/// <summary>Scene 1: the main camera (the first Camera, which the title measures), the Constants object
	/// with its cameras and dead zone, the NGUI root and interface camera, and the title menu with its tap
	/// prompt and the three intro panels (a renderer each, whose material the title tints) and labels.</summary>
	private static void BuildTitle()
	{
		Camera mainCam = new GameObject("Main Camera").AddComponent<Camera>();
		Transform root = Add<UIRoot>("UI Root", null).transform;
		Camera uiCam = Add<Camera>("Camera", root);

		Constants constants = new GameObject("Constants").AddComponent<Constants>();
		constants.mainCam = mainCam;
		constants.uiCamera = uiCam.gameObject.AddComponent<UICamera>();
		constants.deadZone = new GameObject("DeadZone").transform;
		constants.deadZone.position = new Vector3(0f, -10000f, 0f);

		GameStartMenu title = Add<GameStartMenu>("GameStartMenu", uiCam.transform);
		Transform t = title.transform;
		title.tapToStartLabel = Add<UILabel>("TapToStartLabel", t);
		title.tapToStartLabel.text = "Tap to Start";
		title.introLabel1 = Add<UILabel>("IntroLabel1", t);
		title.introLabel2 = Add<UILabel>("IntroLabel2", t);
		title.introLabel3 = Add<UILabel>("IntroLabel3", t);
		title.introBG1 = Add<MeshRenderer>("IntroBG1", t).gameObject;
		title.introBG2 = Add<MeshRenderer>("IntroBG2", t).gameObject;
		title.introBG3 = Add<MeshRenderer>("IntroBG3", t).gameObject;
	}

	/// <summary>The quality asset lists the title loads and reads a Quality_AssetList from: the atlases and one
	/// background set per screen shape, HD or SD by device memory. Blank: no atlases or materials here to swap.</summary>
	private static void RegisterPrefabs()
	{
		foreach (string set in new[] { "Atlases", "iPhoneWide", "iPhone", "iPad" })
			foreach (string rez in new[] { "HD", "SD" })
				Resources.CreatePrefab("Quality/MainScene/MainSceneQuality_" + set + "_" + rez).AddComponent<Quality_AssetList>();
	}

	private static T Add<T>(string name, Transform parent) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	/// <summary>Passes the error stream through and counts the exceptions the engine logs.</summary>
	private sealed class ExceptionWatch : TextWriter
	{
		private readonly TextWriter _inner;
		public int count;

		public ExceptionWatch(TextWriter inner) { _inner = inner; }

		public override Encoding Encoding { get { return _inner.Encoding; } }

		public override void Write(char value) { _inner.Write(value); }

		public override void WriteLine(string value)
		{
			if (value != null && value.StartsWith("Exception: ")) count++;
			_inner.WriteLine(value);
		}
	}
}
