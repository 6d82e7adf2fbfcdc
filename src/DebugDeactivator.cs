using UnityEngine;

public class DebugDeactivator : MonoBehaviour
{
	public GameObject toDeactivate;

	public void Update()
	{
		// Needs Right Shift and L held while B is pressed.
		if (Input.GetKey(KeyCode.RightShift) && Input.GetKey(KeyCode.L) && Input.GetKeyDown(KeyCode.B))
		{
			toDeactivate.SetActive(!toDeactivate.activeSelf);
		}
	}
}
