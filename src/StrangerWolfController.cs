/*
 * Keeps a static reference to a single active stranger wolf. SpawnStranger places it on the ground
 * 5 units in front of the player and sends it "Ep2Controller". TriggerExit and Destroy clear the
 * reference. Destroy first sends the wolf OnTriggerExit with the player's collider so its exit
 * handling runs, then destroys it immediately.
 */
using UnityEngine;

public class StrangerWolfController
{
	public static GameObject strangerWolfPrefab;
	private static GameObject activeSW;
	
	public static float distanceFromPlayer = 5f;
	
	/////////////////////////////////////////
	//Public static Interface
	
	public static GameObject ActiveSW { get { return activeSW; } private set { } }
	
	public static void SpawnStranger(Transform player)
	{				
		// Each spawn replaces activeSW, so only the newest stranger is tracked.
		Vector3 spawnPosition = SpawnUtils.GroundPosition(player.position + player.TransformDirection(Vector3.forward) * distanceFromPlayer);
		activeSW = (GameObject)GameObject.Instantiate(strangerWolfPrefab, spawnPosition, Quaternion.identity);
		activeSW.SendMessage("Ep2Controller");
	}
	
	public static void TriggerExit(GameObject swTrigger)
	{
		GameObject.Destroy(swTrigger);
		activeSW = null;
	}
	
	public static void Destroy()
	{
		if(activeSW != null)
		{
			GameObject playerGO = GameObject.FindWithTag("Player");
			activeSW.SendMessage("OnTriggerExit", playerGO.collider);
			GameObject.DestroyImmediate(activeSW);
			
			activeSW = null;
		}
	}
}
