using UnityEngine;

/// <summary>
/// Finished has value 2, after GoToPup at 0 and Regurgitate at 1.
/// </summary>
public enum FeedPupStep
{
    GoToPup,
    Regurgitate,
    Finished
}
