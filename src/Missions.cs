using UnityEngine;

/// <summary>
/// The fixed mission sites of a level. CompassController shows one landmark per entry, in this
/// order.
/// </summary>
public class Missions : MonoBehaviour
{
	public GameObject[] fixedMissions;
}
