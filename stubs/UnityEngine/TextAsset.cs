// Stand-in for UnityEngine.TextAsset: the text and bytes of a data file.
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_bytes;

		public TextAsset(string text) : this("", Encoding.UTF8.GetBytes(text))
		{
		}

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_bytes = bytes;
		}

		public byte[] bytes
		{
			get { return m_bytes; }
		}

		// UTF-8, or what a byte order mark says.
		public string text
		{
			get
			{
				using (StreamReader reader = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true))
				{
					return reader.ReadToEnd();
				}
			}
		}
	}
}
