// Stand-in for UnityEngine.Resources: what the start program or a test registered, else a text asset from a file
// under <data directory>/Resources/, else a blank placeholder for missing art, else null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, List<Object>> registered = new Dictionary<string, List<Object>>();
		static readonly Dictionary<string, List<Object>> loaded = new Dictionary<string, List<Object>>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		// An untyped load that finds nothing gives a blank texture, as src loads its textures untyped;
		// a prefab (a GameObject or a component type) that nobody registered is null.
		public static Object Load(string path, Type type)
		{
			Object asset = Find(registered, path, type) ?? Find(loaded, path, type);
			if (asset != null)
			{
				return asset;
			}
			asset = type.IsAssignableFrom(typeof(TextAsset)) ? ReadTextAsset(path) : null;
			if (asset == null)
			{
				asset = Placeholder(Path.GetFileName(path), type);
			}
			if (asset != null)
			{
				Add(loaded, path, asset);
			}
			return asset;
		}

		// Forgets what was loaded from files and the placeholders; registered assets stay.
		public static void UnloadUnusedAssets()
		{
			loaded.Clear();
		}

		internal static void Register(string path, Object asset)
		{
			Add(registered, path, asset);
		}

		internal static void Reset()
		{
			registered.Clear();
			loaded.Clear();
		}

		static void Add(Dictionary<string, List<Object>> assets, string path, Object asset)
		{
			List<Object> list;
			if (!assets.TryGetValue(path, out list))
			{
				assets[path] = list = new List<Object>();
			}
			list.Insert(0, asset);
		}

		static Object Find(Dictionary<string, List<Object>> assets, string path, Type type)
		{
			List<Object> list;
			if (!assets.TryGetValue(path, out list))
			{
				return null;
			}
			foreach (Object asset in list)
			{
				if (type.IsInstanceOfType(asset))
				{
					return asset;
				}
				GameObject prefab = asset as GameObject;
				if (prefab != null && typeof(Component).IsAssignableFrom(type) && prefab.GetComponent(type) != null)
				{
					return prefab.GetComponent(type);
				}
			}
			return null;
		}

		static TextAsset ReadTextAsset(string path)
		{
			string file = Path.Combine(Engine.DataDirectory, "Resources", path);
			string folder = Path.GetDirectoryName(file);
			if (!Directory.Exists(folder))
			{
				return null;
			}
			string found = Directory.GetFiles(folder, Path.GetFileName(file) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
			return found == null ? null : new TextAsset(Path.GetFileName(path), File.ReadAllBytes(found));
		}

		static Object Placeholder(string name, Type type)
		{
			if (type == typeof(Object) || type == typeof(Texture) || type == typeof(Texture2D))
			{
				return new Texture2D(name);
			}
			if (type == typeof(Material))
			{
				return new Material(name);
			}
			if (type == typeof(AudioClip))
			{
				return new AudioClip(name, AudioClip.DefaultLength);
			}
			if (type == typeof(Mesh))
			{
				return new Mesh { name = name };
			}
			return null;
		}
	}
}
