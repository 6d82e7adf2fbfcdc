/*
 * Turns off shadows on the listed lights at start when system memory is below the limit.
 */
using UnityEngine;

public class TitleSceneShadows : MonoBehaviour
{	
	public float androidMemoryLimit;
	public Light[] shadowCastingLights;
	
	public void Start()
	{
		bool useShadows = ShouldUseShadows();
		
		foreach(Light fb in shadowCastingLights)
		{
			if(!useShadows)
			{
				fb.shadows = LightShadows.None;
			}
		}
	}
	
	private bool ShouldUseShadows()
	{
		// SystemInfo.systemMemorySize is in megabytes.
		return SystemInfo.systemMemorySize >= androidMemoryLimit;
	}
}
