// Stand-in for UnityEngine.Screen: a fixed-size landscape screen of 1280x720 pixels.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		/// <summary>Plain state: there is no cursor to show.</summary>
		public static bool showCursor = true;
	}
}
