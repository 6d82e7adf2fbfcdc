using UnityEngine;

[RequireComponent(typeof(RavenController))]
public class RavenController : Photon.MonoBehaviour
{
	public GameObject landingSpotController; // assign this to the object whose script is named LandingSpotController
	public GameObject crowFlockRoot;
	public Carcass carcass;
	public float foodEatenPerSecond;
	public float estimatedLandingDuration;

	private CreatureSenses creatureSenses;
	private bool landingOrLanded = false;
	private float landTimer;


	public float forcedCheckInterval = 3;
	public float deactivationDistance = 200;

	public void Awake()
	{
		creatureSenses = GetComponent<CreatureSenses>();
		// Starts as landed so the first Update only scares the flock if a threat or a vanishing
		// carcass is already present.
		landingOrLanded = true;
	}

	public void Start()
	{
		// Only have master client deal with RPCs
		// so we don't have clients telling ravens
		// to do things that the master doesn't agree with
		if (GlobalState.DoNetworking && !PhotonNetwork.isMasterClient)
			return;

		float cedist;
		if (creatureSenses.GetClosestEnemy(out cedist) == null)
		{
			LandAll();
		}
		// Resends the current state every interval, so a client that missed an RPC catches up
		// within forcedCheckInterval seconds.
		InvokeRepeating("ForcedCheck", forcedCheckInterval, forcedCheckInterval);
	}

	public void Update()
	{
		float closestPlayerDist;
		NetworkController.GetClosestPlayer(transform.position, out closestPlayerDist);

		// Every client runs this line before the master check, so each hides the flock locally at
		// midnight or when no player is within deactivationDistance.
		crowFlockRoot.SetActive(!TimeOfDayManager.currentDayTime.Equals(TimeOfDayManager.DayTime.midnight) 
			&& closestPlayerDist <= deactivationDistance);

		// Only have the master client deal with this logic...
		// The RPCs will deal with the clients.  Also, the master
		// will stop controlling the birds if nobody is looking at them.
		if (GlobalState.DoNetworking && !PhotonNetwork.isMasterClient)
			return;

		if (crowFlockRoot.activeSelf)
		{
			float distance;
			CreatureFSM closestPredator = creatureSenses.GetClosestEnemy(out distance);
			bool threatened = closestPredator != null;

			if (landingOrLanded)
			{
				if (threatened || carcass.vanishing)
				{
					landingOrLanded = false;
					ScareAll();
				}
			}
			else
			{
				if (!threatened && !carcass.vanishing)
				{
					landingOrLanded = true;
					landTimer = estimatedLandingDuration;
					LandAll();
				}
			}
		}
		if (landingOrLanded)
		{
			if (crowFlockRoot.activeSelf)
			{
				// Eating waits until the estimated landing time has passed; with a 2 second
				// estimate, food only starts to drop 2 seconds after LandAll.
				landTimer -= Time.deltaTime;
				if (landTimer <= 0)
				{
					// Scaled by frame time, so with foodEatenPerSecond at 4 a 0.5 second frame
					// eats 2 units.
					carcass.Eat(foodEatenPerSecond * Time.deltaTime);
				}
			}
		}
	}

	void ForcedCheck()
	{
		// This forces one-off RPCs
		// Sometimes my LandAll and ScareAll RPCs seem not to
		// get through, especially when starting and stopping
		// games.  This might help fix that.  If it truly is
		// unnecessary, the only effects are potential added
		// network bandwidth usage.
		if (landingOrLanded)
			LandAll();
		else
			ScareAll();
	}

	[RPC]
	public void ScareAll()
	{
		landingSpotController.SendMessage("ScareAll");
		// Only the master forwards, so a client running the received RPC does not send it back
		// out.
		if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
			photonView.RPC("ScareAll", PhotonTargets.Others);
	}
	[RPC]
	public void LandAll()
	{
		landingSpotController.SendMessage("LandAll");
		if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
			photonView.RPC("LandAll", PhotonTargets.Others);
	}
}
