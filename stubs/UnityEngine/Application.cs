// Stand-in for UnityEngine.Application (Unity engine), written from the game's calls.
namespace UnityEngine
{
	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static string persistentDataPath { get { return Engine.dataPath; } }
		public static string dataPath { get { return Engine.dataPath; } }
		public static int levelCount { get { return Engine.scenes.Count; } }
		public static int loadedLevel { get { return Engine.loadedLevel; } }
		public static string loadedLevelName { get { return Engine.loadedLevelName; } }

		// The level is loaded at the end of the frame.
		public static void LoadLevel(string name)
		{
			Engine.pendingLevel = name;
		}

		public static void LoadLevel(int index)
		{
			LoadLevel(index >= 0 && index < Engine.scenes.Count ? Engine.scenes[index].Key : "#" + index);
		}

		public static void Quit()
		{
			Engine.quitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Engine.log("OpenURL " + url);
		}
	}
}
