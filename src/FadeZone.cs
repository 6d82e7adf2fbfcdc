/*
 * Holds a near and a far distance as a serializable pair for the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class FadeZone
{
    public float nearDistance;
    public float farDistance;
}
