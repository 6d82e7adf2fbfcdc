/*
 * Spawns a prefab at this trigger's position when an object with the set tag enters. Spawning
 * needs the cooldown to be met, a random roll within the rain or sunny odds, a matching snow or
 * no-snow setting, and, at midnight, spawnAtNight. Update advances the cooldown timer.
 */
using UnityEngine;

public class TriggerInstantiator : MonoBehaviour 
{
	[Tooltip("The game object to instantiate")]
	public GameObject prefab;

	[Tooltip("The minimum number of seconds that must elapse before the next instantiation.")]
	public float delayBetweenSpawns = 0f;
	
	[Tooltip("A random value between 0 and 1 is chosen and if it's higher than odds then ignore the collision.")]
	public float oddsOfSpawning = 0.5f;
	public float oddsOfSpawningSunny = 0.5f;
	public float oddsOfSpawningRain = 0.5f;

	public bool spawnAtWinter = false;
	public bool spawnOutsideWinter = false;
	public bool spawnAtNight = false;
	
	[Tooltip("Only objects with this tag will cause the prefab to be instantiated.")]
	public string tagToUse = "Player";
	
	float delayTimer = 0f;
	
	void Start()
	{
		// Starting the timer full lets the very first qualifying entry spawn right away.
		delayTimer = delayBetweenSpawns;
	}	
	
	void OnTriggerEnter (Collider other)
	{
		if(other.tag != tagToUse)
			return;
		
		if(delayTimer < delayBetweenSpawns)
			return;
		
		var chance = UnityEngine.Random.value;
		
		var localOdds = WeatherManager.IsRaining? oddsOfSpawningRain : oddsOfSpawningSunny;
		
		// For example, while it is raining with oddsOfSpawningRain at 0.5, a roll of 0.3 goes on
		// and a roll of 0.8 stops. A failed roll leaves the timer untouched.
		if(chance <= localOdds)
		{				
			if(LandscapeQualityManager.Main.IsTerrainSnowy())
			{
				if(!spawnAtWinter)
				{
					return;	
				}	
			}
			else
			{
				if(!spawnOutsideWinter)
				{
					return;	
				}				
			}

			if(!spawnAtNight)
			{
				if( TimeOfDayManager.currentDayTime == TimeOfDayManager.DayTime.midnight )
				{
					return;	
				}			
			}
			
			GameObject clone = Instantiate(prefab, transform.position, transform.rotation) as GameObject;		
			// Restarting the timer makes later entries wait delayBetweenSpawns seconds.
			delayTimer = 0f;	
		}
	}
	
	void Update()
	{
		// Clamps the timer at the delay, so OnTriggerEnter's check passes until the next spawn
		// resets it.
		if(delayTimer >= delayBetweenSpawns)
			delayTimer = delayBetweenSpawns;	
		else
			delayTimer += Time.deltaTime;	
	}
}
