/*
 * Scales a particle effect's emission to the current quality level, working with either a
 * ParticleSystem or a legacy ParticleEmitter on the same object. Start stores the starting
 * emission values, then SetParticleReduction multiplies them by the PlatformProfile whose
 * qualitySetting matches the active level; it runs again whenever QualityMenu raises
 * QualityLevelChanged while enabled.
 */
using UnityEngine;

public class ParticleReducer : MonoBehaviour 
{
	bool shurikenSystem = false;
	ParticleEmitter emitter;
	ParticleSystem system;
	public PlatformProfile[] platformProfiles;
	
	[System.Serializable]
	public class PlatformProfile
	{
		public QualityLevel qualitySetting;
		public float minEnergyMultiplier;
		public float maxEnergyMultiplier;
		public float minEmissionMultiplier;
		public float maxEmissionMultiplier;
		public float emissionRateMultiplier;
	}
	
	/// <summary>
	/// These starting values are stored once in Start, so repeated quality changes scale from them
	/// rather than compounding.
	/// </summary>
	float initialMinEnergy = 1;
	float initialMaxEnergy = 1;
	float initialMinEmission = 1;
	float initialMaxEmission = 1;
	float initialEmissionRate = 1;
	int initialMaxParticles;
	
	// Use this for initialization
	void Start () 
	{
		system = gameObject.GetComponent<ParticleSystem>();
		emitter = gameObject.GetComponent<ParticleEmitter>();
		
		shurikenSystem = system != null;
	
		if (shurikenSystem)
		{
			initialEmissionRate = system.emissionRate;
			initialMaxParticles = system.maxParticles;
		}
		else if (emitter != null)
		{
			initialMinEmission = emitter.minEmission;
			initialMaxEmission = emitter.maxEmission;
		}
		
		
		SetParticleReduction( );
	}
	
	void OnEnable( )
	{
		QualityMenu.QualityLevelChanged += SetParticleReduction;
	}
	void OnDisable( )
	{
		QualityMenu.QualityLevelChanged -= SetParticleReduction;
	}
	
	void SetParticleReduction()
	{
		var level = (QualityLevel)QualitySettings.GetQualityLevel();
		PlatformProfile profile = null; 
		if (platformProfiles != null)
			profile = System.Array.Find<PlatformProfile>(platformProfiles, x => x.qualitySetting == level);
		else
			Debug.LogWarning("Platform profiles in the particleReducer not filled out on: " + gameObject.name);
		
		if (profile != null)
		{
			if (shurikenSystem)
			{
				system.emissionRate = initialEmissionRate * profile.emissionRateMultiplier;
				// initialMaxEmission stays 1 on this path, so for example 100 max particles with
				// maxEmissionMultiplier 0.5 gives 50, and the int cast truncates any fraction.
				system.maxParticles = (int)(initialMaxParticles * (initialMaxEmission * profile.maxEmissionMultiplier));
			}
			else if (emitter != null)
			{
				emitter.minEmission = initialMinEmission * profile.minEmissionMultiplier;
				emitter.maxEmission = initialMaxEmission * profile.maxEmissionMultiplier;
			}
		}
	}
}
