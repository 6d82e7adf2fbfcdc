/// <summary>
/// The episode whose game logic runs; None until a level sets one.
/// </summary>
public enum WQEpisode
{
    None,
    Ep1,
    Ep2
}
