// Stand-in for UnityEngine.ScriptableObject (Unity engine), written from the game's calls.
namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}
}
