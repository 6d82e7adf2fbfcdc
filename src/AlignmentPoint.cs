/*
 * Stores three serialized offsets; only the first appears in Unity's Inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class AlignmentPoint
{
	public Vector3 offsetInAnimation;

	[HideInInspector]
	public Vector3 positionOffset;

	[HideInInspector]
	public Quaternion rotationOffset;
}
