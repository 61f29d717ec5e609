using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Time sync: TimeManager asks a time server (none is reachable here: only loopback is allowed), falls
/// back on the device clock, and the game loop moves that time on with real time; unforced syncs are held off
/// for 5 seconds after the last one.
/// </summary>
public class TimeTests : GameTest
{
	public TimeTests()
	{
		World.CreateCoreWorld();
		GameManager.CreateInstance();
	}

	// The level-start sync finds no server, so the device clock is used and reported as not synced; the game
	// loop then advances it by the real time that passes.
	[Fact]
	public void SyncWithoutServerFallsBackOnTheDeviceClockWhichTheGameLoopAdvances()
	{
		TimeManager.SyncTimeWithServer(false);
		Assert.False(TimeManager.successfullySyncedWithServer);
		AssertNear(DateTime.Now, TimeManager.currentTime);

		EngineLoop.RunFrame();
		DateTime start = TimeManager.currentTime;
		float realStart = Time.realtimeSinceStartup;
		EngineLoop.RunFrames(10 * 60);

		AssertNear(start.AddSeconds(Time.realtimeSinceStartup - realStart), TimeManager.currentTime);
		Assert.True(TimeManager.currentTime - start >= TimeSpan.FromSeconds(9.9));
		AssertNoErrors();
	}

	// An unforced sync within 5 s of the last one is skipped (the game's time stays as the loop advanced it);
	// after 5 s it syncs again.
	[Fact]
	public void UnforcedSyncIsHeldOffForFiveSecondsAfterTheLastOne()
	{
		TimeManager.SyncTimeWithServer(true);
		EngineLoop.RunFrames(3 * 60);
		DateTime ticked = TimeManager.currentTime;
		TimeManager.SyncTimeWithServer(false);
		Assert.Equal(ticked, TimeManager.currentTime);

		EngineLoop.RunFrames(3 * 60);
		TimeManager.SyncTimeWithServer(false);
		AssertNear(DateTime.Now, TimeManager.currentTime);
		AssertNoErrors();
	}

	// Time spent in the background is not added again on top of the time synced at resume.
	[Fact]
	public void ResumeSyncIsNotMovedOnByTheTimeSpentInTheBackground()
	{
		EngineLoop.RunFrames(60);
		EngineLoop.SendApplicationPause(true);
		EngineLoop.RunFrames(10 * 60);
		EngineLoop.SendApplicationPause(false);
		EngineLoop.RunFrame();
		AssertNear(DateTime.Now, TimeManager.currentTime);
		AssertNoErrors();
	}

	private static void AssertNear(DateTime expected, DateTime actual)
	{
		Assert.True(Math.Abs((actual - expected).TotalSeconds) < 1.0, "expected about " + expected.ToString("HH:mm:ss.fff") + ", got " + actual.ToString("HH:mm:ss.fff"));
	}
}
