/*
 * Shows one timed message box, centred horizontally, through static Notify calls that forward to
 * the single instance registered in Awake. Each request starts a coroutine that waits until no
 * locking window or other menu is open and then waits out the delay. It then stores the message
 * and rectangle and enables the component so OnGUI draws it, and a scheduled Cancel disables it
 * after the duration. A later request replaces the current message and restarts the timer, and an
 * empty message hides whatever is showing.
 */
using UnityEngine;
using System.Collections;

public class PopupInfo : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; every static call goes through it, so an instance must have woken first.
    /// </summary>
    private static PopupInfo instance;
    private bool applyScalingMultipliers;
    private string message;
    private Rect displayRect;

    public void Awake()
    {
        instance = this;
        // Starts hidden; OnGUI runs only once a message has been set.
        enabled = false;
    }

    public static void Notify(string msg, float duration, int windowWidth, int windowHeight, int height, bool applyScalingMultipliers = true)
    {
        instance.NotifyInst(msg, 0, duration, windowWidth, windowHeight, height, applyScalingMultipliers);
    }
    
    public static void Notify(string msg, float duration, int windowWidth, int windowHeight, bool applyScalingMultipliers = true)
    {
        // The default vertical position is half the GUI height plus 84; for example, 768 gives
        // 468.
        instance.NotifyInst(msg, 0, duration, windowWidth, windowHeight, GUIScaleManager.GetGUIHeight(applyScalingMultipliers)/2 + 84, applyScalingMultipliers);
    }

    public static void Notify(string msg, float duration, int windowWidth, bool applyScalingMultipliers = true)
    {
        instance.NotifyInst(msg, 0, duration, windowWidth, 50, GUIScaleManager.GetGUIHeight(applyScalingMultipliers)/2 + 84, applyScalingMultipliers);
    }

    public static void Notify(string msg, float duration, bool applyScalingMultipliers = true)
    {
        // The shortest overloads use a 300x50 box.
        instance.NotifyInst(msg, 0, duration, 300, 50, GUIScaleManager.GetGUIHeight(applyScalingMultipliers)/2 + 84, applyScalingMultipliers);
    }

    public static void NotifyWithDelay(string msg, float delay, float duration, bool applyScalingMultipliers = true)
    {
        instance.NotifyInst(msg, delay, duration, 300, 50, GUIScaleManager.GetGUIHeight(applyScalingMultipliers)/2 + 84, applyScalingMultipliers);
    }

    public void NotifyInst(string msg, float delay, float duration, int windowWidth, int windowHeight, int height, bool applyScalingMultipliers)
    {
        StartCoroutine(NotifyCoroutine(msg, delay, duration, windowWidth, windowHeight, height, applyScalingMultipliers));
    }

    IEnumerator NotifyCoroutine(string msg, float delay, float duration, int windowWidth, int windowHeight, int height, bool applyScalingMultipliers)
    {
        // Waits even before the delay starts, so the delay is counted from when the windows close.
        while(WindowManager.isLocked || WindowManager.otherIsOpen)
        {
            yield return null;
        }

        yield return new WaitForSeconds(delay);
            
        if(msg == string.Empty)
        {
            Cancel();
        }
        else
        {
            message = msg;
            // Drops the previous timer so that an older message's Cancel cannot cut the new one
            // short.
            CancelInvoke("Cancel");
            Invoke("Cancel", duration);
            enabled = true;
            // For example, a 1024-wide GUI with a 300-wide box gives x = 362.
            displayRect = new Rect(GUIScaleManager.GetGUIWidth(applyScalingMultipliers)/2 - windowWidth/2, height, windowWidth, windowHeight);
            instance.applyScalingMultipliers = applyScalingMultipliers;
        }
    }

    public static void RemoteNotifyPredatorChasedAway(string textForLocalPlayer, string textForOtherPlayers, int attackerOwnerID)
    {
        // The attacking player sees their own text, and everyone else sees the attacker's name put
        // before theirs.
        if(attackerOwnerID == PhotonNetwork.player.ID)
        {
            Notify(textForLocalPlayer, 3.0f);
        }
        else
        {
            string attackerName = null;
            // If several players match, the last one wins; if none match, the null name adds
            // nothing, so only textForOtherPlayers is shown.
            foreach(CreatureFSM creatureController in NetworkController.GetPlayers())
            {
                if(creatureController.photonView.ownerId == attackerOwnerID)
                {
                    attackerName = creatureController.GetPhysiology().ProperName;
                }
            }

            Notify(attackerName + textForOtherPlayers, 3.0f);
        }
    }

    public void Cancel()
    {
        enabled = false;
    }
    
    public void OnGUI()
    {
        // Hidden while windows are open but still enabled, so the message comes back if time
        // remains.
        if(WindowManager.isLocked || WindowManager.otherIsOpen)
            return;

        GUI.matrix = GUIScaleManager.GetMatrix(applyScalingMultipliers);
        GUI.skin = GUIScaleManager.GetSkin();

        GUI.Box(displayRect, "");
        
        // The text box extends 20 past each side and sits 7 lower than the background box.
        GUI.Box(new Rect(displayRect.x - 20, displayRect.y + 7, displayRect.width + 40, displayRect.height),message, "label_centered_trebuchet");
    }
}
