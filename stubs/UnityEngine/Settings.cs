// Stand-in for UnityEngine.QualitySettings, QualityLevel, Resolution, TextAsset and Collider (Unity engine), written from the game's calls.
namespace UnityEngine
{
	public enum QualityLevel
	{
		Good = 3, Fantastic = 5
	}

	public static class QualitySettings
	{
		public static QualityLevel currentLevel = QualityLevel.Good;
		public static int vSyncCount;
	}

	public struct Resolution
	{
		public int width, height;
	}

	public class TextAsset : Object
	{
		public string text;

		public TextAsset(string text)
		{
			this.text = text;
		}
	}

	public class Collider : Component
	{
	}
}
