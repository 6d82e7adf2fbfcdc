using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Every living creature by type, and every carcass that can be eaten, for the senses and the AI
/// to look through. Creatures join in CreatureFSM.Init and leave on death or destruction;
/// carcasses join while enabled and leave when eaten up.
/// </summary>
public static class DetectionRegistry
{
	static readonly Dictionary<CreatureType, List<Transform>> creatureTransforms = new Dictionary<CreatureType, List<Transform>>();
	static readonly Dictionary<Transform, CreatureFSM> creatures = new Dictionary<Transform, CreatureFSM>();
	static readonly List<Transform> allCreatureTransforms = new List<Transform>();
	static readonly List<Transform> carcassTransforms = new List<Transform>();
	static readonly Dictionary<Transform, Carcass> carcasses = new Dictionary<Transform, Carcass>();

	public static void AddCreature(CreatureFSM fsm, CreatureType type)
	{
		Transform t = fsm.transform;
		if (creatures.ContainsKey(t))
		{
			return;
		}
		creatures[t] = fsm;
		allCreatureTransforms.Add(t);
		TransformsOf(type).Add(t);
	}

	/// <summary>
	/// Removing a creature that is not registered does nothing, so death and destruction may both
	/// remove it.
	/// </summary>
	public static void RemoveCreature(CreatureFSM fsm, CreatureType type)
	{
		Transform t = fsm.transform;
		if (!creatures.Remove(t))
		{
			return;
		}
		allCreatureTransforms.Remove(t);
		TransformsOf(type).Remove(t);
	}

	/// <summary>
	/// The registry's own list: CreatureType.All gives every creature of every type.
	/// </summary>
	public static List<Transform> GetCreatureTransforms(CreatureType type)
	{
		if (type == CreatureType.All)
		{
			return allCreatureTransforms;
		}
		return TransformsOf(type);
	}

	/// <summary>
	/// Null for a transform that is not a registered creature's own.
	/// </summary>
	public static CreatureFSM GetCreatureFSM(Transform t)
	{
		CreatureFSM fsm;
		if (t != null && creatures.TryGetValue(t, out fsm))
		{
			return fsm;
		}
		return null;
	}

	public static void AddCarcass(Carcass carcass)
	{
		Transform t = carcass.transform;
		if (carcasses.ContainsKey(t))
		{
			return;
		}
		carcasses[t] = carcass;
		carcassTransforms.Add(t);
	}

	public static void RemoveCarcass(Carcass carcass)
	{
		Transform t = carcass.transform;
		if (carcasses.Remove(t))
		{
			carcassTransforms.Remove(t);
		}
	}

	public static List<Transform> GetCarcassTransforms()
	{
		return carcassTransforms;
	}

	public static Carcass GetCarcass(Transform t)
	{
		Carcass carcass;
		if (t != null && carcasses.TryGetValue(t, out carcass))
		{
			return carcass;
		}
		return null;
	}

	static List<Transform> TransformsOf(CreatureType type)
	{
		List<Transform> list;
		if (!creatureTransforms.TryGetValue(type, out list))
		{
			list = new List<Transform>();
			creatureTransforms[type] = list;
		}
		return list;
	}
}
