using UnityEngine;

public class CougarPerch : MonoBehaviour
{
	public float spawnDistance;

	public float despawnDistance;

	public float spawnProbabilityDawn;

	public float spawnProbabilityAfternoon;

	public float spawnProbabilityDusk;

	public float spawnProbabilityNight;

	public CougarPerchedFSM cougarPrefab;

	public Collider blockerCollider;

	private MissionFSM missionFSM;

	private CougarPerchedFSM cougar;

	private bool hasPlayerInside;

	public void Awake()
	{
		missionFSM = FindObjectOfType<MissionFSM>();
	}

	public void Update()
	{
		if (GlobalState.DoNetworking && !PhotonNetwork.isMasterClient)
		{
			return;
		}
		float closestPlayerDistance;
		NetworkController.GetClosestPlayer(base.transform.position, out closestPlayerDistance);
		float spawnProbability;
		switch (TimeOfDayManager.currentDayTime)
		{
		case TimeOfDayManager.DayTime.dawn:
			spawnProbability = spawnProbabilityDawn;
			break;
		case TimeOfDayManager.DayTime.afternoon:
			spawnProbability = spawnProbabilityAfternoon;
			break;
		case TimeOfDayManager.DayTime.dusk:
			spawnProbability = spawnProbabilityDusk;
			break;
		default:
			spawnProbability = spawnProbabilityNight;
			break;
		}
		if (closestPlayerDistance < spawnDistance)
		{
			if (cougar == null && !hasPlayerInside && Random.value < spawnProbability && !missionFSM.TooManyCougarsInTheWorld())
			{
				if (!GlobalState.DoNetworking)
				{
					cougar = Object.Instantiate(cougarPrefab, base.transform.position, base.transform.rotation) as CougarPerchedFSM;
				}
				else
				{
					// Photon instantiates by resource path, so the prefab must be reachable under
					// Prefabs/ with the same name.
					cougar = PhotonNetwork.Instantiate("Prefabs/" + cougarPrefab.name, base.transform.position, base.transform.rotation, 0).GetComponent<CougarPerchedFSM>();
				}
				Collider[] componentsInChildren = cougar.GetComponentsInChildren<Collider>();
				// Every collider on the spawned cougar is set to ignore collisions with the
				// blocker collider.
				foreach (Collider otherCollider in componentsInChildren)
				{
					Physics.IgnoreCollision(blockerCollider, otherCollider);
				}
			}
			hasPlayerInside = true;
		}
		// Between the two distances neither branch runs, so a spawned cougar stays and no new roll
		// happens.
		if (closestPlayerDistance > despawnDistance)
		{
			if (hasPlayerInside && cougar != null)
			{
				cougar.Despawn();
				cougar = null;
			}
			hasPlayerInside = false;
		}
	}
}
