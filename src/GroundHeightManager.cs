/*
 * Projects a point onto the ground along a direction, straight down by default, using a physics
 * raycast, and reports the hit's height, point, normal and collider. Every static accessor ends in
 * GetGroundPointInfo, which forwards to the one registered scene instance, so that component's
 * Awake must have run before any static query. The ray origin is moved back against the cast
 * direction, and moved further back on each retry, until something is hit or the retries run out.
 */
using UnityEngine;

public class GroundHeightManager : MonoBehaviour {

	public float initialOffset = 1f;	
	public LayerMask layerMask;
	public float rayStartYOffset;
			
	public float retryYOffset;
	public int numberOfRetries;
	
	/// <summary>
	/// Set by Awake; if several instances wake, the last one wins, and all static queries use its
	/// offsets and mask.
	/// </summary>
	static GroundHeightManager instance;
	
	public void Awake()
	{
		instance = this;
	}

	public static float GetGroundHeight(Vector3 startPosition)
	{
		return GetGroundHeight(startPosition, Vector3.down);
	}
	
	public static float GetGroundHeight(Vector3 startPosition, Vector3 raycastDirection)
	{
		float height;
		Vector3 point;
		Vector3 normal;
		Collider colliderHit;	
		GetGroundPointInfo(startPosition, raycastDirection, out height, out point, out normal, out colliderHit);
		return height;
	}
	
	public static Vector3 GetGroundPoint(Vector3 startPosition)
	{
		return GetGroundPoint(startPosition, Vector3.down);
	}

	public static Vector3 GetGroundPoint(Vector3 startPosition, Vector3 raycastDirection)
	{
		float height;
		Vector3 point;
		Vector3 normal;
		Collider colliderHit;	
		GetGroundPointInfo(startPosition, raycastDirection, out height, out point, out normal, out colliderHit);
		return point;
	}

	public static Vector3 GetGroundNormal(Vector3 startPosition)
	{
		return GetGroundNormal(startPosition, Vector3.down);
	}
	
	public static Vector3 GetGroundNormal(Vector3 startPosition, Vector3 raycastDirection)
	{
		float height;
		Vector3 point;
		Vector3 normal;
		Collider colliderHit;	
		GetGroundPointInfo(startPosition, raycastDirection, out height, out point, out normal, out colliderHit);
		return normal;
	}

	public static void GetGroundPointInfo(Vector3 startPosition, out float height, out Vector3 point, out Vector3 normal, out Collider colliderHit)
	{
		instance.GetGroundPointInfoInstance(startPosition, Vector3.down, out height, out point, out normal, out colliderHit);
	}
	
	public static void GetGroundPointInfo(Vector3 startPosition, Vector3 raycastDirection, out float height, out Vector3 point, out Vector3 normal, out Collider colliderHit)
	{
		instance.GetGroundPointInfoInstance(startPosition, raycastDirection, out height, out point, out normal, out colliderHit);
	}
	
	/// <summary>
	/// On a miss it falls back to the start position, an upward normal and a null collider, so
	/// callers always get usable numbers and must check the collider to tell a miss from a hit.
	/// </summary>
	void GetGroundPointInfoInstance(Vector3 startPosition, Vector3 raycastDirection, out float height, out Vector3 point, out Vector3 normal, out Collider colliderHit)
	{
		RaycastHit hit;
		if (RaycastGround(startPosition, raycastDirection, 0, out hit))
		{
			height = hit.point.y;
			point = hit.point;
			normal = hit.normal;	
			colliderHit = hit.collider;
		}
		else
		{
			height = startPosition.y;
			point = startPosition;
			normal = Vector3.up;
			colliderHit = null;
		}
	}
	
	/// <summary>
	/// Origin = start − dir·(rayStartYOffset + initialOffset + retryYOffset·retriesMade). For
	/// example, with a downward dir, rayStartYOffset 0, initialOffset 1 and retryYOffset 5, the
	/// casts start 1, 6 and 11 units above the start point, and numberOfRetries 2 allows those
	/// three casts in all.
	/// </summary>
	bool RaycastGround(Vector3 startPosition, Vector3 raycastDirection, int retriesMade, out RaycastHit hit)
	{
		// Normalising keeps every offset in world units whatever the length of the direction
		// passed in.
		raycastDirection = raycastDirection.normalized; // that was easy to forget to do
		if (Physics.Raycast(startPosition - raycastDirection * rayStartYOffset - raycastDirection * initialOffset - raycastDirection * retryYOffset * retriesMade, raycastDirection, out hit, Mathf.Infinity, layerMask))
		{

			return true;
		}
		else if (retriesMade < numberOfRetries) // try again at an offset
		{
			return RaycastGround(startPosition, raycastDirection, retriesMade + 1, out hit);
		}
		else
		{
			return false;
		}
	}
}
