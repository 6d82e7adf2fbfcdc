using UnityEngine;

// Simple class to Set the target application
// framerate to whatever the target is.
public class TargetFrameRateSetter : MonoBehaviour
{
	public int targetFrameRate = 60;
	
	public void Awake()
	{
		// Set once at start; changing the field later has no effect.
		Application.targetFrameRate = targetFrameRate;
	}
}
