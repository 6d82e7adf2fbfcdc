using UnityEngine;
using System;

/// <summary>
/// A place on a creature or a carcass (on the "ActionZones" layer) that the player's wolf can
/// target, with the actions it allows there ("Bite", "Eat"). The zone the cursor targets is the
/// active one; the cursor shows its icon and the prey display its name and life bar.
/// </summary>
public class ActionZone : ActionZoneBase
{
	public string zoneName;
	public string[] actions = new string[0];
	public Texture icon;
	public bool canTakeDamage = true;
	/// <summary>
	/// Bites aim at the centre of the zone's capsule collider instead of the zone's own position.
	/// </summary>
	public bool useColliderCenterForBite;
	/// <summary>
	/// How far the biting wolf keeps from the bite point: biteDistanceX when it comes from the
	/// side, biteDistanceY when it comes along the creature's length.
	/// </summary>
	public float biteDistanceX;
	public float biteDistanceY;
	/// <summary>
	/// Where the target arrow points, from the zone's position.
	/// </summary>
	public Vector3 uiHotpointOffset;

	private bool active;

	public bool Active
	{
		get { return active; }
	}

	public void EnableActionZone()
	{
		active = true;
	}

	public void DisableActionZone()
	{
		active = false;
	}

	public bool actionIsAvailable(string action)
	{
		return Array.IndexOf(actions, action) >= 0;
	}

	public Texture getIcon()
	{
		return icon;
	}

	/// <summary>
	/// A carcass shows the food left in it, a creature its health; 0 when the zone has neither.
	/// </summary>
	public float getLifebarValue()
	{
		Carcass carcass = GetComponent<Carcass>();
		if (carcass != null)
		{
			return carcass.maxFoodPoints > 0f ? carcass.foodPoints / carcass.maxFoodPoints : 0f;
		}
		Physiology physiology = transform.root.GetComponent<Physiology>();
		if (physiology != null)
		{
			return physiology.getHealthFraction();
		}
		return 0f;
	}

	public Vector3 getUIHotpoint()
	{
		return transform.position + uiHotpointOffset;
	}
}
