using UnityEngine;

// This simply kills itself as soon as it is created
public class SelfDestructor : MonoBehaviour
{
	public void Awake()
	{	
		// Destroy takes effect at the end of the frame, so other components' Awake on this object
		// may still run.
		Destroy(gameObject);
	}
}
