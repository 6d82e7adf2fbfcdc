/// <summary>
/// Saved as an int and sent as the room's game_type: 0 is Pack Life, 1 is Raise Pups. A joining client
/// reads 0 as Free and 1 as SoloFindMate, which name the same two modes.
/// </summary>
public enum MultiplayerGameType
{
    PackLife = 0,
    RaisePups = 1,
    Free = PackLife,
    SoloFindMate = RaisePups
}
