// Stand-in for UnityEngine.Debug (Unity engine), written from the game's calls: a line to Engine.log each.
namespace UnityEngine
{
	public static class Debug
	{
		static string Text(object message)
		{
			return message == null ? "Null" : message.ToString();
		}

		public static void Log(object message)
		{
			Engine.log(Text(message));
		}

		public static void LogWarning(object message)
		{
			Engine.log("Warning: " + Text(message));
		}

		public static void LogError(object message)
		{
			Engine.log("Error: " + Text(message));
		}
	}
}
