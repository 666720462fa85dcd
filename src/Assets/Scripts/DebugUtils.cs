using UnityEngine;

// Debug drawing of the line-of-sight tests
public class DebugUtils
{
	public static DebugUtils instance = new DebugUtils();

	// Nothing draws gizmos outside the editor, so there are none to clear
	public void ClearGizmos()
	{
	}
}
