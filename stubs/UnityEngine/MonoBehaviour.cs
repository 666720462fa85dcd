// Stand-in for UnityEngine.MonoBehaviour (Unity engine), written from the game's calls.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine);
		}

		// Unity stops by name only the coroutines started by name, and the game starts none so.
		public void StopCoroutine(string methodName)
		{
		}

		public void StopAllCoroutines()
		{
			Coroutines.Stop(this);
		}

		public void Invoke(string methodName, float time)
		{
			Invokes.Add(this, methodName, time);
		}

		public void CancelInvoke()
		{
			Invokes.Cancel(this);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
