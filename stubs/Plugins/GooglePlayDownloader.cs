// Stand-in for the Google Play expansion-file downloader plugin that SceneLoader uses. The device's
// expansion folder is "obb" under Application.persistentDataPath; the main expansion file counts
// as present when the file is there. FetchOBB stands in for the store's download and puts an
// (empty) main file in place.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	private const string ExpansionFolder = "obb";
	private const string MainFileName = "main.obb";

	public static bool RunningOnAndroid()
	{
		return Application.platform == RuntimePlatform.Android;
	}

	/// <summary>
	/// The expansion folder, or null when there is no storage to hold it.
	/// </summary>
	public static string GetExpansionFilePath()
	{
		if (string.IsNullOrEmpty(Application.persistentDataPath))
		{
			return null;
		}
		return Path.Combine(Application.persistentDataPath, ExpansionFolder);
	}

	/// <summary>
	/// The main expansion file in that folder, or null while it is absent.
	/// </summary>
	public static string GetMainOBBPath(string expansionFilePath)
	{
		string mainPath = Path.Combine(expansionFilePath, MainFileName);
		return File.Exists(mainPath) ? mainPath : null;
	}

	public static void FetchOBB()
	{
		string folder = GetExpansionFilePath();
		if (folder == null)
		{
			return;
		}
		Directory.CreateDirectory(folder);
		File.Create(Path.Combine(folder, MainFileName)).Dispose();
	}
}
