// Stand-in for UnityEngine.Time: simulated frame time, advanced by the frame loop (EngineLoop).
namespace UnityEngine
{
	public static class Time
	{
		private static float _deltaTime, _time, _realtime;
		private static int _frameCount;
		internal static float _levelLoadTime;
		internal static float _fixedAccumulator;
		internal static bool _inFixedStep;

		/// <summary>Scaled seconds of the last frame (the fixed step inside FixedUpdate).</summary>
		public static float deltaTime { get { return _inFixedStep ? fixedDeltaTime : _deltaTime; } }
		/// <summary>Scaled seconds since start, at the beginning of this frame.</summary>
		public static float time { get { return _time; } }
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		/// <summary>Unscaled seconds since start: the sum of the frame times given to the loop. Code that waits on
		/// it within one frame (reading it thousands of times) also sees the wall time pass, as on a device.</summary>
		public static float realtimeSinceStartup
		{
			get
			{
				if (++_readsThisFrame < BusyWaitReads) return _realtime;
				return _realtime + (float)_sinceFrame.Elapsed.TotalSeconds;
			}
		}
		private const int BusyWaitReads = 10000;
		private static int _readsThisFrame;
		private static readonly System.Diagnostics.Stopwatch _sinceFrame = System.Diagnostics.Stopwatch.StartNew();
		public static float timeSinceLevelLoad { get { return _time - _levelLoadTime; } }
		public static int frameCount { get { return _frameCount; } }

		internal static void Advance(float unscaled)
		{
			if (unscaled < 0f) unscaled = 0f;
			_frameCount++;
			_deltaTime = unscaled * (timeScale > 0f ? timeScale : 0f);
			_time += _deltaTime;
			_realtime += unscaled;
			_readsThisFrame = 0;
			_sinceFrame.Restart();
		}

		internal static void Reset()
		{
			_deltaTime = _time = _realtime = _levelLoadTime = _fixedAccumulator = 0f;
			_frameCount = 0;
			_readsThisFrame = 0;
			_sinceFrame.Restart();
			_inFixedStep = false;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
