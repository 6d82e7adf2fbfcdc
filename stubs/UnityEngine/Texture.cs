// Stand-in for UnityEngine.Texture, Texture2D and their enums: blank placeholders that keep their size and the
// pixels the scripts set; nothing is drawn.
using System;

namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32 = 5,
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
	}

	public class Texture : Object
	{
		internal int m_width;
		internal int m_height;

		public int width
		{
			get { return m_width; }
		}

		public int height
		{
			get { return m_height; }
		}

		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		// The size of a texture that stands for missing art.
		internal const int PlaceholderSize = 64;

		readonly TextureFormat m_format;
		Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = width;
			m_height = height;
			m_format = format;
		}

		internal Texture2D(string name) : this(PlaceholderSize, PlaceholderSize)
		{
			this.name = name;
		}

		public TextureFormat format
		{
			get { return m_format; }
		}

		public void Apply()
		{
		}

		public void Apply(bool updateMipmaps)
		{
		}

		// Pixels never set are clear.
		public Color GetPixel(int x, int y)
		{
			if (pixels == null || m_width == 0 || m_height == 0)
			{
				return new Color(0f, 0f, 0f, 0f);
			}
			return pixels[Wrap(y, m_height) * m_width + Wrap(x, m_width)];
		}

		int Wrap(int i, int size)
		{
			if (wrapMode == TextureWrapMode.Clamp)
			{
				return Mathf.Clamp(i, 0, size - 1);
			}
			return ((i % size) + size) % size;
		}

		public Color[] GetPixels()
		{
			return pixels == null ? new Color[m_width * m_height] : (Color[])pixels.Clone();
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_width || y >= m_height)
			{
				return;
			}
			if (pixels == null)
			{
				pixels = new Color[m_width * m_height];
			}
			pixels[y * m_width + x] = color;
		}

		public void SetPixels(Color[] colors)
		{
			if (colors.Length < m_width * m_height)
			{
				throw new ArgumentException("Array size must be at least width*height");
			}
			pixels = new Color[m_width * m_height];
			Array.Copy(colors, pixels, pixels.Length);
		}

		// Takes the size from a PNG or JPEG header; other data leaves the texture as it was. Pixels are not decoded.
		internal void LoadImageBytes(byte[] data)
		{
			int w, h;
			if (PngSize(data, out w, out h) || JpegSize(data, out w, out h))
			{
				m_width = w;
				m_height = h;
				pixels = null;
			}
		}

		static bool PngSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24 || d[0] != 0x89 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G')
			{
				return false;
			}
			w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
			h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
			return true;
		}

		// Walks the JPEG segments to the first start-of-frame marker, which holds the height and width.
		static bool JpegSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8)
			{
				return false;
			}
			int i = 2;
			while (i + 9 < d.Length)
			{
				if (d[i] != 0xFF)
				{
					return false;
				}
				int marker = d[i + 1];
				if (marker == 0xFF)
				{
					i++;
					continue;
				}
				bool startOfFrame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
				if (startOfFrame)
				{
					h = (d[i + 5] << 8) | d[i + 6];
					w = (d[i + 7] << 8) | d[i + 8];
					return true;
				}
				i += 2 + ((d[i + 2] << 8) | d[i + 3]);
			}
			return false;
		}
	}
}
