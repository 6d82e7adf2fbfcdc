/*
 * Keeps rain effects over the main camera and switches particles and audio together. SetPrecip is
 * the single switch: it sets intensity, emission and the enabled state of renderers, emitters,
 * audio and this component. SetWeather either delays a start by three seconds or stops at once.
 */
using UnityEngine;

public class WeatherHelper : MonoBehaviour
{
	Transform camPos;
	Transform rainPos;
	Transform splashPos;
	
	public ParticleEmitter[] emitters;
	public ParticleRenderer[] renderers;
	
	public bool isWeather;
	public bool weatherEnabled = true;
	
	public float intensity = 1f;
	public int baseMaxParticles = 1000;

	
	public void Awake()
	{
		camPos = Camera.main.transform;
		
		rainPos = gameObject.transform;
		
		if( GameObject.Find("FX_Rain") )
		{
		    splashPos = GameObject.Find("FX_Spit").transform;
		    WeatherManager.Splash = splashPos;
		}
	}
	
	public void Start()
	{
		SetPrecip( isWeather, intensity );
	}
	
	public void Update()
	{
		// keep the rainPos over the main camera at all times
		rainPos.position = camPos.position;
		if( splashPos )
		{
		    // Only the height follows the camera, one unit below it; x and z stay as set.
		    splashPos.position = new Vector3( splashPos.position.x, camPos.position.y-1, splashPos.position.z );
		}
	}
	
	public void SetIntensity( float theIntensity )
	{
		// Intensity stays between 0.25 and 1, so precipitation is never fully faded by intensity
		// alone.
		theIntensity = Mathf.Clamp(theIntensity, 0.25f, 1f);
		
		intensity = theIntensity;
	}

	
	public void SetWeather( bool flag )
	{
		if(flag)
		{
			// Starting only when disabled avoids queuing another start while precipitation is
			// already running.
			if(!enabled)
				Invoke("StartPrecip", 3f);		
		}else
		{
			SetPrecip(false, intensity);
		}
		
	}
	
	public void SetPrecip( bool flag, float theIntensity )
	{
		// break out if we aren't allowed to do this
		if(weatherEnabled == false && flag == true)
			return;		
	
		isWeather = flag;
		SetIntensity( theIntensity );
		// Disabling the component also stops Update from following the camera.
		enabled = flag;
		
		// enable and disable components accordingly
		foreach( ParticleRenderer pr in renderers )
		{
			pr.enabled = flag;
		}
	
		foreach( ParticleEmitter pe in emitters )
		{
			// Emission is fixed at intensity times the base; 0.5 with 1000 gives 500 particles.
			pe.maxEmission = intensity * baseMaxParticles;
			pe.minEmission = intensity * baseMaxParticles;
			pe.enabled = flag;
		}
		
		if(flag)
		{
			if(audio)
				audio.Play();
		}else
		{	
			if(audio)
				audio.Stop();
		}
	}
	
	public void StartPrecip()
	{
		SetPrecip( true, intensity );
	}
}
