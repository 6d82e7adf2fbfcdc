/*
 * Culls objects on layer 25 beyond 150 units; zero entries keep the far plane.
 */
using UnityEngine;

public class AntennaCull : MonoBehaviour
{
	private void Start()
	{
		float[] array = new float[32];
		array[25] = 150f;
		base.camera.layerCullDistances = array;
	}
}
