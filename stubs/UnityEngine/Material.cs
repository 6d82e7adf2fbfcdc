// Stand-in for UnityEngine.Material and Shader: keep what the scripts set on them; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		internal Material(string name)
		{
			this.name = name;
		}

		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public Shader shader { get; set; }

		public void SetFloat(string propertyName, float value)
		{
			floats[propertyName] = value;
		}

		internal Material Instance()
		{
			Material copy = new Material(name + " (Instance)");
			copy.color = color;
			copy.mainTexture = mainTexture;
			copy.shader = shader;
			foreach (KeyValuePair<string, float> entry in floats)
			{
				copy.floats[entry.Key] = entry.Value;
			}
			return copy;
		}
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			// Always returns a new shader with the given name, unlike Unity, which gives null when
			// no shader of that name is found.
			return new Shader { name = name };
		}
	}
}
