using UnityEngine;

/// <summary>
/// A cougar resting on its perch: it stays in CougarPerchedState, watching and hissing at players
/// who come near, until its perch despawns it.
/// </summary>
public class CougarPerchedFSM : CreatureFSM
{
	CougarPerchedState cougarPerchedState;

	public void Awake()
	{
		Init(CreatureType.Cougar);
		cougarPerchedState = GetComponent<CougarPerchedState>();
	}

	public void Start()
	{
		ChangeState(cougarPerchedState);
	}

	protected override void UpdateAlive(bool socialEncounterOn)
	{
	}

	/// <summary>
	/// Leaves the registry and the flock before the object goes, as a stranger does.
	/// </summary>
	public void Despawn()
	{
		DetectionRegistry.RemoveCreature(this, GetCreatureType());
		if (boid != null)
		{
			boid.Death();
		}
		if (GlobalState.DoNetworking)
		{
			PhotonNetwork.Destroy(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
