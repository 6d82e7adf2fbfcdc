/*
 * Provides a debug overlay toggled with LeftAlt+LeftShift+N. Update must be called each frame to
 * catch the key, and DoGUI must be called from a Unity GUI pass to draw the player count, send
 * rate and boid counters.
 */
using UnityEngine;

public class NetworkAnalysis {
	private static bool displayGUI = false;
	
	public static void DoGUI()
	{
		if(displayGUI)
		{
			GUI.Box(new Rect(0, 0, 400, 400), string.Empty);
			GUILayout.BeginArea(new Rect(0, 0, 400, 400));
			GUILayout.Label("Connected clients: " + PhotonNetwork.playerList.Length);
			GUILayout.Label("Send Rate: " + PhotonNetwork.sendRate);
			
			GUILayout.Label("Total boids: " + totalBoids);
			GUILayout.Label("Active net boids: " + updatingBoids);
			GUILayout.EndArea();			
		}
	}
	
	public static bool DisplayGUI { get { return displayGUI; } private set { } }
	private static int updatingBoids;
	private static int totalBoids;
	
	public static void Update()
	{
		if(Input.GetKeyDown("n") && Input.GetKey(KeyCode.LeftAlt) && Input.GetKey(KeyCode.LeftShift))
		{
			displayGUI = !displayGUI;
		}
	}
}
