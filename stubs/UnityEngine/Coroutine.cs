// Stand-in for UnityEngine.Coroutine, WaitForSeconds, WaitForEndOfFrame (Unity engine), and the
// coroutine scheduler of Unity's player loop, written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame
	{
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done, endOfFrame;
		internal int resumeFrame;
		internal double resumeTime;
		internal Coroutine waitFor;
	}

	static class Coroutines
	{
		internal static List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			running.Add(c);
			Step(c);
			return c;
		}

		internal static void Stop(MonoBehaviour owner)
		{
			foreach (Coroutine c in running)
				if (c.owner == (object)owner)
					c.done = true;
		}

		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator top = c.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Engine.LogException(e);
					Finish(c);
					return;
				}
				if (c.done)
					return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count == 0)
					{
						Finish(c);
						return;
					}
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					c.stack.Push(nested);
					continue;
				}
				c.resumeFrame = Time.frameCount + 1;
				c.resumeTime = 0;
				c.endOfFrame = y is WaitForEndOfFrame;
				if (c.endOfFrame && !Engine.inEndOfFrame)
					c.resumeFrame = Time.frameCount;
				if (y is WaitForSeconds w)
					c.resumeTime = Time.exactTime + w.seconds;
				if (y is Coroutine other && !other.done)
					c.waitFor = other;
				return;
			}
		}

		static void Finish(Coroutine c)
		{
			c.done = true;
			foreach (Coroutine w in running.ToArray())
				if (w.waitFor == c)
				{
					w.waitFor = null;
					Step(w);
				}
		}

		internal static void Run(bool endOfFrame)
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (c.done || c.endOfFrame != endOfFrame)
					continue;
				// Here only destruction ends a coroutine; Unity also stops a behaviour's
				// coroutines when its game object is deactivated.
				if (c.owner.destroyed)
					c.done = true;
				else if (c.waitFor != null)
				{
					if (!c.waitFor.done)
						continue;
					c.waitFor = null;
					Step(c);
				}
				else if (Time.frameCount >= c.resumeFrame && Time.exactTime >= c.resumeTime - 1e-6)
					Step(c);
			}
			running.RemoveAll(c => c.done);
		}
	}
}
