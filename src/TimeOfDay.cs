using UnityEngine;

/// <summary>
/// The lighting and weather preset of one time of day, as TimeOfDayManager applies it: sun angles,
/// fog, ambient and sun light for clear and for weather, the ambient sound, and the colour
/// correction and colour grading used in weather.
/// </summary>
[System.Serializable]
public class TimeOfDay
{
	public float sunElevation;
	public float sunHeading;

	public Color globalFogColor;
	public Color ambientColor;
	public Color ambientColorWeather;
	public Color sunColor;
	public Color sunColorWeather;
	public float sunShadowStrength;
	public float sunShadowStrengthWeather;
	public float sunIntensity;
	public float sunIntensityWeather;

	public AudioFader ambientAudioRoot;
	public ColorCorrectionCurves weatherColorCorrex;
	public Texture2D amplifyColorTextureWeather;
}
