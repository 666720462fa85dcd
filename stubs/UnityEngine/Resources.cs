// Stand-in for UnityEngine.Resources (Unity engine), written from the game's calls: assets registered by the host
// (Engine.RegisterResource), or text files under Engine.resourcesFolder as TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static Dictionary<string, TextAsset> texts = new Dictionary<string, TextAsset>(StringComparer.OrdinalIgnoreCase);

		internal static void Reset()
		{
			texts.Clear();
		}

		public static Object Load(string path)
		{
			Object asset;
			if (Engine.resources.TryGetValue(path, out asset))
				return asset;
			TextAsset text;
			if (texts.TryGetValue(path, out text))
				return text;
			string dir = Path.Combine(Engine.resourcesFolder, Path.GetDirectoryName(path) ?? "");
			string name = Path.GetFileName(path);
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) : null;
			if (file == null)
				return null;
			text = new TextAsset(File.ReadAllText(file));
			text.name = name;
			return texts[path] = text;
		}

		public static Object Load(string path, Type type)
		{
			Object asset = Load(path);
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
				return go.GetComponent(type);
			return type.IsInstanceOfType(asset) ? asset : null;
		}

		/// <summary>
		/// Unity's UnloadUnusedAssets returns an AsyncOperation and frees unreferenced assets; this
		/// one returns nothing and frees nothing, so cached text assets stay until Reset.
		/// </summary>
		public static void UnloadUnusedAssets()
		{
		}
	}
}
