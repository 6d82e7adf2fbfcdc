using System;
using UnityEngine;

/// <summary>
/// One marking level: from minExperience up, a pee mark or howl counts for its multiplier,
/// which goes from the center value at the den to the edge value at the territory border.
/// </summary>
[Serializable]
public class TerritoryMarkingLevels_
{
	public int minExperience;
	public float peeCenterMultiplier = 1f;
	public float peeEdgeMultiplier = 1f;
	public float howlCenterMultiplier = 1f;
	public float howlEdgeMultiplier = 1f;

	/// <summary>
	/// The level with the highest minExperience not above the experience. Below every level the
	/// lowest one applies; with no levels, marks count at 1.
	/// </summary>
	public static TerritoryMarkingLevels_ GetMarkingLevelForExperience(TerritoryMarkingLevels_[] levels, int experience)
	{
		TerritoryMarkingLevels_ reached = null;
		TerritoryMarkingLevels_ lowest = null;
		foreach (TerritoryMarkingLevels_ level in levels)
		{
			if (lowest == null || level.minExperience < lowest.minExperience)
			{
				lowest = level;
			}
			if (level.minExperience <= experience && (reached == null || level.minExperience > reached.minExperience))
			{
				reached = level;
			}
		}
		if (reached != null)
		{
			return reached;
		}
		return lowest != null ? lowest : new TerritoryMarkingLevels_();
	}

	/// <param name="distanceRatio">0 at the territory center, 1 at its border.</param>
	public float HowlMultiplierForDistance(float distanceRatio)
	{
		return Mathf.Lerp(howlCenterMultiplier, howlEdgeMultiplier, distanceRatio);
	}

	/// <param name="distanceRatio">0 at the territory center, 1 at its border.</param>
	public float PeeMultiplierForDistance(float distanceRatio)
	{
		return Mathf.Lerp(peeCenterMultiplier, peeEdgeMultiplier, distanceRatio);
	}
}
