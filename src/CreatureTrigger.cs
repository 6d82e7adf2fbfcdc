using UnityEngine;

/// <summary>
/// The trigger of a pickup encounter (a hare, a coyote, a grizzly, a cougar, a fox, or an elk
/// hunt). When a player enters it, it asks the mission manager, which tells it through
/// DoInstantiate whether to spawn its creature; the walkabout state also spawns one ahead of a
/// player and messages it the same way. While the encounter runs, the trigger checks every
/// checkInterval seconds that the creature is still alive and its player within maxPickupDistance
/// of it; when not, the encounter is cancelled and a creature still alive leaves with it. A
/// trigger fires once until it is reset (when the player rests); one the walkabout spawned goes
/// away when its encounter ends.
/// </summary>
public class CreatureTrigger : MonoBehaviour
{
	/// <summary>
	/// Which encounter this is: Hare, Coyote, Elk, Grizzly, Cougar or Fox.
	/// </summary>
	public CreatureType creatureType;
	/// <summary>
	/// The creature, or for an elk hunt the herd's Flock, spawned at the trigger.
	/// </summary>
	public GameObject creaturePrefab;
	public float maxPickupDistance = 80f;
	public float checkInterval = 1f;

	private GameObject triggerCreature;
	private Collider storedCollider;
	private GameObject creatureInstance;
	private bool armed = true;
	private bool pickupActive;
	private bool removeWhenDone;

	public void SetTriggerCreature(GameObject trig)
	{
		triggerCreature = trig;
	}

	/// <summary>
	/// The player's collider: the encounter lasts while it stays near the creature.
	/// </summary>
	public void SetCollider(Collider coll)
	{
		storedCollider = coll;
	}

	public void OnTriggerEnter(Collider coll)
	{
		if (!armed || coll.tag != "Player" || MissionFSM.main == null)
		{
			return;
		}
		armed = false;
		triggerCreature = coll.transform.root.gameObject;
		storedCollider = coll;

		MissionFSM mission = MissionFSM.main;
		switch (creatureType)
		{
		case CreatureType.Hare:
			mission.OnHareAreaTrigger(gameObject, triggerCreature);
			break;
		case CreatureType.Coyote:
			mission.OnCoyoteAreaTrigger(gameObject, triggerCreature);
			break;
		case CreatureType.Elk:
			mission.OnElkHuntAreaTrigger(gameObject, triggerCreature);
			break;
		case CreatureType.Grizzly:
			mission.OnGrizzlyAreaTrigger(gameObject);
			break;
		case CreatureType.Cougar:
			mission.OnCougarAreaTrigger(gameObject);
			break;
		case CreatureType.Fox:
			mission.OnFoxAreaTrigger(gameObject);
			break;
		default:
			armed = true;
			break;
		}
	}

	/// <summary>
	/// The mission manager's answer: spawn the creature, or go back to sleep and wait for the next
	/// player to come in.
	/// </summary>
	public void DoInstantiate(bool doit)
	{
		if (creatureInstance != null)
		{
			return;
		}
		if (!doit)
		{
			armed = true;
			return;
		}

		if (GlobalState.DoNetworking)
		{
			creatureInstance = PhotonNetwork.Instantiate("Prefabs/" + creaturePrefab.name, transform.position, transform.rotation, 0);
		}
		else
		{
			creatureInstance = (GameObject)Instantiate(creaturePrefab, transform.position, transform.rotation);
		}
		armed = false;
		pickupActive = true;
		InvokeRepeating("ProximityCheck", checkInterval, checkInterval);
	}

	/// <summary>
	/// Sent by the walkabout state a while after it spawned this pickup: from then on the trigger
	/// belongs to that one encounter.
	/// </summary>
	public void CheckProximity()
	{
		removeWhenDone = true;
		if (pickupActive)
		{
			ProximityCheck();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void ProximityCheck()
	{
		if (!pickupActive)
		{
			return;
		}
		if (CreatureAlive() && storedCollider != null
			&& Vector3.Distance(storedCollider.transform.position, creatureInstance.transform.position) <= maxPickupDistance)
		{
			return;
		}

		CancelPickUp();
		RemoveCreature();
		if (removeWhenDone)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Arms the trigger again, sending away a creature that is still alive; one the walkabout
	/// spawned goes away instead.
	/// </summary>
	public void ResetTrigger()
	{
		RemoveCreature();
		armed = true;
		if (removeWhenDone)
		{
			Destroy(gameObject);
		}
	}

	/// <summary>
	/// Ends the encounter with the mission manager, if one is running.
	/// </summary>
	public void CancelPickUp()
	{
		CancelInvoke("ProximityCheck");
		if (!pickupActive)
		{
			return;
		}
		pickupActive = false;
		MissionFSM mission = MissionFSM.main;
		if (mission == null)
		{
			return;
		}
		switch (creatureType)
		{
		case CreatureType.Hare:
			mission.CancelHarePickup(triggerCreature);
			break;
		case CreatureType.Coyote:
			mission.CancelCoyotePickup(triggerCreature);
			break;
		case CreatureType.Elk:
			mission.CancelElkHunt();
			break;
		case CreatureType.Grizzly:
			mission.CancelGrizzlyPickup(triggerCreature);
			break;
		case CreatureType.Cougar:
			mission.CancelCougarPickup(triggerCreature);
			break;
		case CreatureType.Fox:
			mission.CancelFoxPickup(triggerCreature);
			break;
		}
	}

	// A killed creature stays where it fell; a herd is alive while its flock lasts.
	bool CreatureAlive()
	{
		if (creatureInstance == null)
		{
			return false;
		}
		CreatureFSM creature = creatureInstance.GetComponent<CreatureFSM>();
		return creature == null || !creature.IsDead();
	}

	void RemoveCreature()
	{
		if (CreatureAlive())
		{
			Flock herd = creatureInstance.GetComponent<Flock>();
			if (herd != null)
			{
				herd.DestroyMembers();
			}
			Destroy(creatureInstance);
		}
		creatureInstance = null;
	}
}
