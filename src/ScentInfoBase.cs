using UnityEngine;

/// <summary>
/// What a piece of scent trail tells the wolf that sniffs it through the scent camera: whose
/// scent it is and how long ago it was laid. ScentManager fills it in when it lays the trail.
/// </summary>
public class ScentInfoBase : MonoBehaviour
{
	public CreatureFSM owner;
	public string description;
	/// <summary>
	/// Time.time when the scent was laid.
	/// </summary>
	public float timestamp;

	/// <summary>
	/// For example "Male Elk" and, on a second line, "2 min old".
	/// </summary>
	public string GetDescriptionString()
	{
		int minutes = Mathf.FloorToInt((Time.time - timestamp) / 60f);
		return description + "\n" + minutes + " min old";
	}
}
