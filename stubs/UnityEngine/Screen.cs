// Stand-in for UnityEngine.Screen: a fixed-size landscape screen (1280x720 unless the host or a test sets another).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		/// <summary>Plain state: there is no cursor to show.</summary>
		public static bool showCursor = true;

		internal static void Reset()
		{
			width = 1280;
			height = 720;
			showCursor = true;
		}
	}
}
