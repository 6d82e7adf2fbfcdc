/*
 * Passes a health fraction to the scene's WolfMeters as its status alpha, once at Start, and does
 * nothing when there is no meter.
 */
using UnityEngine;

public class MateHealthUpdate : MonoBehaviour
{
    WolfMeters meters;

    public void Start()
    {
        meters = FindObjectOfType<WolfMeters>();
        SetHealthPercentage(gameObject.GetComponent<Physiology>().getHealthFraction());
    }
    
    public void SetHealthPercentage(float percent)
    {
        if (!meters)
            return;

        meters.SetStatusAlpha(percent);
    }
}
