/*
 * Serializable settings holding an inspector array of concrete marking levels, exposed through the
 * overridden MarkingLevels property.
 */
using UnityEngine;

[System.Serializable]
public class MarkTerritorySettings : MarkTerritorySettings_
{
    public TerritoryMarkingLevels[] markingLevels;
	public MarkTerritorySettings(){
		
	}

	public override TerritoryMarkingLevels_[] MarkingLevels {
		get {
			return this.markingLevels;
		}
	}
}
