// Stand-in for Unity's message dispatch by method name (SendMessage, Invoke, Awake/Update...) and for the Invoke scheduler.
using System;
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

		internal static object Invoke(object target, string name, object arg)
		{
			MethodInfo m = Find(target.GetType(), name, arg != null);
			if (m == null)
				return null;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		// Calls the method if the target has it; an exception is logged, as Unity does. Returns whether there was a method.
		internal static bool Call(object target, string name, object arg = null)
		{
			if (Find(target.GetType(), name, arg != null) == null)
				return false;
			try
			{
				object result = Invoke(target, name, arg);
				if (result is System.Collections.IEnumerator routine && target is MonoBehaviour mb)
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
			public float rate;
			public int frame;
		}

		static List<Entry> entries = new List<Entry>();

		internal static void Reset()
		{
			entries.Clear();
		}

		internal static void Add(MonoBehaviour owner, string name, float time, float rate)
		{
			entries.Add(new Entry { owner = owner, name = name, time = Time.exactTime + time, rate = rate, frame = Time.frameCount });
		}

		internal static void Cancel(MonoBehaviour owner, string name)
		{
			entries.RemoveAll(e => e.owner == (object)owner && (name == null || e.name == name));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string name)
		{
			return entries.Any(e => e.owner == (object)owner && e.name == name);
		}

		internal static void Run()
		{
			foreach (Entry e in entries.ToArray())
			{
				if (!entries.Contains(e) || e.frame >= Time.frameCount || Time.exactTime < e.time - 1e-6)
					continue;
				if (e.rate < 0 || e.owner.destroyed)
					entries.Remove(e);
				else
					e.time += Math.Max(e.rate, 1e-4f);
				if (e.owner.destroyed)
					continue;
				if (!Messages.Call(e.owner, e.name))
					Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
			}
		}
	}
}
