// Part of the plugin stand-ins: stands in for the way the Android plugins answer the game. Their
// Java side sends each result back to a GameObject, which the game hears on a later frame; here a
// posted answer runs in the next Update of a kept, hidden GameObject.
using System;
using System.Collections.Generic;
using UnityEngine;

public class PluginAnswers : MonoBehaviour
{
	private static PluginAnswers _instance;

	private readonly List<Action> _pending = new List<Action>();

	public static void Post(Action answer)
	{
		if (_instance == null)
		{
			GameObject holder = new GameObject("PluginAnswers");
			DontDestroyOnLoad(holder);
			_instance = holder.AddComponent<PluginAnswers>();
		}
		_instance._pending.Add(answer);
	}

	private void Update()
	{
		if (_pending.Count == 0)
		{
			return;
		}
		Action[] answers = _pending.ToArray();
		_pending.Clear();
		foreach (Action answer in answers)
		{
			try
			{
				answer();
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
			}
		}
	}
}
