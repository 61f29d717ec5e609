using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// ManagedCoroutine, which the game's menus, abilities and managers run their timed steps through.
/// </summary>
public class CoroutineTests : GameTest
{
	// A child added to a routine runs once, after the parent's own steps, and the parent reports its end once.
	[Fact]
	public void AChildRoutineRunsOnceAfterItsParent()
	{
		List<string> steps = new List<string>();
		int finished = 0;
		ManagedCoroutine parent = ManagedCoroutine.Create(Steps(steps, "parent", 2));
		parent.CreateAndAddChildRoutine(Steps(steps, "child", 2));
		parent.onFinished += killed => finished++;
		EngineLoop.RunFrames(10);
		Assert.Equal(new[] { "parent", "parent", "child", "child" }, steps);
		Assert.Equal(1, finished);
		Assert.False(parent.IsRunning);
		AssertNoErrors();
	}

	private static IEnumerator Steps(List<string> steps, string name, int count)
	{
		for (int i = 0; i < count; i++)
		{
			steps.Add(name);
			yield return null;
		}
	}
}
