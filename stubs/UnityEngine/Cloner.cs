// Stand-in for Unity's Object.Instantiate: clones a GameObject hierarchy with its components as Unity's serialization
// does (a script's public fields; every field of an engine or plug-in holder), references into the original remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			// Only a GameObject or a component can be cloned here: any other Object fails this
			// cast, while Unity also instantiates other objects such as a ScriptableObject.
			GameObject source = ((ComponentAccess)original).go;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = CloneTree(source, null, map, pairs);
			clone.name = source.name + "(Clone)";
			clone.transform.localPos = position ?? source.transform.position;
			clone.transform.localRot = rotation ?? source.transform.rotation;
			foreach (KeyValuePair<Component, Component> p in pairs)
				CopyFields(p.Key, p.Value, map, Holder(p.Key.GetType()));
			foreach (KeyValuePair<Component, Component> p in pairs)
				Engine.ComponentAdded(p.Value);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			GameObject go = new GameObject(source.name);
			go.tag = source.tag;
			go.layer = source.layer;
			go.activeSelf = source.active;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPos = source.transform.localPos;
			go.transform.localRot = source.transform.localRot;
			go.transform.scale = source.transform.scale;
			if (parent != null)
				go.transform.SetParentRaw(parent);
			foreach (Component c in source.components.Skip(1))
			{
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				if (copy is Behaviour b)
					b.enabled = ((Behaviour)c).enabled;
				go.Attach(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (Transform child in source.transform.children)
				CloneTree(child.gameObject, go.transform, map, pairs);
			return go;
		}

		// Engine and plug-in holders keep their state in fields of any kind; game scripts are cloned as Unity serializes them.
		static bool Holder(Type type)
		{
			string assembly = type.Assembly.GetName().Name;
			return assembly == "UnityEngine" || assembly == "Plugins";
		}

		static void CopyFields(object source, object target, Dictionary<object, object> map, bool all, int depth = 0)
		{
			for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (all ? !typeof(Delegate).IsAssignableFrom(f.FieldType) : Serialized(f))
						f.SetValue(target, Copy(f.GetValue(source), map, all, depth));
		}

		static bool Serialized(FieldInfo f)
		{
			// Only public fields count here, so a private field marked SerializeField is not
			// copied, unlike Unity, which serializes it as well.
			return f.IsPublic && !f.IsInitOnly && !f.IsNotSerialized && Serializable(f.FieldType);
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.Namespace == "UnityEngine")
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
			if (t.IsGenericType)
				return t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]);
			return t.IsSerializable && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System"));
		}

		static object Copy(object value, Dictionary<object, object> map, bool all, int depth)
		{
			object mapped;
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
				return value;
			if (value is Object)
				return map.TryGetValue(value, out mapped) ? mapped : value;
			if (value is Array a)
			{
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(Copy(a.GetValue(i), map, all, depth), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object o in list)
					copy.Add(Copy(o, map, all, depth));
				return copy;
			}
			if (all)
			{
				if (!(value is IDictionary d))
					return value;
				IDictionary copy = (IDictionary)Activator.CreateInstance(value.GetType());
				foreach (DictionaryEntry e in d)
					copy[e.Key] = Copy(e.Value, map, all, depth);
				return copy;
			}
			if (value.GetType().IsValueType || value.GetType().Namespace == "UnityEngine")
				return value;
			if (depth >= 7)
				return null;
			Type type = value.GetType();
			object inner = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
				? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(value, inner, map, false, depth + 1);
			return inner;
		}
	}
}
