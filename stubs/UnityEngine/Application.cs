// Stand-in for UnityEngine.Application: a desktop player whose data lives under the engine's data directory.
using System.IO;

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
		public static int targetFrameRate { get; set; }
		public static ThreadPriority backgroundLoadingPriority { get; set; }

		// The last address that OpenURL was given; a player with no browser only notes it.
		public static string lastOpenedURL { get; private set; }

		public static void OpenURL(string url)
		{
			lastOpenedURL = url;
			Debug.Log("OpenURL: " + url);
		}

		public static void CaptureScreenshot(string filename)
		{
			Debug.Log("CaptureScreenshot: " + filename);
		}

		public static void Quit()
		{
			Engine.Quit();
		}
	}
}
