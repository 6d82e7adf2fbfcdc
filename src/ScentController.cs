using UnityEngine;
using System.Collections;

public class ScentController : MonoBehaviour {
	
	bool wasActive;
	
	GameObject camObject;
	
	float scentCheckInterval = 1f;
	
	void Awake()
	{
		camObject = GameObject.Find("Scent Camera");
		StartCoroutine(CheckScents());
	}

	void Update ()
	{
		// Toggles scents only when the scent camera's enabled state changes, not every frame.
		if(camObject.camera.enabled != wasActive)
		{
			ScentManager.SetScentsActive(camObject.camera.enabled);
			wasActive = camObject.camera.enabled;
		}
	}
	
	/// <summary>
	/// Checks the scents on a coroutine so that when we turn on the scent camera everything works,
	/// plus it doesn't happen a lot so we don't waste time.
	/// </summary>
	public IEnumerator CheckScents()
	{
		while(true)
		{
			ScentManager.SetScentsActive(wasActive);
			yield return new WaitForSeconds(scentCheckInterval);
		}
	}
}
