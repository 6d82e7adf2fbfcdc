// Stand-in for UnityEngine.Time: a fixed step of 1/60 s a frame, scaled by timeScale, so that every run repeats exactly.
namespace UnityEngine
{
	public static class Time
	{
		static float levelLoadTime;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get; set; }
		public static float fixedDeltaTime { get; set; }
		/// <summary>
		/// Stored only: Advance ignores it, while Unity makes each frame step 1/captureFramerate
		/// seconds of game time.
		/// </summary>
		public static int captureFramerate { get; set; }

		public static float timeSinceLevelLoad
		{
			get { return time - levelLoadTime; }
		}

		static Time()
		{
			Reset();
		}

		internal static void Reset()
		{
			time = 0f;
			deltaTime = 0f;
			unscaledDeltaTime = 0f;
			frameCount = 0;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
			levelLoadTime = 0f;
		}

		internal static void Advance()
		{
			frameCount++;
			unscaledDeltaTime = Engine.FrameTime;
			deltaTime = Engine.FrameTime * timeScale;
			time += deltaTime;
		}

		internal static void LevelLoaded()
		{
			levelLoadTime = time;
		}
	}
}
