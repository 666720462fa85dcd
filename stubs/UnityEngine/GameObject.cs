// Stand-in for UnityEngine.GameObject (Unity engine), written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		internal bool dontDestroy, isPrefab;
		internal bool activeSelf = true;
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			this.name = name;
			Engine.objects.Add(this);
			Attach(new Transform());
		}

		public Transform transform
		{
			get { return (Transform)components[0]; }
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
			c.gameObject = this;
			components.Add(c);
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
					if (t != null && GetComponent(t) == null)
						AddComponent(t);
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			Engine.ComponentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => type.IsInstanceOfType(c));
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component[] GetComponents(Type type)
		{
			return components.Where(c => type.IsInstanceOfType(c)).ToArray();
		}

		public Component GetComponentInChildren(Type type)
		{
			return GetComponentsInChildren(type, false).FirstOrDefault();
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return GetComponentsInChildren(typeof(T), false).Cast<T>().ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(type, includeInactive, found);
			return found.ToArray();
		}

		void Collect(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !active)
				return;
			found.AddRange(GetComponents(type));
			foreach (Transform child in transform.children)
				child.gameObject.Collect(type, includeInactive, found);
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		bool Deliver(string methodName, object value)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
				received |= Messages.Call(c, methodName, value);
			return received;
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
			return Engine.AllObjects().Where(go => go.active && go.tag == tag).ToArray();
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
