/*
 * Serializable base for territory-marking settings: subclasses supply the marking levels, and
 * defaults set marks per wedge, mark lifetime and finished quality.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class MarkTerritorySettings_
{
	public abstract TerritoryMarkingLevels_[] MarkingLevels { get; }
	
	public int markingsPerWedge = 12;
	public int markLifetime = 840;
	public int finishedMarkQualityPercentage = 90;
}
