/*
 * Stores an array of UV coordinates on an object that must also carry a MeshFilter.
 */
using UnityEngine;

[RequireComponent(typeof (MeshFilter))]
public class MeshUVAdjuster : MonoBehaviour
{
    public Vector2[] originalUVs;
}
