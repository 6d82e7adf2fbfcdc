/*
 * Switches Unity scenes by build index, using the constants below. Save-based loading maps a
 * save's location to a scene. Returning to the splash scene may autosave, drops any Photon
 * connection when networking, sets IsMultiplayer, shuts down missions and pushes a file sync
 * first.
 */
using UnityEngine;

public class Loader : MonoBehaviour {
	public static LoaderFunc initCallback = null;

	public static bool IsMultiplayer {
		get;
		set;
	}

	public static bool IsJustromMarking {
		get;
		set;
	}

	public static void InitEp2( SaveDescriptor sd )
	{
		// initCallback starts null, so it must be assigned before InitEp2 is called.
		initCallback(sd);
	}
	
	// DON'T CALL DIRECTLY USE Loader.LoadLevel();
	public static void LoadLevel ( SaveGameFacade sg )
	{
		// Locations 1 and 2 both load the slough scene; any other index loads nothing.
		switch(sg.locationIndex)
		{
		case 0:
			LoadLevel ( amethyst );
			break;
		case 1:
		case 2:
			LoadLevel ( slough );
			break;
		case 3:
			LoadLevel ( lostRiver );
			break;
		}
    }
    		
    public static void LoadLevel ( int lvl ) // Called from the Menu.
    { 
	    Ep2MissionManager.Shutdown();
	    
		// Example: lvl 1 (amethyst) or 3 (lostRiver) sets Ep1; splash, slough or ranch sets Ep2.
		GlobalStated.CurrentEpisode = (lvl == amethyst || lvl == lostRiver) ? WQEpisode.Ep1 : WQEpisode.Ep2;
		Application.LoadLevel( lvl ); 
	}
	
	// DON'T CALL DIRECTLY USE Loader.LoadSplash();
	public static void LoadSplash ( bool autosave, bool autosaveWolfOnly )
	{
		if(autosave)
		{
			LoadSaveGame.Autosave ( autosaveWolfOnly, false );
		}
		
		if(GlobalState.DoNetworking)
		{
			if (PhotonNetwork.connected) {
		    	NetworkController.NextDisconnectOnPurpose();
		        PhotonNetwork.Disconnect();
		    }
		    
		    IsMultiplayer = true;
		}
		else
		{
			IsMultiplayer = false;
		}
		
	    Ep2MissionManager.Shutdown();
	    
	    FindObjectOfType<CombuFileSynchronization>().PushNew(true);
	    
	    Application.LoadLevel( splash );
	}
	
	
	public const int splash = 0;
	public const int amethyst = 1;
	public const int slough = 2;
	public const int lostRiver = 3;
	public const int ranch = 4;
	
	public delegate void LoaderFunc(SaveDescriptor sd);
}
