/// <summary>
/// Compared as an int with PlayerRest.TODIndex, so it follows PlayerRest.TOD: dawn 0 to night 3.
/// </summary>
public enum ENV_TimeOfDay
{
    DAWN,
    DAY,
    DUSK,
    NIGHT
}
