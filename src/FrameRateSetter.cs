/*
 * Asks Unity for a target of 60 frames per second on wake.
 */
using UnityEngine;

public class FrameRateSetter : MonoBehaviour
{
    public void Awake()
    {
        Application.targetFrameRate = 60;
    }
}
