// Stand-in for UnityEngine.QualitySettings and the old QualityLevel enum: keep the level and settings the scripts choose.
namespace UnityEngine
{
	public enum QualityLevel
	{
		Fastest = 0,
		Fast = 1,
		Simple = 2,
		Good = 3,
		Beautiful = 4,
		Fantastic = 5,
	}

	public static class QualitySettings
	{
		/// <summary>
		/// Unity starts at the level chosen in the project's quality settings, but this stub starts
		/// every run at Good.
		/// </summary>
		const QualityLevel DefaultLevel = QualityLevel.Good;

		public static QualityLevel currentLevel { get; set; } = DefaultLevel;
		public static int masterTextureLimit { get; set; }
		public static float shadowDistance { get; set; } = 150f;

		public static int GetQualityLevel()
		{
			return (int)currentLevel;
		}

		public static void SetQualityLevel(int index)
		{
			currentLevel = (QualityLevel)Mathf.Clamp(index, (int)QualityLevel.Fastest, (int)QualityLevel.Fantastic);
		}

		internal static void Reset()
		{
			currentLevel = DefaultLevel;
			masterTextureLimit = 0;
			shadowDistance = 150f;
		}
	}
}
