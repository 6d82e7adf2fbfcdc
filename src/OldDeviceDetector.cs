/*
 * Shows an alert once on mobile devices whose system memory is below memoryLimitInMB. The check
 * runs when the title GUI appears, but not while an automatic login is in progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class OldDeviceDetector : MonoBehaviour
{
    public GameObject alert;
    public Button closeButton;
    private CombuLoginAndRegister loginAndRegister;
    public float memoryLimitInMB = 1000;
    private bool displayed;

    public void Awake()
    {
        loginAndRegister = FindObjectOfType<CombuLoginAndRegister>();
        closeButton.onClick.AddListener(() =>
        {
            alert.SetActive(false);
        });
    }

    public void Start()
    {
        alert.SetActive(false);
    }
    
    public void OnTitleGUIShown()
    {
        if (!displayed && !loginAndRegister.IsLoggingInAutomatically())
        {
            alert.SetActive(IsOldDevice());
            // displayed is set only after a check actually runs, so a title shown during
            // auto-login leaves the check for a later call.
            displayed = true;
        }
    }

    bool IsOldDevice()
    {
        if (!GUIScaleManager.IsMobile())
        {
            return false;
        }
        // SystemInfo.systemMemorySize is in megabytes, so a 1000 limit flags devices reporting 999
        // MB or less.
        if (SystemInfo.systemMemorySize < memoryLimitInMB)
        {
            return true;
        }
        return false;
    }
}
