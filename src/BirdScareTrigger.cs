using UnityEngine;

[RequireComponent(typeof(PhotonView))]
[RequireComponent(typeof(Collider))]
public class BirdScareTrigger : Photon.MonoBehaviour
{
	public float growlMaxDistance;
	public float howlMaxDistance;
	public float delayBeforeVanishDueToRain = 5f;

	public CreatureType[] scaryAnimals;

	SphereCollider sphereCollider;
	bool vanishingDueToRain;
	float rainVanishTimer;

	
	public void Awake()
	{
		sphereCollider = GetComponent<SphereCollider>();
		// Scare range comes from this radius, so the required Collider must be a SphereCollider.
		sphereCollider.isTrigger = true;
	}

	public void OnTriggerEnter(Collider triggeredBy)
	{
		CreatureFSM creatureFsm = DetectionRegistry.GetCreatureFSM(triggeredBy.transform);
		// Only creatures whose type is listed in scaryAnimals scare birds; other colliders are
		// ignored.
		if (creatureFsm != null && System.Array.IndexOf(scaryAnimals, creatureFsm.GetCreatureType()) != -1)
		{
			Scare(transform.position, sphereCollider.radius);
		}
	}

	// Pass a more specific message through so the different types can have different range.
	public void Growled(Vector3 sourcePosition)
	{
		LoudNoiseMade(sourcePosition, growlMaxDistance);
	}

	public void Howled(Vector3 sourcePosition)
	{
		LoudNoiseMade(sourcePosition, howlMaxDistance);
	}

	// We have to RPC because this check only runs on master client--ordinary clients don't run
	// the list of enemies, instead they just get synced positions for everything.
	[RPC]
	public void LoudNoiseMade(Vector3 sourcePosition, float maxDistance)
	{
		if (GlobalState.DoNetworking && !PhotonNetwork.isMasterClient)
		{
			// Non-master clients only forward the noise, and the return stops a second local
			// scare.
			photonView.RPC("LoudNoiseMade", PhotonTargets.MasterClient, sourcePosition, maxDistance);
			return;
		}

		Scare(sourcePosition, maxDistance);
	}

	private void Scare(Vector3 sourcePosition, float maxDistance)
	{
		lb_BirdController birdController = LandscapeQualityManager.Main.GetBirdController();
		if (birdController != null && birdController.gameObject.activeSelf)
		{
			foreach (GameObject bird in birdController.AllBirds)
			{
				// Height is ignored, and birds exactly at maxDistance still flee.
				if (HelperFunctions.FlatDistance(sourcePosition, bird.transform.position) <= maxDistance)
				{
					bird.SendMessage("Flee");
				}
			}
		}
	}

	// Hide away due to rain.
	public void Update()
	{
		// ordinary clients shouldn't be running this.
		if (GlobalState.DoNetworking && !PhotonNetwork.isMasterClient)
			return;

		lb_BirdController birdController = LandscapeQualityManager.Main.GetBirdController();

		// Start rain timer
		if (!vanishingDueToRain && (birdController != null && birdController.gameObject.activeSelf) && WeatherManager.IsRaining)
		{
			// Birds flee within three times the radius first, e.g. radius 10 scares out to 30.
			Scare(transform.position, sphereCollider.radius * 3);
			vanishingDueToRain = true;
			// Hidden birds never restart this timer, since starting needs an active controller.
			rainVanishTimer = delayBeforeVanishDueToRain;
		}

		// Abort rain timer
		if (vanishingDueToRain && !WeatherManager.IsRaining)
		{
			vanishingDueToRain = false;
			birdController.gameObject.SetActive(true);
		}

		// decrement rain timer and escape if it gets to zero
		if (vanishingDueToRain && rainVanishTimer > 0)
		{
			rainVanishTimer -= Time.deltaTime;
			if (rainVanishTimer <= 0)
			{
				// vanish away due to rain
				birdController.gameObject.SetActive(false);
			}
		}
	}
}
