// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (Unity engine), written from the game's calls.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal bool awoken, started;

		public GameObject gameObject { get; internal set; }

		public Transform transform
		{
			get { return gameObject.transform; }
		}

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public string tag
		{
			get { return gameObject.tag; }
			set { gameObject.tag = value; }
		}

		public Component GetComponent(Type type)
		{
			return gameObject.GetComponent(type);
		}

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public Component[] GetComponents(Type type)
		{
			return gameObject.GetComponents(type);
		}

		public Component GetComponentInChildren(Type type)
		{
			return gameObject.GetComponentInChildren(type);
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return gameObject.GetComponentsInChildren(type, false);
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return gameObject.GetComponentsInChildren<T>();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			return gameObject.GetComponentsInChildren(type, includeInactive);
		}

		public void SendMessage(string methodName)
		{
			gameObject.SendMessage(methodName);
		}

		public void SendMessage(string methodName, object value)
		{
			gameObject.SendMessage(methodName, value);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			gameObject.SendMessage(methodName, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			gameObject.SendMessage(methodName, value, options);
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

	public class Behaviour : Component
	{
		bool enabledSelf = true;
		internal bool live;

		public bool enabled
		{
			get { return enabledSelf; }
			set
			{
				enabledSelf = value;
				Engine.EnabledChanged(this);
			}
		}
	}
}
