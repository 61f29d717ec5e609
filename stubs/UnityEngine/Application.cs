// Stand-in for UnityEngine.Application: an Android player (never the editor), level loading, data path, quit.
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		internal static int _loadedLevel;
		internal static string _loadedLevelName = "";
		private static string _persistentDataPath;

		/// <summary>Always Android: the game runs as the Android player.</summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		/// <summary>Always false: the stand-in is a player, never the editor (in-editor grants stay off).</summary>
		public static bool isEditor { get { return false; } }

		public static int loadedLevel { get { return _loadedLevel; } }
		public static string loadedLevelName { get { return _loadedLevelName; } }

		/// <summary>True while a level load asked for this frame is still pending.</summary>
		public static bool isLoadingLevel { get { return Scene.isLoading; } }

		/// <summary>Plain state: the loop runs at the rate the host drives it.</summary>
		public static int targetFrameRate = -1;

		/// <summary>A writable folder for saves: $XDG_DATA_HOME (or ~/.local/share)/game-standin, unless the host or a
		/// test sets another. Created on first use.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (_persistentDataPath == null)
				{
					string data = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
					if (string.IsNullOrEmpty(data))
						data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share");
					_persistentDataPath = Path.Combine(data, "game-standin");
				}
				Directory.CreateDirectory(_persistentDataPath);
				return _persistentDataPath;
			}
			set { _persistentDataPath = value; }
		}

		/// <summary>Declares a level of the build: its index, its name and what builds its objects (may be null
		/// for an empty scene). The host and the tests register the scenes the code loads.</summary>
		public static void RegisterScene(int index, string name, Action build)
		{
			Scene.registered.RemoveAll(s => s.index == index || s.name == name);
			Scene.registered.Add(new Scene.SceneEntry { index = index, name = name, build = build });
		}

		/// <summary>Loads the level at the end of the frame: destroys what is not kept by DontDestroyOnLoad,
		/// builds the registered scene, then calls OnLevelWasLoaded.</summary>
		public static void LoadLevel(int index) { Scene.QueueLoad(index, null); }
		public static AsyncOperation LoadLevelAsync(int index) { return Scene.QueueLoad(index, null); }
		public static AsyncOperation LoadLevelAsync(string name) { return Scene.QueueLoad(-1, name); }

		/// <summary>Calls OnApplicationQuit on every live behaviour and sets EngineLoop.QuitRequested for the host.</summary>
		public static void Quit()
		{
			if (EngineLoop.QuitRequested) return;
			EngineLoop.QuitRequested = true;
			foreach (MonoBehaviour mb in Scene.AllBehaviours()) Lifecycle.Call(mb, "OnApplicationQuit");
		}

		/// <summary>No browser here: prints the address and does nothing else.</summary>
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

		internal static void ResetState()
		{
			_loadedLevel = 0;
			_loadedLevelName = "";
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor,
		OSXPlayer,
		WindowsPlayer,
		OSXWebPlayer,
		WindowsWebPlayer,
		WindowsEditor,
		IPhonePlayer,
		XBOX360,
		PS3,
		Android,
		WiiPlayer,
		LinuxPlayer,
		FlashPlayer,
		WSAPlayerX86,
		WSAPlayerX64,
		WSAPlayerARM
	}
}
