// Stand-in for Unity's message dispatch by method name (SendMessage, Invoke, Awake/Update...) and for the Invoke scheduler.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static Dictionary<(Type, string, bool), MethodInfo> cache = new Dictionary<(Type, string, bool), MethodInfo>();

		internal static MethodInfo Find(Type type, string name, bool withArg)
		{
			MethodInfo found;
			if (cache.TryGetValue((type, name, withArg), out found))
				return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				MethodInfo[] ms = t.GetMethods(Flags).Where(m => m.Name == name && !m.IsGenericMethod && m.GetParameters().Length <= 1).ToArray();
				found = ms.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? ms.FirstOrDefault();
			}
			return cache[(type, name, withArg)] = found;
		}

		// Calls the method if the target has it (one that returns an IEnumerator runs as a coroutine); an exception is
		// logged, as Unity does. Returns whether there was a method.
		internal static bool Call(object target, string name, object arg = null)
		{
			MethodInfo m = Find(target.GetType(), name, arg != null);
			if (m == null)
				return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				if (m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null) is IEnumerator routine && target is MonoBehaviour mb)
					mb.StartCoroutine(routine);
			}
			catch (Exception e)
			{
				Engine.LogException(e);
			}
			return true;
		}
	}

	static class Invokes
	{
		class Entry
		{
			public MonoBehaviour owner;
			public string name;
			public double time;
			public int frame;
		}

		static List<Entry> entries = new List<Entry>();

		internal static void Reset()
		{
			entries.Clear();
		}

		internal static void Add(MonoBehaviour owner, string name, float time)
		{
			entries.Add(new Entry { owner = owner, name = name, time = Time.exactTime + time, frame = Time.frameCount });
		}

		internal static void Cancel(MonoBehaviour owner)
		{
			entries.RemoveAll(e => e.owner == (object)owner);
		}

		// An invoke is due from the frame after the call, once its time has come.
		internal static void Run()
		{
			foreach (Entry e in entries.ToArray())
			{
				if (!entries.Contains(e) || e.frame >= Time.frameCount || Time.exactTime < e.time - 1e-6)
					continue;
				entries.Remove(e);
				if (!e.owner.destroyed && !Messages.Call(e.owner, e.name))
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
			}
		}
	}
}
