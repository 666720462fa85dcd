// Stand-in for UnityEngine's script attributes (AddComponentMenu, RequireComponent, HideInInspector, SerializeField) and
// SendMessageOptions, written from the game's uses.
using System;

namespace UnityEngine
{
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;

		public RequireComponent(Type requiredComponent, Type requiredComponent2 = null, Type requiredComponent3 = null)
		{
			m_Type0 = requiredComponent;
			m_Type1 = requiredComponent2;
			m_Type2 = requiredComponent3;
		}
	}

	public sealed class HideInInspector : Attribute
	{
	}

	public sealed class SerializeField : Attribute
	{
	}

	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}
}
