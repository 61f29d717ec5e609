// Stand-in for UnityEngine.Debug: writes log lines to the console.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + (message ?? "Null")); }
		/// <summary>
		/// Unity logs the bare message with an error log type; here only this prefix marks it.
		/// </summary>
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + (message ?? "Null")); }
		public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
	}
}
