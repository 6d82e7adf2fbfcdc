/*
 * Drives a horizontal wind direction that eases toward a target direction. The master client, or a
 * game not in a room, turns the target by random small and big angles on two independent random
 * timers. Photon streams the target to other clients, and every client eases its own current
 * direction toward it. Each frame the transform is faced along the current direction, and static
 * accessors expose it through the last awakened instance.
 */
using UnityEngine;

public class WindManager : Photon.MonoBehaviour 
{
	public float smallDirectionChangeMinAngle;
	public float smallDirectionChangeMaxAngle;
	public float bigDirectionChangeMinAngle;
	public float bigDirectionChangeMaxAngle;

	public float minTimeBetweenSmallDirectionChanges;
	public float maxTimeBetweenSmallDirectionChanges;
	public float minTimeBetweenBigDirectionChanges;
	public float maxTimeBetweenBigDirectionChanges;

	public float directionChangeDamping;
	public bool staticWind;

	Vector3 windDirection;
	Vector3 targetWindDirection;

	float smallDirectionChangeTimer;
	float bigDirectionChangeTimer;

	static WindManager instance;

	public void Awake()
	{
		instance = this;
		windDirection = Random.onUnitSphere;
		// Flattening onto the XZ plane makes the wind horizontal, and ChangeDirection only rotates
		// about Y, so it stays horizontal.
		windDirection = new Vector3(windDirection.x, 0, windDirection.z).normalized;
		targetWindDirection = windDirection;

		smallDirectionChangeTimer = Random.Range(minTimeBetweenSmallDirectionChanges, maxTimeBetweenSmallDirectionChanges);
		bigDirectionChangeTimer = Random.Range(minTimeBetweenBigDirectionChanges, maxTimeBetweenBigDirectionChanges);
	}

	public void Update()
	{
		if(!PhotonNetwork.isNonMasterClientInRoom)
		{
			smallDirectionChangeTimer -= Time.deltaTime;
			bigDirectionChangeTimer -= Time.deltaTime;
			
			if(smallDirectionChangeTimer < 0)
			{
				ChangeDirection(smallDirectionChangeMinAngle, smallDirectionChangeMaxAngle);
				// Any leftover negative time is discarded, so the next change comes a full fresh
				// interval after this frame.
				smallDirectionChangeTimer = Random.Range(minTimeBetweenSmallDirectionChanges, maxTimeBetweenSmallDirectionChanges);
			}
			
			if(bigDirectionChangeTimer < 0)
			{
				ChangeDirection(bigDirectionChangeMinAngle, bigDirectionChangeMaxAngle);
				bigDirectionChangeTimer = Random.Range(minTimeBetweenBigDirectionChanges, maxTimeBetweenBigDirectionChanges);
			}
		}
	
		// Covers damping × deltaTime of the remaining gap each frame, so 0.5 at 50 fps closes 1%
		// per frame. The result is not renormalised.
		windDirection = Vector3.Lerp(windDirection, targetWindDirection, directionChangeDamping * Time.deltaTime);
		
		if(staticWind)
		{
			windDirection = Vector3.right;
		}
		transform.rotation = Quaternion.LookRotation(windDirection);
	}

	void ChangeDirection(float minAngleChange, float maxAngleChange)
	{
		float changeAmount = Random.Range(minAngleChange, maxAngleChange);
		if(Random.value < 0.5f)
		{
			changeAmount = -changeAmount;
		}
		targetWindDirection = Quaternion.Euler(0, changeAmount, 0) * targetWindDirection;
	}

	public static Vector3 GetWindDirection()
	{
		return instance.windDirection;
	}

	public static float GetDownwindRatio(Vector3 direction)
	{
		// Gives 1 for a direction straight downwind, -1 upwind and 0 across, while the wind vector
		// has unit length.
		return Vector3.Dot(direction.normalized, instance.windDirection);
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if(stream.isWriting)
		{
			stream.SendNext(targetWindDirection);
		}
		else
		{
			targetWindDirection = (Vector3)stream.ReceiveNext();
		}
	}
}
