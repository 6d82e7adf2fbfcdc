using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A herd or pack: it spawns numberOfMembers of memberPrefab around itself in its spawnPattern,
/// gives each member's Boid this flock, and keeps the list its members steer by (alignment,
/// cohesion, separation). The flock object is the herd's home: members that stray too far from it
/// regroup to it. An elk herd is the elk hunting ground and gathers when the rain comes. When the
/// last member is gone, the flock goes too.
/// </summary>
public class Flock : MonoBehaviour
{
	public delegate void FlockSpawnedCallback();

	public GameObject memberPrefab;
	public int numberOfMembers = 5;
	public FlockSpawnPattern spawnPattern;
	public float spacing = 3f;
	/// <summary>
	/// Spawns one member a frame rather than all at once.
	/// </summary>
	public bool spreadOverFrames = true;
	/// <summary>
	/// Called once every member has been spawned.
	/// </summary>
	public FlockSpawnedCallback flockSpawned;

	private List<Boid> members = new List<Boid>();
	private bool spawned;
	private bool elkHerd;

	public List<Boid> Members
	{
		get { return members; }
	}

	public void DisableSpreadOverFrames()
	{
		spreadOverFrames = false;
	}

	IEnumerator Start()
	{
		for (int i = 0; i < numberOfMembers; i++)
		{
			SpawnMember(i);
			if (spreadOverFrames && i < numberOfMembers - 1)
			{
				yield return null;
			}
		}
		spawned = true;

		if (elkHerd)
		{
			WeatherManager.regroupElk += Regroup;
			if (FindObjectOfType(typeof(WeatherManager)) != null)
			{
				WeatherManager.RegisterElkFlock(this);
			}
			if (Ep2MissionManager.Main != null)
			{
				Ep2MissionManager.RegisterElkHuntingGrounds(transform);
			}
		}

		if (flockSpawned != null)
		{
			flockSpawned();
		}
	}

	void Update()
	{
		// Members that were destroyed without dying (despawned) leave the flock too.
		members.RemoveAll(b => b == null);
		if (spawned && members.Count == 0)
		{
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		if (elkHerd)
		{
			WeatherManager.regroupElk -= Regroup;
		}
	}

	public void MemberDied(Boid b)
	{
		members.Remove(b);
	}

	public void DestroyMembers()
	{
		foreach (Boid b in members)
		{
			if (b != null)
			{
				Destroy(b.gameObject);
			}
		}
		members.Clear();
	}

	/// <summary>
	/// The herd's home moves to the middle of the herd, so the members that strayed come back to
	/// the others.
	/// </summary>
	void Regroup()
	{
		members.RemoveAll(b => b == null);
		if (members.Count == 0)
		{
			return;
		}
		Vector3 centre = Vector3.zero;
		foreach (Boid b in members)
		{
			centre += b.transform.position;
		}
		transform.position = centre / members.Count;
	}

	void SpawnMember(int index)
	{
		Vector3 position = SpawnUtils.GroundPosition(transform.TransformPoint(SpawnOffset(index)));
		GameObject member;
		if (GlobalState.DoNetworking)
		{
			member = PhotonNetwork.Instantiate("Prefabs/" + memberPrefab.name, position, transform.rotation, 0);
		}
		else
		{
			member = (GameObject)Instantiate(memberPrefab, position, transform.rotation);
		}

		Boid boid = member.GetComponent<Boid>();
		boid.SetFlock(this);
		members.Add(boid);

		CreatureFSM creature = member.GetComponent<CreatureFSM>();
		if (creature != null && creature.GetCreatureType() == CreatureType.Elk)
		{
			elkHerd = true;
		}
	}

	// Where a member stands, in the flock's own space (forward is +z).
	Vector3 SpawnOffset(int index)
	{
		switch (spawnPattern)
		{
		case FlockSpawnPattern.Grid:
			int columns = Mathf.CeilToInt(Mathf.Sqrt(numberOfMembers));
			return new Vector3((index % columns - (columns - 1) * 0.5f) * spacing, 0f, -(index / columns) * spacing);
		case FlockSpawnPattern.Random:
			float angle = Random.Range(0f, 360f);
			float distance = Random.Range(0f, spacing * Mathf.Sqrt(numberOfMembers));
			return Quaternion.AngleAxis(angle, Vector3.up) * Vector3.forward * distance;
		default:
			// Side by side in one line, facing the flock's forward.
			return new Vector3((index - (numberOfMembers - 1) * 0.5f) * spacing, 0f, 0f);
		}
	}
}
