/// <summary>
/// The terrain quality presets, in the order of Unity's six quality levels (index 0 to 5).
/// </summary>
public enum LandscapeQualityLevel
{
	fastest,
	fast,
	simple,
	good,
	beautiful,
	fantastic
}
