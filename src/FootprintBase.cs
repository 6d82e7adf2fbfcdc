/// <summary>
/// Common support containers and functionality for footprint handlers.
/// </summary>
using UnityEngine;

/// <summary>
/// Spawns a left and right footprint from one prefab and parents them to a container at fixed
/// offsets.
/// </summary>
public class FootprintBase : MonoBehaviour
{
	public CreatureType creatureType;

	public GameObject prefab;
	
	/// <summary>
	/// Offsets are local to the container passed to SetFootprintsTo, so the two prints sit mirrored
	/// on either side of it and slightly raised.
	/// </summary>
	public Vector3 leftOffset = new Vector3(-0.05f, 0.005f, -0.2f);
	public Vector3 rightOffset = new Vector3(0.05f, 0.005f, 0.2f);

	/// <summary>
	/// Always creates both prints: index 0 is left and index 1 is right, and SetFootprintsTo relies
	/// on that order.
	/// </summary>
	private GameObject[] GetFoorprintPair(bool dark, bool skipLeft, bool skipRight)
	{
		GameObject[] prints = new GameObject[2];
		
		prints[0] = Instantiate(prefab) as GameObject;
		prints[1] = Instantiate(prefab) as GameObject;
		
		prints[0].name = "left";
		prints[1].name = "right";
		
		// Elk prints are always tinted black, but IsDark records only the requested flag, so an
		// elk print darkened by its type alone leaves IsDark false.
		if(dark || IsAlwaysDark)
		{
			prints[0].renderer.material.color = Color.black;
			prints[1].renderer.material.color = Color.black;
			IsDark = dark;
		}

		return prints;	
	}

	public bool IsDark { get; private set; }
	
	public bool IsAlwaysDark
	{
		get { return creatureType == CreatureType.Elk ? true : false; }
	}
	
	public void SetFootprintsTo(Transform container, bool dark, bool skipLeft, bool skipRight)
	{
		GameObject[] prints = GetFoorprintPair(dark, skipLeft, skipRight);
		
		if(!skipLeft)
		{
			prints[0].transform.parent = container;
			prints[0].transform.localRotation = Quaternion.identity;
			prints[0].transform.localPosition = leftOffset;
		}
		else
		{
			// A skipped print is still created, but it stays hidden and unparented.
			prints[0].renderer.enabled = false;
		}
		
		if(!skipRight)
		{
			prints[1].transform.parent = container;
			prints[1].transform.localRotation = Quaternion.identity;
			prints[1].transform.localPosition = rightOffset;
		}
		else
		{
			prints[1].renderer.enabled = false;
		}
		
	}
}
