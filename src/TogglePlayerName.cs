/*
 * Flips the name-tag setting on a key or on-screen tap, unless chat or the stats window is open,
 * and pushes it to every PlayerNameDisplay present at that moment.
 */
using UnityEngine;

public class TogglePlayerName : MonoBehaviour {
	bool nametags = false;
	
    // Update is called once per frame
    public void Update () {
		if (Input.GetButtonDown("Player Info Toggle") || (VCButtonBase.GetInstance("nameTap") && VCButtonBase.GetInstance("nameTap").PressEndedThisFrame))
        {
            if (!TextChatController.chatActive && !StatsWindow.main.enabled)
            {
                SetNametagStatus(!GetNametagStatus());
            }
        }
	}

    public bool GetNametagStatus()
    {
        return nametags;
    }

    public void SetNametagStatus(bool flag)
    {
        nametags = flag;
        // Only displays that exist when this runs are updated; ones created later are not changed
        // by this call.
        PlayerNameDisplay[] foundPlayerNameDisplays = FindObjectsOfType<PlayerNameDisplay>();
        foreach (PlayerNameDisplay playerNameDisplay in foundPlayerNameDisplays)
        {
            playerNameDisplay.ShowHideName(nametags);
        }
    }
}
