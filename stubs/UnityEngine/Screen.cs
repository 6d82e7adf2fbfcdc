// Stand-in for UnityEngine.Screen, SystemInfo and SleepTimeout: a fixed desktop of 1280x720 and plain desktop values.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width
		{
			get { return 1280; }
		}

		public static int height
		{
			get { return 720; }
		}

		/// <summary>
		/// Only stores the flag here, while Unity's setter also locks and hides the cursor.
		/// </summary>
		public static bool lockCursor { get; set; }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		internal static void Reset()
		{
			lockCursor = false;
			sleepTimeout = SleepTimeout.SystemSetting;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string graphicsDeviceName
		{
			get { return "Generic Desktop Graphics"; }
		}

		public static string graphicsDeviceVersion
		{
			get { return "OpenGL 4.5"; }
		}

		// In megabytes.
		public static int systemMemorySize
		{
			get { return 8192; }
		}
	}
}
