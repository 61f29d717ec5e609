// Stand-in for the Flurry analytics plugin's FlurryAndroidManager: raises onApplicationExitEvent
// when the application quits (its argument, the plugin's message text, is empty here).
using System;
using UnityEngine;

public class FlurryAndroidManager : MonoBehaviour
{
	public static event Action<string> onApplicationExitEvent;

	private void OnApplicationQuit()
	{
		if (onApplicationExitEvent != null)
		{
			onApplicationExitEvent(string.Empty);
		}
	}
}
