// Stand-in for UnityEngine.MonoBehaviour (Unity engine), written from the game's calls.
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			return Coroutines.Start(this, (IEnumerator)Messages.Invoke(this, methodName, value), methodName);
		}

		public void StopCoroutine(string methodName)
		{
			Coroutines.Stop(this, c => c.methodName == methodName);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Coroutines.Stop(this, c => c.routine == routine);
		}

		public void StopAllCoroutines()
		{
			Coroutines.Stop(this, c => true);
		}

		public void Invoke(string methodName, float time)
		{
			Invokes.Add(this, methodName, time, -1f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Invokes.Add(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			Invokes.Cancel(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			Invokes.Cancel(this, methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return Invokes.IsInvoking(this, methodName);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}
}
