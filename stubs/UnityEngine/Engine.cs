// Stand-in for Unity's player (scene loading, resources, the frame loop): the host-facing side of the UnityEngine stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Engine
	{
		public static string resourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static bool quit;
		public static float frameTime = 0.02f;
		public static Action<string> log = Console.WriteLine;

		internal static string dataPath = "";
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		internal static bool building, inEndOfFrame, quitRequested;
		internal static string pendingLevel, loadedLevelName = "";
		internal static int loadedLevel;
		static List<Component> pendingAwake = new List<Component>();
		static List<Object> pendingDestroy = new List<Object>();

		public static void Reset(string persistentDataPath)
		{
			dataPath = persistentDataPath;
			Directory.CreateDirectory(dataPath);
			foreach (GameObject go in objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components)
					c.destroyed = true;
			}
			objects.Clear();
			scenes.Clear();
			resources.Clear();
			pendingAwake.Clear();
			pendingDestroy.Clear();
			Coroutines.running.Clear();
			Invokes.Reset();
			Resources.Reset();
			Input.Reset();
			Time.Reset();
			PlayerPrefs.Reset();
			Screen.Reset();
			GUI.Reset();
			quit = quitRequested = building = false;
			pendingLevel = null;
			loadedLevelName = "";
			loadedLevel = 0;
		}

		public static void RegisterScene(string name, Action build)
		{
			scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		// A GameObject registered here is a prefab: outside the scene, never awoken, not found by Find.
		public static void RegisterResource(string path, Object asset)
		{
			resources[path] = asset;
			if (asset is GameObject go)
				MarkPrefab(go);
		}

		static void MarkPrefab(GameObject go)
		{
			go.isPrefab = true;
			pendingAwake.RemoveAll(c => c.gameObject == (object)go);
			foreach (Transform child in go.transform.children)
				MarkPrefab(child.gameObject);
		}

		// Runs host code that builds objects as a scene or prefab file holds them: AddComponent does not call Awake
		// until the build is over, so fields set after AddComponent are seen by Awake. Prefabs registered inside are never awoken.
		public static void Build(Action build)
		{
			bool outer = !building;
			building = true;
			try
			{
				build();
			}
			finally
			{
				building = !outer;
			}
			if (!outer)
				return;
			Component[] awake = pendingAwake.ToArray();
			pendingAwake.Clear();
			foreach (Component c in awake)
				if (!c.destroyed && c.gameObject.inScene && c.gameObject.active)
					Wake(c);
		}

		// Builds a registered scene.
		public static void LoadScene(string name)
		{
			loadedLevelName = name;
			loadedLevel = scenes.FindIndex(s => s.Key == name);
			Time.levelLoadTime = Time.exactTime;
			Build(scenes[loadedLevel].Value);
		}

		public static IEnumerable<GameObject> AllObjects()
		{
			return objects.Where(go => go.inScene).ToList();
		}

		/// <summary>
		/// No FixedUpdate is sent and no physics or rendering step runs in this frame, unlike
		/// Unity's player loop, which calls FixedUpdate on enabled scripts.
		/// </summary>
		public static void Frame()
		{
			Time.Advance();
			Input.BeginFrame();
			foreach (MonoBehaviour b in Live())
				if (!b.started && Running(b))
				{
					b.started = true;
					Messages.Call(b, "Start");
				}
			Send("Update");
			Invokes.Run();
			Coroutines.Run(false);
			Send("LateUpdate");
			GUI.BeginFrame();
			// OnGUI is called once per frame here, while Unity calls it once for each GUI event,
			// with a layout and a repaint pass in every frame.
			foreach (MonoBehaviour b in Live())
				if (b.started && Running(b))
				{
					GUI.BeginCall();
					Messages.Call(b, "OnGUI");
				}
			inEndOfFrame = true;
			Coroutines.Run(true);
			inEndOfFrame = false;
			Object[] due = pendingDestroy.ToArray();
			pendingDestroy.Clear();
			foreach (Object obj in due)
				DestroyNow(obj);
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevel(level);
			}
			objects.RemoveAll(go => go.destroyed);
			if (quitRequested)
				Quit();
		}

		// Ends the game as closing the player does: OnApplicationQuit to every script, then quit = true.
		public static void Quit()
		{
			foreach (MonoBehaviour b in Live())
				if (b.awoken)
					Messages.Call(b, "OnApplicationQuit");
			quit = true;
		}

		static void LoadLevel(string name)
		{
			if (!scenes.Any(s => s.Key == name))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject go in objects.ToArray())
				if (go.inScene && go.transform.parent == null && !go.dontDestroy)
					DestroyObject(go);
			LoadScene(name);
			foreach (MonoBehaviour b in Live())
				if (b.awoken && b.gameObject.active)
					Messages.Call(b, "OnLevelWasLoaded", loadedLevel);
		}

		// The scripts of the scene's objects as the call begins (a destroyed one has left its object's components).
		static List<MonoBehaviour> Live()
		{
			return objects.Where(go => go.inScene).SelectMany(go => go.components).OfType<MonoBehaviour>().ToList();
		}

		static bool Running(Behaviour b)
		{
			return b.awoken && b.enabled && b.gameObject.active;
		}

		static void Send(string message)
		{
			foreach (MonoBehaviour b in Live())
				if (b.started && Running(b))
					Messages.Call(b, message);
		}

		internal static void LogException(Exception e)
		{
			log(e.ToString());
		}

		internal static void ComponentAdded(Component c)
		{
			if (c.gameObject.isPrefab)
				return;
			if (building)
				pendingAwake.Add(c);
			else if (c.gameObject.active)
				Wake(c);
		}

		static void Wake(Component c)
		{
			if (!c.awoken)
			{
				c.awoken = true;
				Messages.Call(c, "Awake");
			}
			if (c is Behaviour b && b.enabled && !b.live && !b.destroyed && b.gameObject.active)
			{
				b.live = true;
				Messages.Call(b, "OnEnable");
			}
		}

		internal static void ActiveChanged(GameObject go)
		{
			if (!go.inScene)
				return;
			if (go.active)
			{
				if (building)
					pendingAwake.AddRange(go.components);
				else
					foreach (Component c in go.components.ToArray())
						Wake(c);
				return;
			}
			foreach (Component c in go.components.ToArray())
			{
				if (c is Behaviour b && b.live)
				{
					b.live = false;
					Messages.Call(b, "OnDisable");
				}
				if (c is MonoBehaviour mb)
					mb.StopAllCoroutines();
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.awoken || b.destroyed || !b.gameObject.active || !b.gameObject.inScene || b.enabled == b.live)
				return;
			b.live = b.enabled;
			Messages.Call(b, b.live ? "OnEnable" : "OnDisable");
		}

		internal static void ScheduleDestroy(Object obj)
		{
			pendingDestroy.Add(obj);
		}

		static void DestroyNow(Object obj)
		{
			if (obj is GameObject go)
				DestroyObject(go);
			else if (obj is Component c)
				DestroyComponent(c);
			else
				obj.destroyed = true;
		}

		static void DestroyObject(GameObject go)
		{
			if (go.destroyed)
				return;
			foreach (Component c in go.components.ToArray())
				DestroyComponent(c);
			foreach (Transform child in go.transform.children.ToArray())
				DestroyObject(child.gameObject);
			go.transform.parent?.children.Remove(go.transform);
			go.transform.destroyed = true;
			go.destroyed = true;
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed || c is Transform)
				return;
			if (c is Behaviour b && b.live)
			{
				b.live = false;
				Messages.Call(b, "OnDisable");
			}
			if (c.awoken)
				Messages.Call(c, "OnDestroy");
			c.destroyed = true;
			c.gameObject.components.Remove(c);
		}
	}
}
