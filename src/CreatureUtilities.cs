using UnityEngine;
using System;

/// <summary>
/// Distance queries over the creatures in the scene, used to place a respawning wolf.
/// </summary>
public static class CreatureUtilities
{
	/// <summary>
	/// Whether any living creature other than the one at from is within dist of it.
	/// </summary>
	public static bool CreatureWithinDistance(float dist, Transform from)
	{
		float closest;
		return ClosestCritterOfType(typeof(CreatureFSM), out closest, from) != null && closest <= dist;
	}

	/// <summary>
	/// The closest living creature whose brain is of type t (or derives from it), leaving out the
	/// one at from; null, with dist at infinity, when there is none.
	/// </summary>
	public static Transform ClosestCritterOfType(Type t, out float dist, Transform from)
	{
		Transform closest = null;
		dist = Mathf.Infinity;
		foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(t))
		{
			CreatureFSM creature = o as CreatureFSM;
			if (creature == null || creature.transform.root == from.root || creature.IsDead())
			{
				continue;
			}
			float d = Vector3.Distance(creature.transform.position, from.position);
			if (d < dist)
			{
				dist = d;
				closest = creature.transform;
			}
		}
		return closest;
	}
}
