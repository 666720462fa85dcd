// Stand-in for UnityEngine.Object (Unity engine), written from the game's calls.
namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		/// <summary>
		/// Ids here are positive and count up from 1 in creation order; Unity gives negative ids to
		/// objects created at run time.
		/// </summary>
		int id = ++nextId;
		internal bool destroyed;
		string objName = "";

		public virtual string name
		{
			get { return objName; }
			set { objName = value; }
		}

		public HideFlags hideFlags;

		public int GetInstanceID()
		{
			return id;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object o)
		{
			return (o == null || o is Object) && this == (o as Object);
		}

		public override int GetHashCode()
		{
			return id;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return o != null;
		}

		public static void Destroy(Object obj)
		{
			if (obj != null)
				Engine.ScheduleDestroy(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (target is ComponentAccess a)
				a.transform.root.gameObject.dontDestroy = true;
		}

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, position, rotation);
		}
	}
}
