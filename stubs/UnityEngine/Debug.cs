// Stand-in for UnityEngine.Debug: writes log lines to the console.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>Set false to keep Log/LogWarning quiet (e.g. in tests); errors and exceptions still go to stderr.</summary>
		public static bool logEnabled = true;

		public static void Log(object message) { if (logEnabled) Console.WriteLine(message ?? "Null"); }
		public static void LogWarning(object message) { if (logEnabled) Console.WriteLine("Warning: " + (message ?? "Null")); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + (message ?? "Null")); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
	}
}
