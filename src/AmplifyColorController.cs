using UnityEngine;

public class AmplifyColorController : MonoBehaviour
{
	public float weatherFadeDuration = 3f;

	public Texture2D grayscaleLutTexture;

	private AmplifyColorEffect amplifyColor;

	private bool grayscaleOn;

	private bool weatherOn;

	private Texture2D weatherLutTexture;

	private float weatherFadeRatio;

	private static AmplifyColorController main;

	private static AmplifyColorController Main
	{
		get
		{
			if (main == null)
			{
				main = FindObjectOfType<AmplifyColorController>();
			}
			return main;
		}
	}

	public void OnDisable()
	{
		// Clearing the cache lets Main search again for an active instance.
		main = null;
	}

	public void Awake()
	{
		amplifyColor = GetComponent<AmplifyColorEffect>();
		weatherOn = false;
		weatherFadeRatio = 1f;
	}

	public static void SetGrayscale(bool grayscaleOn)
	{
		Main.grayscaleOn = grayscaleOn;
	}

	public static void SetWeather(Texture2D weatherLutTexture, bool weatherOn)
	{
		Main.weatherLutTexture = weatherLutTexture;
		if (weatherOn != Main.weatherOn)
		{
			Main.weatherOn = weatherOn;
			Main.weatherFadeRatio = 0f;
		}
	}

	public void Update()
	{
		// After 1.5 s of a 3 s fade the ratio is 0.5; turning weather on makes BlendAmount fall
		// from 1 to 0, turning it off makes it rise from 0 to 1.
		weatherFadeRatio = Mathf.Clamp01(weatherFadeRatio + Time.deltaTime / weatherFadeDuration);
		if (grayscaleOn)
		{
			amplifyColor.LutTexture = grayscaleLutTexture;
			amplifyColor.BlendAmount = 0f;
		}
		else
		{
			amplifyColor.LutTexture = weatherLutTexture;
			amplifyColor.BlendAmount = ((!weatherOn) ? weatherFadeRatio : (1f - weatherFadeRatio));
		}
		// The effect is switched off once BlendAmount reaches 1, which is where a weather-off fade
		// ends.
		amplifyColor.enabled = amplifyColor.BlendAmount < 1f;
	}
}
