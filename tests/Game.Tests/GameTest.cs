using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Base class of every job test: each test starts from a fresh process state. The constructor empties the
/// engine stand-in (EngineLoop.Reset: objects, scenes, resources, time, loaded level), points
/// Application.persistentDataPath at a new temporary folder (saves, backups), runs the resets the game
/// itself has, then sets every other static of the game back to its start value (Statics.RestoreAll).
/// What the game and the stand-ins log goes to Log and Errors, not to the console. Dispose deletes the folder.
/// </summary>
public abstract class GameTest : IDisposable
{
	private readonly StringWriter _log = new StringWriter();
	private readonly StringWriter _errors = new StringWriter();
	private readonly TextWriter _consoleOut = Console.Out;
	private readonly TextWriter _consoleError = Console.Error;

	/// <summary>This test's Application.persistentDataPath (created empty, deleted by Dispose).</summary>
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	static GameTest()
	{
		// Captures the statics' start values before any game code runs.
		Statics.RestoreAll();
	}

	protected GameTest()
	{
		Console.SetOut(_log);
		Console.SetError(_errors);
		Directory.CreateDirectory(dataPath);
		NewSession();
	}

	/// <summary>
	/// Starts over as a new run of the app would: the engine, every game static and the registered scenes
	/// and prefabs are reset as for a new test, but this test's data folder (the save files) is kept.
	/// </summary>
	protected void NewSession()
	{
		EngineLoop.Reset();
		Application.persistentDataPath = dataPath;

		// The game's own resets.
		SaveData.ClearAllLoadedInfo();
		SaveData.useCloudData = false;
		GameManager.ClearEvents();
		ResourceManager.ClearAllResources();
		ActorFactory.Initialize();
		Constants.SetDefaultOptions();
		TimeManager.CleanUp();
		GooglePlayManager.CleanUp();
		NotificationManager.NotificationIDs.Clear();

		// Everything else that has no reset: QuestManager._initialized, MiniQuestManager, GameManager's busy
		// flags, ArenaManager, InAppManager with the billing events, PlayGamesPlatform, UICamera, TimerManager,
		// LootManager's item containers, ...
		Statics.RestoreAll();
	}

	/// <summary>Everything logged so far (Debug.Log, warnings, Console.Out).</summary>
	protected string Log
	{
		get { return _log.ToString(); }
	}

	/// <summary>Errors and exceptions logged so far (Debug.LogError/LogException: a callback or coroutine
	/// that threw is logged there and the frame goes on, as in Unity).</summary>
	protected string Errors
	{
		get { return _errors.ToString(); }
	}

	/// <summary>Fails, showing them, if any error or exception was logged.</summary>
	protected void AssertNoErrors()
	{
		Assert.True(Errors.Length == 0, "Errors logged:\n" + Errors);
	}

	public void Dispose()
	{
		Console.SetOut(_consoleOut);
		Console.SetError(_consoleError);
		try
		{
			Directory.Delete(dataPath, true);
		}
		catch (IOException)
		{
		}
	}
}
