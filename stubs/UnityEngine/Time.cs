// Stand-in for UnityEngine.Time (Unity engine), written from the game's calls. The host's frames step it by Engine.frameTime.
namespace UnityEngine
{
	public static class Time
	{
		internal static double exactTime, levelLoadTime;

		public static float timeScale = 1f;
		public static int frameCount { get; private set; }
		public static float time { get { return (float)exactTime; } }
		public static float deltaTime { get { return Engine.frameTime * timeScale; } }
		public static float timeSinceLevelLoad { get { return (float)(exactTime - levelLoadTime); } }

		internal static void Advance()
		{
			frameCount++;
			exactTime += deltaTime;
		}

		internal static void Reset()
		{
			exactTime = levelLoadTime = 0;
			timeScale = 1f;
			frameCount = 0;
		}
	}
}
