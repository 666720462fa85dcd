using UnityEngine;

// Debug drawing of the line-of-sight tests; made on first use, as no scene holds it
public class DebugUtils : MonoBehaviour
{
	private static DebugUtils _instance;

	public static DebugUtils instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (DebugUtils)new GameObject("DebugUtils").AddComponent(typeof(DebugUtils));
			}
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	// Nothing draws gizmos outside the editor, so there are none to clear
	public void ClearGizmos()
	{
	}
}
