// Stand-in for UnityEngine.QualitySettings, QualityLevel, Resolution, TextAsset and Collider (Unity engine), written from the game's calls.
namespace UnityEngine
{
	public enum QualityLevel
	{
		Fastest, Fast, Simple, Good, Beautiful, Fantastic
	}

	public static class QualitySettings
	{
		public static QualityLevel currentLevel = QualityLevel.Good;
		public static int vSyncCount;
	}

	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public class TextAsset : Object
	{
		public string text = "";

		public TextAsset()
		{
		}

		public TextAsset(string text)
		{
			this.text = text;
		}

		public override string ToString()
		{
			return text;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}
}
