// Stand-in for UnityEngine.AssetBundle: a zip of text assets, each found by its entry's name without extension.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();

		AssetBundle()
		{
		}

		// The bundle in a downloaded zip; null if the data is not a zip.
		internal static AssetBundle FromBytes(byte[] zip)
		{
			AssetBundle bundle = new AssetBundle();
			try
			{
				using (ZipArchive archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
				{
					foreach (ZipArchiveEntry entry in archive.Entries)
					{
						if (entry.Name.Length == 0)
						{
							continue;
						}
						using (Stream s = entry.Open())
						using (MemoryStream m = new MemoryStream())
						{
							s.CopyTo(m);
							string name = Path.GetFileNameWithoutExtension(entry.Name);
							if (!bundle.entries.ContainsKey(name))
							{
								bundle.entries[name] = m.ToArray();
							}
						}
					}
				}
			}
			catch (InvalidDataException)
			{
				return null;
			}
			return bundle;
		}

		public Object Load(string name)
		{
			return Load(name, typeof(Object));
		}

		public Object Load(string name, Type type)
		{
			byte[] data;
			if (!type.IsAssignableFrom(typeof(TextAsset)) || !entries.TryGetValue(name, out data))
			{
				return null;
			}
			return new TextAsset(name, data);
		}
	}
}
