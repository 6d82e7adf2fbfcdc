/*
 * Culls objects on layer 25 beyond 150 units; a zero entry leaves a layer culled at the far plane.
 */
using UnityEngine; 

public class DetailObjectCull : MonoBehaviour 
{
	void  Start()
	{
		var distances =  new float[32];
		distances[25] = 150;
		camera.layerCullDistances = distances;
	}
}
