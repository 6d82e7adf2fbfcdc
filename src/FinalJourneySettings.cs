/*
 * Stores two serializable arrays of zone settings and exposes them, unchanged, through the base
 * type's overridden properties.
 */
using UnityEngine;

[System.Serializable]
public class FinalJourneySettings : FinalJourneySettings_ {

    public SourceAndDestination[] zonesToMove;
    public ZoneKicks[] strangerZonePlayerExits;


    #region impl

    public FinalJourneySettings() {}

    /// <summary>
    /// Array covariance returns the field itself, not a copy.
    /// </summary>
    public override SourceAndDestination_[] ZonesToMove {
        get { return zonesToMove; }
    }
    public override ZoneKicks_[] StrangerZonePlayerExits {
        get { return strangerZonePlayerExits; }
    }

    #endregion
}
