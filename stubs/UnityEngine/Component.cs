// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (Unity engine), written from the game's calls.
namespace UnityEngine
{
	public class Component : ComponentAccess
	{
		internal bool awoken, started;

		public GameObject gameObject
		{
			get { return go; }
		}

		public override string name
		{
			get { return go.name; }
			set { go.name = value; }
		}

		public string tag
		{
			get { return go.tag; }
			// Any string is accepted as a tag here; Unity rejects a tag that is not defined in its
			// tag list.
			set { go.tag = value; }
		}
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
