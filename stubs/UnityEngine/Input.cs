// Stand-in for UnityEngine.Input and UnityEngine.KeyCode (Unity engine), written from the game's calls.
// The host sets the state between frames; each frame sees it as it was at the frame's start, a Down/Up only in the
// first frame after the change.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27
	}

	public static class Input
	{
		static Dictionary<string, bool> set = new Dictionary<string, bool>(), now = new Dictionary<string, bool>(), before = new Dictionary<string, bool>();

		public static Vector3 mousePosition { get; private set; }

		public static void SetButton(string name, bool down) { set["b:" + name] = down; }
		public static void SetKey(KeyCode key, bool down) { set["k:" + key] = down; }
		public static void SetMouseButton(int button, bool down) { set["m:" + button] = down; }
		public static void SetMousePosition(Vector3 screenPos) { mousePosition = screenPos; }

		static bool Now(string id) { return now.TryGetValue(id, out bool v) && v; }
		static bool Before(string id) { return before.TryGetValue(id, out bool v) && v; }
		static bool Down(string id) { return Now(id) && !Before(id); }
		static bool Up(string id) { return !Now(id) && Before(id); }

		public static bool GetButton(string name) { return Now("b:" + name); }
		public static bool GetButtonDown(string name) { return Down("b:" + name); }
		public static bool GetButtonUp(string name) { return Up("b:" + name); }
		public static bool GetKey(KeyCode key) { return Now("k:" + key); }
		public static bool GetKeyUp(KeyCode key) { return Up("k:" + key); }
		public static bool GetMouseButton(int button) { return Now("m:" + button); }
		public static bool GetMouseButtonDown(int button) { return Down("m:" + button); }
		public static bool GetMouseButtonUp(int button) { return Up("m:" + button); }
		public static bool anyKey { get { return now.Keys.Any(Now); } }
		public static bool anyKeyDown { get { return now.Keys.Any(Down); } }

		// The host has no axis (the game asks only for the scroll wheel): it stays at rest.
		public static float GetAxis(string name)
		{
			return 0f;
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
			mousePosition = Vector3.zero;
		}
	}
}
