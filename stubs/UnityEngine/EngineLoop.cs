// Part of the engine stand-in: the public entry that runs frames (Unity's player loop has no API), for the host
// and the tests. Not a Unity type.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class EngineLoop
	{
		/// <summary>Set once Application.Quit was called.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Runs one frame: time, FixedUpdate steps (each followed by the trigger contacts), Start of new behaviours, Update, built-in component
		/// ticks, coroutines, LateUpdate, then the destructions and level loads asked for.</summary>
		public static void RunFrame(float deltaTime = 1f / 60f)
		{
			Time.Advance(deltaTime);

			Time._inFixedStep = true;
			try
			{
				Time._fixedAccumulator += Time.deltaTime;
				for (int steps = 0; Time._fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f && steps < 10; steps++)
				{
					Time._fixedAccumulator -= Time.fixedDeltaTime;
					foreach (MonoBehaviour mb in Scene.AllBehaviours())
						if (mb._started && Runs(mb)) Lifecycle.Call(mb, "FixedUpdate");
					Physics.StepTriggers();
				}
				if (Time._fixedAccumulator > Time.fixedDeltaTime) Time._fixedAccumulator = 0f;
			}
			finally { Time._inFixedStep = false; }

			List<MonoBehaviour> behaviours = Scene.AllBehaviours();
			foreach (MonoBehaviour mb in behaviours)
				if (!mb._started && Runs(mb))
				{
					mb._started = true;
					Lifecycle.Call(mb, "Start");
				}
			foreach (MonoBehaviour mb in behaviours)
				if (mb._started && Runs(mb)) Lifecycle.Call(mb, "Update");

			foreach (GameObject go in Scene.objects.ToArray())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go._components.ToArray())
				{
					if (c is MonoBehaviour || c is Transform || !c) continue;
					if (c is Behaviour b && !b.enabled) continue;
					try { c.EngineTick(); }
					catch (Exception e) { Debug.LogException(e); }
				}
			}

			foreach (MonoBehaviour mb in Scene.AllBehaviours())
				foreach (Coroutine co in mb._coroutines.ToArray())
					if (!co._done && co._lastStepFrame < Time.frameCount) co.Step();

			foreach (MonoBehaviour mb in Scene.AllBehaviours())
				if (mb._started && Runs(mb)) Lifecycle.Call(mb, "LateUpdate");

			Scene.ProcessDestroys();
			Scene.ProcessLoads();
		}

		public static void RunFrames(int count, float deltaTime = 1f / 60f)
		{
			for (int i = 0; i < count; i++) RunFrame(deltaTime);
		}

		/// <summary>Runs frames of deltaTime until the given seconds of unscaled frame time have passed.</summary>
		public static void RunFor(float seconds, float deltaTime = 1f / 60f)
		{
			for (float run = deltaTime * 0.5f; run < seconds; run += deltaTime) RunFrame(deltaTime);
		}

		/// <summary>Runs the action with Awake/OnEnable held back until it returns, as the objects of a loaded
		/// scene get their field values before Awake. Objects created inside are in the scene.</summary>
		public static void Build(Action build)
		{
			Lifecycle.BeginDefer();
			try { build(); }
			catch (Exception e) { Debug.LogException(e); }
			finally { Lifecycle.EndDefer(); }
		}

		/// <summary>Sends OnApplicationPause(paused) to every live behaviour, as when the app goes to the background.</summary>
		public static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour mb in Scene.AllBehaviours())
				if (mb._gameObject.activeInHierarchy) Lifecycle.Call(mb, "OnApplicationPause", paused, true);
		}

		/// <summary>For tests: destroys every object, forgets registered scenes and resources, pending loads, input
		/// state and quit flag, and starts time again at zero and the random numbers from their fixed seed.</summary>
		public static void Reset()
		{
			Scene.ClearLoads();
			Scene.Reset();
			Scene.registered.Clear();
			Physics.ResetContacts();
			Lifecycle.Reset();
			Resources.Reset();
			Input.Reset();
			Time.Reset();
			Random.Reset();
			Application.ResetState();
			QuitRequested = false;
		}

		private static bool Runs(MonoBehaviour mb)
		{
			return !mb._destroyed && mb.enabled && mb._gameObject.activeInHierarchy;
		}
	}
}
