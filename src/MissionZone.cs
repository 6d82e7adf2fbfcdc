using UnityEngine;

/// <summary>
/// The trigger area of a fixed mission site. While the local player is inside, the compass shows
/// the site's mission icon. A zone inside a stranger territory hands itself to that territory's
/// social arena, which clears the zone's scent trails when its encounter starts.
/// </summary>
public class MissionZone : MonoBehaviour
{
	public static bool elkTutorialShown;

	public FixedMissionType myMissionType;

	/// <summary>
	/// Scent trails that lead to this site.
	/// </summary>
	public GameObject[] scentTrails;

	GameObject fixedMission;

	public void Start()
	{
		// The arena sits beside the zone somewhere under the same territory, so each parent is
		// searched in turn.
		for (Transform t = transform; t != null; t = t.parent)
		{
			SocialController social = t.GetComponentInChildren<SocialController>();
			if (social != null)
			{
				social.SetMissionZone(this);
				break;
			}
		}

		// The site is the fixed mission this zone lies under.
		Missions missions = FindObjectOfType<Missions>();
		if (missions != null)
		{
			foreach (GameObject mission in missions.fixedMissions)
			{
				for (Transform t = transform; t != null && mission != null; t = t.parent)
				{
					if (t == mission.transform)
					{
						fixedMission = mission;
					}
				}
			}
		}
	}

	// Trigger messages reach disabled scripts too; a disabled zone no longer shows on the compass.
	public void OnTriggerEnter(Collider coll)
	{
		if (enabled && fixedMission != null && NetworkController.IsLocalPlayer(coll.transform))
		{
			CompassController.main.SetActiveMissionIcon(fixedMission);
		}
	}

	public void OnTriggerExit(Collider coll)
	{
		if (enabled && fixedMission != null && NetworkController.IsLocalPlayer(coll.transform))
		{
			CompassController.main.HideActiveMissionIcon(fixedMission);
		}
	}

	public void DestroyScentTrails()
	{
		foreach (GameObject trail in scentTrails)
		{
			if (trail != null)
			{
				Destroy(trail);
			}
		}
	}
}
