// Stand-in for UnityEngine.Application: a desktop player whose data lives under the engine's data directory.
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Application
	{
		internal static int loadedLevelIndex;
		internal static string loadedLevelNameValue = "";

		public static int loadedLevel
		{
			get { return loadedLevelIndex; }
		}

		public static string loadedLevelName
		{
			get { return loadedLevelNameValue; }
		}

		// Ends the frame, then loads the level (see Engine.LoadLevelNow).
		public static void LoadLevel(int index)
		{
			if (!Engine.HasLevel(index))
			{
				Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Engine.RequestLevel(index);
		}

		public static void LoadLevel(string name)
		{
			int index;
			if (!Engine.LevelIndex(name, out index))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Engine.RequestLevel(index);
		}

		/// <summary>
		/// Fixed values in this stub; Unity reports the real editor state and the platform that is
		/// running.
		/// </summary>
		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static bool isMobilePlatform
		{
			get { return false; }
		}

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.LinuxPlayer; }
		}

		public static string persistentDataPath
		{
			get
			{
				string path = Path.Combine(Engine.DataDirectory, "persistent");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static bool runInBackground { get; set; }
		/// <summary>
		/// This starts at 0 in this stub; Unity's default is -1, which means the platform's own
		/// frame rate.
		/// </summary>
		public static int targetFrameRate { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; }

		// The last address that OpenURL was given; a player with no browser only notes it.
		public static string lastOpenedURL { get; private set; }

		public static void OpenURL(string url)
		{
			lastOpenedURL = url;
			Debug.Log("OpenURL: " + url);
		}

		// Nothing is drawn, so a shot is a black PNG of the screen's size.
		public static void CaptureScreenshot(string filename)
		{
			Debug.Log("CaptureScreenshot: " + filename);
			byte[] rows = new byte[(Screen.width * 3 + 1) * Screen.height];
			MemoryStream pixels = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Fastest, true))
			{
				zlib.Write(rows, 0, rows.Length);
			}
			using (FileStream png = File.Create(filename))
			{
				png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
				PngChunk(png, "IHDR", BigEndian(Screen.width).Concat(BigEndian(Screen.height)).Concat(new byte[] { 8, 2, 0, 0, 0 }).ToArray());
				PngChunk(png, "IDAT", pixels.ToArray());
				PngChunk(png, "IEND", new byte[0]);
			}
		}

		static void PngChunk(Stream png, string type, byte[] data)
		{
			byte[] body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
				}
			}
			foreach (byte[] part in new[] { BigEndian(data.Length), body, BigEndian((int)~crc) })
			{
				png.Write(part, 0, part.Length);
			}
		}

		static byte[] BigEndian(int value)
		{
			return new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
		}

		public static void Quit()
		{
			Engine.Quit();
		}
	}
}
