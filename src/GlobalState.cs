/// <summary>
/// Holds two static flags shared across the program; both start false until something assigns them.
/// </summary>
public class GlobalState
{
    private static bool doNetworking = false;

    public static bool DoNetworking
    {
        get { return doNetworking; }
        set { doNetworking = value; }
    }

    public static bool IsMultiplayerGamePublic { get; set; }
}
