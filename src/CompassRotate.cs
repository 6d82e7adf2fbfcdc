/*
 * Each frame, sets this object's yaw to the tracked transform's yaw plus yOffset while keeping its
 * own pitch and roll; it does nothing until SetTrackByObject is called.
 */
using UnityEngine;

public class CompassRotate : MonoBehaviour {
	
	public float yOffset;
	
	public static CompassRotate main;

	Transform trackObject;
	
	public void Awake()
	{
		main = this;
	}

	public void Update()
	{
		if(!trackObject)
			return;

		transform.eulerAngles = new Vector3(transform.eulerAngles.x, (trackObject.eulerAngles.y + yOffset), transform.eulerAngles.z);
	}
	
	public void SetTrackByObject(Transform tbo)
	{
		trackObject = tbo.transform;
	}
}
