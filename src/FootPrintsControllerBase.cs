using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Leaves the creatures' footprint pairs in the snow: one container per pair, dressed by the
/// FootprintBase of the creature's type. Each pair is removed footprintDelay seconds after it was
/// laid, and the oldest pairs go first when there are more than maxNumberOfFootprints.
/// </summary>
public class FootPrintsControllerBase : MonoBehaviour
{
	public static FootPrintsControllerBase Main;

	public List<FootprintBase> footprints = new List<FootprintBase>();
	public int maxNumberOfFootprints = 100;
	public float footprintDelay = 5;

	private readonly Queue<GameObject> pairs = new Queue<GameObject>();

	void Awake()
	{
		Main = this;
	}

	void OnDestroy()
	{
		if (Main == this)
		{
			Main = null;
		}
	}

	/// <summary>
	/// A creature type without a FootprintBase leaves no prints. Only elk prints are dark
	/// (FootprintBase.IsAlwaysDark).
	/// </summary>
	public void AddFootPrintPair(CreatureType type, Vector3 pos, Quaternion rot, bool skipLeft, bool skipRight)
	{
		FootprintBase footprint = footprints.Find(f => f != null && f.creatureType == type);
		if (footprint == null)
		{
			return;
		}

		GameObject container = new GameObject("Footprints");
		container.transform.parent = transform;
		container.transform.position = pos;
		container.transform.rotation = rot;
		footprint.SetFootprintsTo(container.transform, false, skipLeft, skipRight);
		Destroy(container, footprintDelay);

		pairs.Enqueue(container);
		while (pairs.Count > 0 && (pairs.Peek() == null || pairs.Count > maxNumberOfFootprints))
		{
			GameObject oldest = pairs.Dequeue();
			if (oldest != null)
			{
				Destroy(oldest);
			}
		}
	}
}
