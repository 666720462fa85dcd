// Stand-in for UnityEngine.GameObject (Unity engine), written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : ComponentAccess
	{
		internal List<Component> components = new List<Component>();
		internal bool dontDestroy, isPrefab;
		internal bool activeSelf = true;
		/// <summary>
		/// Any string is taken as a tag here, while Unity throws when a tag that is not defined is
		/// set.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			go = this;
			Engine.objects.Add(this);
			Attach(new Transform());
		}

		public bool active
		{
			get { return activeSelf; }
			set
			{
				if (activeSelf == value)
					return;
				activeSelf = value;
				Engine.ActiveChanged(this);
			}
		}

		public void SetActiveRecursively(bool state)
		{
			active = state;
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.SetActiveRecursively(state);
		}

		internal bool inScene
		{
			get { return !isPrefab && !destroyed; }
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.m_Type0) == null)
					AddComponent(req.m_Type0);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public static GameObject Find(string name)
		{
			string[] path = name.TrimStart('/').Split('/');
			foreach (GameObject go in Engine.AllObjects())
			{
				if (!go.active || go.name != path[0] || (name[0] == '/' && go.transform.parent != null))
					continue;
				Transform t = go.transform;
				for (int i = 1; i < path.Length && t != null; i++)
					t = t.children.FirstOrDefault(c => c.name == path[i] && c.gameObject.active);
				if (t != null)
					return t.gameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			return FindGameObjectsWithTag(tag).FirstOrDefault();
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array here, and null from FindWithTag,
			// unlike Unity, which throws a UnityException.
			return Engine.AllObjects().Where(go => go.active && go.tag == tag).ToArray();
		}
	}

	// The members that Unity gives both GameObject and Component: each works on the GameObject go and its components.
	public abstract class ComponentAccess : Object
	{
		internal GameObject go;

		public Transform transform
		{
			get { return (Transform)go.components[0]; }
		}

		public Component GetComponent(Type type)
		{
			return go.components.FirstOrDefault(c => type.IsInstanceOfType(c));
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component[] GetComponents(Type type)
		{
			return go.components.Where(c => type.IsInstanceOfType(c)).ToArray();
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentsInChildren(type, false).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren(typeof(T), false).Cast<T>().ToArray();
		}

		// Depth first; an inactive GameObject is left out with its children unless includeInactive.
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !go.active)
				return new Component[0];
			return GetComponents(type).Concat(go.transform.children.SelectMany(t => t.GetComponentsInChildren(type, includeInactive))).ToArray();
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		// To every component of the GameObject, private methods included.
		void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
				received |= Messages.Call(c, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
		public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
	}
}
