/// <summary>
/// The game's four quality steps, in the order of Unity's quality indices 0 to 3; saved as an int
/// in PlayerPrefs, so the order must not change.
/// </summary>
public enum OurQualityLevel
{
	Fast,
	Good,
	Beautiful,
	Fantastic
}
