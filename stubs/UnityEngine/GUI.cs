// Stand-in for UnityEngine.GUI, GUISkin and GUIStyle (Unity's immediate-mode GUI), written from the game's calls.
// What OnGUI draws in a frame is recorded in drawn and buttons for the host; a button or toggle is clicked when
// mouse button 0 went down inside it in that frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class GUIStyle
	{
	}

	public class GUISkin : ScriptableObject
	{
		public GUIStyle box = new GUIStyle();
		public GUIStyle[] customStyles = Enumerable.Range(0, 8).Select(i => new GUIStyle()).ToArray();
	}

	public static class GUI
	{
		public static List<string> drawn = new List<string>();
		public static List<KeyValuePair<Rect, string>> buttons = new List<KeyValuePair<Rect, string>>();
		public static Color color = Color.white;
		static GUISkin builtinSkin = new GUISkin(), currentSkin;

		public static GUISkin skin
		{
			get { return currentSkin ?? builtinSkin; }
			set { currentSkin = value; }
		}

		internal static void BeginFrame()
		{
			drawn.Clear();
			buttons.Clear();
		}

		// Unity gives each OnGUI call the built-in skin and a white colour.
		internal static void BeginCall()
		{
			currentSkin = null;
			color = Color.white;
		}

		internal static void Reset()
		{
			BeginFrame();
			BeginCall();
		}

		static bool Clicked(Rect position)
		{
			return Input.GetMouseButtonDown(0) && position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y));
		}

		public static bool Button(Rect position, string text)
		{
			drawn.Add("Button '" + text + "'");
			buttons.Add(new KeyValuePair<Rect, string>(position, text));
			return Clicked(position);
		}

		public static bool Toggle(Rect position, bool value, string text)
		{
			drawn.Add("Toggle '" + text + "' " + (value ? "on" : "off"));
			buttons.Add(new KeyValuePair<Rect, string>(position, text));
			return Clicked(position) ? !value : value;
		}

		public static void Label(Rect position, string text)
		{
			drawn.Add("Label '" + text + "'");
		}

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Label(position, text);
		}

		public static void Box(Rect position, string text)
		{
			drawn.Add("Box '" + text + "'");
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			drawn.Add("Texture '" + (image == null ? "" : image.name) + "'");
		}
	}
}
