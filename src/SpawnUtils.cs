using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Finds the ground under a point and the places ahead of a player where pickups (carcasses and
/// chased creatures) may appear: never inside an obstacle or a body of water, with room around
/// them for a carcass.
/// </summary>
public static class SpawnUtils
{
	// Rays for the ground start this far above the point, so a point under a hill still finds it.
	const float rayHeight = 500f;

	static LayerMask terrainMask;
	static float clearance;
	static readonly List<Bounds> exclusions = new List<Bounds>();

	/// <summary>
	/// Called per scene by the mission manager. A carcass needs as much room as its prefab's
	/// colliders take up across the ground.
	/// </summary>
	public static void Setup(GameObject carcassPrefab, LayerMask terrainMask)
	{
		SpawnUtils.terrainMask = terrainMask;
		clearance = 0f;
		if (carcassPrefab != null)
		{
			foreach (Collider c in carcassPrefab.GetComponentsInChildren<Collider>(true))
			{
				Vector3 size = c.bounds.size;
				clearance = Mathf.Max(clearance, Mathf.Max(size.x, size.z) * 0.5f);
			}
		}
		exclusions.Clear();
	}

	/// <summary>
	/// The point on the ground straight under (or over) position; position itself where no ground
	/// is found.
	/// </summary>
	public static Vector3 GroundPosition(Vector3 position)
	{
		RaycastHit hit;
		if (Physics.Raycast(position + Vector3.up * rayHeight, Vector3.down, out hit, rayHeight * 2f, terrainMask.value))
		{
			return hit.point;
		}
		return position;
	}

	/// <summary>
	/// The ground forwardDistance ahead of the player, along its heading across the ground.
	/// </summary>
	public static Vector3 PickupSpawnLocation(Transform player, float forwardDistance)
	{
		Vector3 forward = player.forward;
		forward.y = 0f;
		if (forward == Vector3.zero)
		{
			forward = Vector3.forward;
		}
		return GroundPosition(player.position + forward.normalized * forwardDistance);
	}

	/// <summary>
	/// False when the point, or the room a carcass needs around it, lies in one of the places
	/// gathered by the last RefreshExclusions.
	/// </summary>
	public static bool SuitableSpawnLocation(Vector3 position)
	{
		Bounds room = new Bounds(position, new Vector3(clearance * 2f, 0f, clearance * 2f));
		foreach (Bounds exclusion in exclusions)
		{
			if (exclusion.Intersects(room))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Gathers the obstacles and water bodies of the current scene.
	/// </summary>
	public static void RefreshExclusions()
	{
		exclusions.Clear();
		int mask = LayerMask.GetMask("Obstacles", "Water Body Triggers", "Instant Drown");
		foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
		{
			if (c.enabled && ((1 << c.gameObject.layer) & mask) != 0)
			{
				exclusions.Add(c.bounds);
			}
		}
	}
}
