// Stand-in for UnityEngine.Input and UnityEngine.KeyCode (Unity engine), written from the game's calls.
// The host sets the state between frames; each frame sees it as it was at the frame's start, a Down/Up only in the
// first frame after the change.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276
	}

	public static class Input
	{
		static Dictionary<string, bool> set = new Dictionary<string, bool>(), now = new Dictionary<string, bool>(), before = new Dictionary<string, bool>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; private set; }

		public static void SetButton(string name, bool down) { set["b:" + name] = down; }
		public static void SetKey(KeyCode key, bool down) { set["k:" + key] = down; }
		public static void SetMouseButton(int button, bool down) { set["m:" + button] = down; }
		public static void SetMousePosition(Vector3 screenPos) { mousePosition = screenPos; }
		public static void SetAxis(string name, float value) { axes[name] = value; }

		static bool Now(string id) { return now.TryGetValue(id, out bool v) && v; }
		static bool Before(string id) { return before.TryGetValue(id, out bool v) && v; }

		public static bool GetButton(string name) { return Now("b:" + name); }
		public static bool GetButtonDown(string name) { return Now("b:" + name) && !Before("b:" + name); }
		public static bool GetButtonUp(string name) { return !Now("b:" + name) && Before("b:" + name); }
		public static bool GetKey(KeyCode key) { return Now("k:" + key); }
		public static bool GetKeyUp(KeyCode key) { return !Now("k:" + key) && Before("k:" + key); }
		public static bool GetMouseButton(int button) { return Now("m:" + button); }
		public static bool GetMouseButtonDown(int button) { return Now("m:" + button) && !Before("m:" + button); }
		public static bool GetMouseButtonUp(int button) { return !Now("m:" + button) && Before("m:" + button); }
		public static bool anyKey { get { return now.Values.Any(v => v); } }
		public static bool anyKeyDown { get { return now.Any(p => p.Value && !Before(p.Key)); } }

		public static float GetAxis(string name)
		{
			return axes.TryGetValue(name, out float v) ? v : 0f;
		}

		internal static void BeginFrame()
		{
			before = now;
			now = new Dictionary<string, bool>(set);
		}

		internal static void Reset()
		{
			set.Clear();
			now.Clear();
			before.Clear();
			axes.Clear();
			mousePosition = Vector3.zero;
		}
	}
}
