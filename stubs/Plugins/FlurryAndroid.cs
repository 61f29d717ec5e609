// Stand-in for the Flurry analytics plugin (FlurryAndroid). There is no analytics service: a session
// start sets up FlurryAndroidManager, and logged events go nowhere.
using System.Collections.Generic;
using UnityEngine;

public static class FlurryAndroid
{
	private static FlurryAndroidManager _manager;

	public static void onStartSession(string apiKey, bool firstOption, bool secondOption)
	{
		if (_manager == null)
		{
			GameObject holder = new GameObject("FlurryAndroidManager");
			Object.DontDestroyOnLoad(holder);
			_manager = holder.AddComponent<FlurryAndroidManager>();
		}
	}

	public static void logEvent(string eventName)
	{
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters)
	{
	}
}
