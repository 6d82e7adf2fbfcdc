/*
 * Pairs a transform to move with its destination marker.
 */
using System;
using UnityEngine;

[Serializable]
public class SourceAndDestination_
{
	public Transform objectToMove;
	public Transform destinationMarker;
}
