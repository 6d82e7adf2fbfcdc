/*
 * Serializable fields configure a stranger-wolf prefab, triumph music, and howl and spawn
 * distances, while subclasses supply the zone arrays.
 */
using UnityEngine;
[System.Serializable()]
public abstract class FinalJourneySettings_
{
    public CreatureFSM strangerWolfBoidPrefab;
    public AudioClip triumphMusic;
    public float triumphVolume;
    public bool loopMusicOnFinish;
    public float minDistanceForFinalHowl;
    /// <summary>
    /// Starts at 10 unless serialized data overrides it.
    /// </summary>
    public float strangerSpawnDistance = 10f;

    public abstract SourceAndDestination_[] ZonesToMove { get; }
    public abstract ZoneKicks_[] StrangerZonePlayerExits { get; }
}
