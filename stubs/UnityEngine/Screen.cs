// Stand-in for UnityEngine.Screen (Unity engine), written from the game's calls.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width = 1280, height = 720;
		public static bool fullScreen, showCursor = true;

		public static Resolution currentResolution
		{
			get { return new Resolution { width = width, height = height }; }
		}

		// The display's modes: the current one unless the host lists others.
		public static Resolution[] resolutions;

		public static Resolution[] GetResolution
		{
			get { return resolutions; }
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		internal static void Reset()
		{
			SetResolution(1280, 720, false);
			resolutions = new[] { currentResolution };
			showCursor = true;
		}
	}
}
