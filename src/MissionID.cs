/// <summary>
/// Indices into QuestAlert.content for the alerts shown by name.
/// </summary>
public static class MissionID
{
	// The "loading" alert, shown while the chosen level loads.
	public const int CustomizeWolf = 4;
}
