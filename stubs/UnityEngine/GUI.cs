// Stand-in for UnityEngine.GUI, GUISkin and GUIStyle (Unity's immediate-mode GUI), written from the game's calls.
// What OnGUI draws in a frame is recorded in drawn and buttons for the host; a button or toggle is clicked when
// mouse button 0 went down inside it in that frame (the first one only); a text field takes the text that the host types into it.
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
		static List<KeyValuePair<Rect, string>> textFields = new List<KeyValuePair<Rect, string>>();
		static KeyValuePair<Rect, string>? typed;
		static bool clickUsed;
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
			textFields.Clear();
			clickUsed = false;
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
			typed = null;
		}

		// The first control under the click takes it, as Unity uses the event; controls after it see no click.
		static bool Clicked(Rect position)
		{
			if (clickUsed || !Input.GetMouseButtonDown(0) || !position.Contains(new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y)))
				return false;
			return clickUsed = true;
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

		// The host types into the text field that showed `current` in the last frame; the field returns the text in its next call.
		public static bool Type(string current, string text)
		{
			foreach (var field in textFields)
				if (field.Value == current)
				{
					typed = new KeyValuePair<Rect, string>(field.Key, text);
					return true;
				}
			return false;
		}

		public static string TextField(Rect position, string text)
		{
			if (typed != null && typed.Value.Key == position)
			{
				text = typed.Value.Value;
				typed = null;
			}
			drawn.Add("TextField '" + text + "'");
			textFields.Add(new KeyValuePair<Rect, string>(position, text));
			return text;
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
