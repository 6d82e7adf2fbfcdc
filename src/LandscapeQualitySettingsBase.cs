/*
 * Groups the six quality tiers, from fastest to fantastic, in an editable form and a serializable
 * base form. The two conversion methods work tier by tier through LandscapeQuality's own
 * conversions.
 */
using System;
using UnityEngine;

[Serializable]
public class LandscapeQualitySettingsBase
{
	public LandscapeQualityBase fastest;
	public LandscapeQualityBase fast;
	public LandscapeQualityBase simple;
	public LandscapeQualityBase good;
	public LandscapeQualityBase beautiful;
	public LandscapeQualityBase fantastic;
}

[Serializable]
public class LandscapeQualitySettings
{
	public LandscapeQuality fastest;
	public LandscapeQuality fast;
	public LandscapeQuality simple;
	public LandscapeQuality good;
	public LandscapeQuality beautiful;
	public LandscapeQuality fantastic;

	/// <summary>
	/// Builds a new base object from the six tiers.
	/// </summary>
	public LandscapeQualitySettingsBase PrepareForSerializer()
	{
		return new LandscapeQualitySettingsBase()
		{
			fastest					= fastest.PrepareForSerializer(),
			fast					= fast.PrepareForSerializer(),
			simple					= simple.PrepareForSerializer(),
			good					= good.PrepareForSerializer(),
			beautiful				= beautiful.PrepareForSerializer(),
			fantastic				= fantastic.PrepareForSerializer()
		};
	}
	
	/// <summary>
	/// Updates the existing tier objects in place rather than replacing them, so every tier must be
	/// non-null on both sides.
	/// </summary>
	public void UpdateFromSerializer(LandscapeQualitySettingsBase s)
	{
		fastest.UpdateFromSerializer(s.fastest);
		fast.UpdateFromSerializer(s.fast);
		simple.UpdateFromSerializer(s.simple);
		good.UpdateFromSerializer(s.good);
		beautiful.UpdateFromSerializer(s.beautiful);
		fantastic.UpdateFromSerializer(s.fantastic);
	}
}
